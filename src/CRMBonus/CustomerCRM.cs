/*
 * Handles a customer's identification and bonus lookups against a CRM bonus web API and a local
 * integration service. GetAuthentication and GetToken call the CRM token endpoint with the
 * session's contract. GetPinCutomerCRM and ConsultaCRMBonus post a signed XML envelope to the
 * local service and read the text of the first string element of the reply. The private
 * Authentication overloads read a JSON reply and its Authorization header. They read the status
 * from it, then deserialize the same JSON into the typed property for that status. Every instance
 * method reads session values through a Manager.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using PelriTro.Common;
using PelriTro.Data;
using PelriTro.CRMBonus;

using System.Configuration;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace PelriTro.CRMBonus
{
    public class CustomerCRM
    {
        /// <summary>
        /// Assigned only by the pManager constructor. GetAuthentication dereferences it, so that
        /// method needs an instance built with a Manager.
        /// </summary>
        PelriTro.Common.Manager manager;
        
        /// <summary>
        /// GetToken uses this constructor for a throwaway instance that only collects one parsed
        /// reply.
        /// </summary>
        public CustomerCRM()
        {

        }

        public CustomerCRM(PelriTro.Common.Manager pManager)
        {
            manager = pManager;
        }

        [JsonProperty("cod_loja")]
        public string Cod_Loja { get; set; }
        [JsonProperty("customer_name")]
        public string Name { get; set; }
        [JsonProperty("customer_cel")]
        public string Cel { get; set; }
        [JsonProperty("customer_email")]
        public string Email { get; set; }
        [JsonProperty("customer_birth")]
        public string Birth { get; set; }
        [JsonProperty("customer_cpf")]
        public string CPF { get; set; }
        
        /// <summary>
        /// Filled by Authentication from the reply's Authorization header. A reply without that
        /// header leaves the previous value in place.
        /// </summary>
        public string Authotization { get; set; }
        public string Codempresa { get; set; }
        /// <summary>
        /// Read by GetPinCutomerCRM, which accepts either plain digits or encrypted text here.
        /// </summary>
        public string Celular { get; set; }
        public string Content_Type { get; set; }
        /// <summary>
        /// Authentication sets this to true only for status inicio. GetPinCutomerCRM can also set
        /// it to true when a PIN check succeeds.
        /// </summary>
        public bool IsIdenticationCRM{ get; set; }
        [JsonProperty("pin")]
        public string PIN { get; set; }
        [JsonProperty("loja_id")]
        public string Loja_id { get; set; }
        [JsonProperty("customer_id")]
        public string Cutomer_ID { get; set; }
        /// <summary>
        /// Authentication replaces only the one status-specific property below that matches the
        /// reply's status. The others keep whatever they held before.
        /// </summary>
        public Operacao Operacao { get; set; }
        public CRMInicio CRMInicio{ get; set; }
        public CRMValidaPIN CRMValidaPIN { get; set; }
        public CRMBonus CRMBonus { get; set; }
        public CRMCampanhaDisponivel CRMCampanhaDisponivel { get; set; }
        public CRMPINResgate CRMPINResgate { get; set; }
        public CRMFinalizaCompra CRMFinalizaCompra { get; set; }
        public CRMCancelaBonus CRMCancelaBonus { get; set; }
        public CRMVendasTotais CRMVendasTotais { get; set; }
        public CRMReenviaPIN CRMReenviaPIN { get; set; }

        public static object Session { get; private set; }

        /// <summary>
        /// Retorna as variáveis em uma determinada sessão
        /// </summary>
        /// <returns></returns>
        public CustomerCRM GetAuthentication()
        {
            //Implemetada execeção do não existir token, pois o mesmo é criado somente na primeira vez a ser autenticado
            string token;
            if (this.manager.Session["token"] == null) { token = "0"; }//Caso for primeira vez de acesso, envia 0 para geração do Token 
            else { token = this.manager.Session["token"].ToString(); }//Caso jñ tenha sido autenticado resgata o token para ver se é renovado.
            // The contract reference goes into the URL path after /ref/. For example, token 0 and
            // contract X give .../crm/token/0/ref/X.
            string contrato = this.manager.Session["Contrato"].ToString();
            string url = null;

            // Server version "1.0" selects the CRMHostV10 setting's host. Any other value selects
            // CRMHost's, including the empty string GetColumn returns on failure.
            if (((TableControl)manager.Session["dadosDefault"]).GetColumn("L18_VERSAO_SERVIDOR") == "1.0")
            {
                url = ConfigurationManager.AppSettings["CRMHostV10"] + "/api/boostCRM/crm.php/crm/token/" + token + "/ref/" + contrato;

            }
            else
            {
                url = ConfigurationManager.AppSettings["CRMHost"] + "/api/boostCRM/crm.php/crm/token/" + token + "/ref/" + contrato;
            }
            // The request is handed on to Authentication, which reads the body and the
            // Authorization header and fills this instance.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            using (Stream stream = response.GetResponseStream())
            {
                CustomerCRM.Authentication(request, this);
                // Authentication assigns CRMInicio only for the inicio and erro statuses. This
                // flag is set on whatever CRMInicio holds after parsing.
                this.CRMInicio.Completed = true;//true se foi requisitado inicio da sessão, caso false não fez requisição
            }
            return this;
        }

        /// <summary>
        /// Solicita pin em caso do cliente já existir na base ou da erro caso o mesmo não exista
        /// </summary>
        /// <param name="customerCRM"></param>
        /// <param name="pedido"></param>
        /// <param name="manager"></param>
        /// <returns></returns>
        public CustomerCRM GetPinCutomerCRM(CustomerCRM customerCRM,Pedido pedido, Manager manager)
        {
            // Posts to the store's local integration service (LocalServiceHost setting).
            string url = ConfigurationManager.AppSettings["LocalServiceHost"] + "/V_WSG_baseAison.asmx/ConsultaCPFTelefoneCadBoostCRM";
            // A fresh Pedido on the same manager supplies a DocTransClass. That object only
            // carries the envelope fields set below.
            Pedido pedidoMonta = new Pedido(manager);
            DocTransClass doc = pedidoMonta.GetDocTransClassReadOnly(pMontaDoc: true);
            // The envelope is built from the session's Editor, Account and Codigo_Criptografico
            // values. Here it is used only to decrypt the CPF and the phone number.
            CryptEnvelope crypt = new CryptEnvelope(editor: manager.Session["Editor"].ToString(),
                        account: manager.Session["Account"].ToString(),
                        password: manager.Session["Codigo_Criptografico"].ToString(),
                        securityProcedure: Manager.SECURITY_PROCEDURE_CONTRASENHA);

            // Any non-digit character marks the CPF as encrypted and sends it through DecryptText.
            // An all-digit value such as 12345678901 passes unchanged. So does an empty string,
            // because All is true on an empty sequence.
            doc.CPF = customerCRM.CPF.ToCharArray().All(Char.IsNumber) == false ? crypt.DecryptText(customerCRM.CPF) : customerCRM.CPF;
            // Applies the same digit test to Celular, which is sent in the TELEVENDEDOR field.
            doc.TELEVENDEDOR = customerCRM.Celular.ToCharArray().All(Char.IsNumber) == false ? crypt.DecryptText(customerCRM.Celular) : customerCRM.Celular;
            // The order's first available number travels in CODCONFAZ.
            doc.CODCONFAZ = pedido.Primeironumerodisponivel;
            doc.EMPRESA = "2";
            string envelope = doc.SaveToXmlWithSignature();
            // ContentLength is set from the UTF-8 byte count rather than the character count, so
            // characters that take more than one byte are counted correctly.
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(envelope);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Headers.Set(HttpRequestHeader.ContentEncoding, "UTF8");
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = buffer.Length;
            
            // The body must be written and the stream closed before GetResponse sends the request.
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(buffer, 0, buffer.Length);
            requestStream.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            using (Stream stream = response.GetResponseStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("UTF-8"));
                string completo = reader.ReadToEnd();
                reader.Close();
                stream.Close();

                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.LoadXml(completo);
                // The service wraps its answer in a string element, and only the first one is
                // read. A reply without one makes elemList[0] null, so InnerText throws.
                System.Xml.XmlNodeList elemList = xmlDoc.GetElementsByTagName("string");
                string tokenValidation = elemList[0].InnerText;
                // Reset before parsing so that a reply with any status other than inicio, or a
                // failed PIN check, leaves the customer unidentified.
                customerCRM.IsIdenticationCRM = false;//default false caso volte clientes com cadastro
                if (tokenValidation != null)
                {
                    // The wrapped text is parsed as a CRM JSON reply, together with the local
                    // service's own Authorization header.
                    CustomerCRM.Authentication(tokenValidation, response.Headers.Get("Authorization"), customerCRM);
                    // Identification is confirmed only for PIN 0 together with exactly this
                    // message text.
                    if (customerCRM.CRMValidaPIN.PIN == "0" && customerCRM.CRMValidaPIN.Mensagem == "Operação concluída!")
                    {
                        customerCRM.IsIdenticationCRM = true;
                    }
                }
                return customerCRM;
            }
        }

        /// <summary>
        /// Posts the bonus authorization token and code to the local service, then fetches the
        /// authorization details from the CRM. It fills and returns the same padraoCRMBonus object
        /// that was passed in.
        /// </summary>
        public static PelriTro.Data.PadraoCRMBonus ConsultaCRMBonus(PelriTro.Data.PadraoCRMBonus padraoCRMBonus ,Pedido pedido, Manager manager)
        {
            string url = ConfigurationManager.AppSettings["LocalServiceHost"] + "/V_WSG_baseAison.asmx/AssociacaoCRMBoostPost";
            Pedido pedidoMonta = new Pedido(manager);
            DocTransClass doc = pedidoMonta.GetDocTransClassReadOnly(pMontaDoc: true);
            CryptEnvelope crypt = new CryptEnvelope(editor: manager.Session["Editor"].ToString(),
                        account: manager.Session["Account"].ToString(),
                        password: manager.Session["Codigo_Criptografico"].ToString(),
                        securityProcedure: Manager.SECURITY_PROCEDURE_CONTRASENHA);

            doc.CODCONFAZ = pedido.Primeironumerodisponivel;
            // The CRM token goes in TOKEN and the authorization code in AUTORIZACAO. The same two
            // values are reused in the detail URL below.
            doc.TOKEN = padraoCRMBonus.Authorization;
            doc.EMPRESA = "1";
            doc.AUTORIZACAO = padraoCRMBonus.Cod_autorizacao;
            string envelope = doc.SaveToXmlWithSignature();
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(envelope);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Headers.Set(HttpRequestHeader.ContentEncoding, "UTF8");
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = buffer.Length;

            Stream requestStream = request.GetRequestStream();
            requestStream.Write(buffer, 0, buffer.Length);
            requestStream.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            using (Stream stream = response.GetResponseStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("UTF-8"));
                string completo = reader.ReadToEnd();
                reader.Close();
                stream.Close();

                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.LoadXml(completo);
                System.Xml.XmlNodeList elemList = xmlDoc.GetElementsByTagName("string");
                string tokenValidation = elemList[0].InnerText;
                // The last 11 characters of the reply are taken as the customer's CPF; a shorter
                // reply is taken whole.
                string cpfId = tokenValidation.Substring(Math.Max(0, tokenValidation.Length - 11)); //CPF DO CLIENTE

                if (tokenValidation != null)
                {
                    // The detail request always goes to the CRMHost setting's host, whatever the
                    // server version. The token and authorization code travel in the path.
                    url = ConfigurationManager.AppSettings["CRMHost"] + "/api/boostCRM/crm.php/crm/token/" + padraoCRMBonus.Authorization + "/autorizacao/"+padraoCRMBonus.Cod_autorizacao;

                    // The detail call is a plain GET with no body. Its reply is read as UTF-8
                    // JSON.
                    request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "GET";
                    request.ContentType = "text/xml";

                    response = (HttpWebResponse)request.GetResponse();
                    using (Stream detailStream = response.GetResponseStream())
                    {
                        reader = new StreamReader(detailStream, Encoding.GetEncoding("UTF-8"));
                        string result = reader.ReadToEnd();

                        try
                        {
                            // The reply must hold the authorization JSON. If it is malformed,
                            // control goes to the catch below.
                            Root root = JsonConvert.DeserializeObject<Root>(result);
                            
                            // Only status detalhe_autorizacao validates the bonus. Any other
                            // status is reported through its message.
                            if (root.status == "detalhe_autorizacao")
                            {
                                padraoCRMBonus.Customer_CPF = cpfId;
                                // A description of 12 characters or fewer leaves BonusDescription
                                // empty. For example, "10% OFF" (7 characters) gives an empty
                                // description, while BonusName below still receives the full text.
                                if (root.opcao.descricao.Length <= 12)
                                {
                                    padraoCRMBonus.BonusDescription = "";
                                }
                                else
                                {
                                    padraoCRMBonus.BonusDescription = root.opcao.descricao; 
                                }
                                padraoCRMBonus.BonusId = root.opcao.opcao_id;
                                padraoCRMBonus.BonusName = root.opcao.descricao;
                                padraoCRMBonus.CRMBonusValidated = true;
                                padraoCRMBonus.Customer_Email = root.customer_email;
                                padraoCRMBonus.Customer_Email = root.customer_email;
                                // Returning from inside the using block still disposes
                                // detailStream, so the explicit closes below are skipped on this
                                // path.
                                return padraoCRMBonus;
                            }
                            else
                            {
                                // Underscores in the CRM message become spaces before it is shown.
                                // For example, codigo_invalido becomes "codigo invalido".
                                ErrorHandler.RaiseError(manager, root.message.Replace("_"," "));
                                padraoCRMBonus.CRMBonusValidated = false;
                            }
                        }
                        catch (Exception)
                        {
                                // Any exception here, including a missing opcao object, becomes
                                // this generic error. CRMBonusValidated is not changed on this
                                // path, so it keeps its incoming value.
                                ErrorHandler.RaiseError(manager, "ERRO INTERNO CRMBONUS");
                        }
                        reader.Close();
                        detailStream.Close();
                    }
                }
                else
                {
                    ErrorHandler.RaiseError(manager, "ERRO NA CONSULTA");
                    padraoCRMBonus.CRMBonusValidated = false;
                }
                // Reached on every path except success, with the flags set above.
                return padraoCRMBonus;
            }
        }

        /// <summary>
        /// Gets the response for the given request, captures its Authorization header, reads the
        /// body as UTF-8 and hands both to the string overload.
        /// </summary>
        private static void Authentication(WebRequest request, CustomerCRM customerCRM)
        {
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            string authorization = response.Headers.Get("Authorization");

            using (Stream stream = response.GetResponseStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("UTF-8"));
                string completo = reader.ReadToEnd();
                reader.Close();
                stream.Close();

                Authentication(completo, authorization, customerCRM);
            }
        }

        /// <summary>
        /// Parses a reply already read, with its Authorization header, as described above.
        /// </summary>
        private static void Authentication(string completo, string authorization, CustomerCRM customerCRM)
        {
            // A missing header does not clear an Authotization value already stored on the
            // customer.
            if (authorization != null)
            {
                customerCRM.Authotization = authorization;
            }

            // The reply is deserialized first into Root only to read its status. The same text is
            // then deserialized again into the type that status calls for.
            Root root = JsonConvert.DeserializeObject<Root>(completo);

            if (root.status == "inicio")
            {
                customerCRM.IsIdenticationCRM = true;
            }
            else
            {
                customerCRM.IsIdenticationCRM = false;
            }

            // An unknown status matches no case, so every typed property stays as it was. Error
            // statuses reuse the success types: erro goes into CRMInicio, erro_processamento into
            // CRMValidaPIN, and erro_pin into CRMPINResgate.
            switch (root.status)
            {
                case "inicio":
                    CRMInicio inicio = JsonConvert.DeserializeObject<CRMInicio>(completo);
                    customerCRM.CRMInicio = inicio;
                    // Unlike customerCRM.Authotization, each typed reply receives the header value
                    // even when it is null.
                    customerCRM.CRMInicio.Authotization = authorization;
                    break;
                case "valida_pin":
                    CRMValidaPIN validaPIN = JsonConvert.DeserializeObject<CRMValidaPIN>(completo);
                    customerCRM.CRMValidaPIN = validaPIN;
                    customerCRM.CRMValidaPIN.Authotization = authorization;
                    break;
                case "erro":
                    CRMInicio erro = JsonConvert.DeserializeObject<CRMInicio>(completo);
                    customerCRM.CRMInicio = erro;
                    customerCRM.CRMInicio.Authotization = authorization;
                    break;
                case "erro_processamento":
                    CRMValidaPIN erroValidaPIN = JsonConvert.DeserializeObject<CRMValidaPIN>(completo);
                    customerCRM.CRMValidaPIN = erroValidaPIN;
                    customerCRM.CRMValidaPIN.Authotization = authorization;
                    break;
                case "pin":
                    CRMBonus bonus = JsonConvert.DeserializeObject<CRMBonus>(completo);
                    customerCRM.CRMBonus = bonus;
                    customerCRM.CRMBonus.Authotization = authorization;
                    break;
                case "campanhas_disponiveis":
                    CRMCampanhaDisponivel campanhaDisponivel = JsonConvert.DeserializeObject<CRMCampanhaDisponivel>(completo);
                    customerCRM.CRMCampanhaDisponivel = campanhaDisponivel;
                    customerCRM.CRMCampanhaDisponivel.Authotization = authorization;
                    break;
                case "erro_pin":
                    CRMPINResgate erroPin = JsonConvert.DeserializeObject<CRMPINResgate>(completo);
                    customerCRM.CRMPINResgate = erroPin;
                    customerCRM.CRMPINResgate.Authotization = authorization;
                    break;
                case "resgate_pin":
                    CRMPINResgate pinResgate = JsonConvert.DeserializeObject<CRMPINResgate>(completo);
                    customerCRM.CRMPINResgate = pinResgate;
                    customerCRM.CRMPINResgate.Authotization = authorization;
                    break;
                case "finaliza_compra":
                    CRMFinalizaCompra finalizaCompra = JsonConvert.DeserializeObject<CRMFinalizaCompra>(completo);
                    customerCRM.CRMFinalizaCompra = finalizaCompra;
                    customerCRM.CRMFinalizaCompra.Authotization = authorization;
                    break;
                case "cancelar":
                    CRMCancelaBonus cancelaBonus = JsonConvert.DeserializeObject<CRMCancelaBonus>(completo);
                    customerCRM.CRMCancelaBonus = cancelaBonus;
                    customerCRM.CRMCancelaBonus.Authotization = authorization;
                    break;
                case "valor_total":
                    CRMVendasTotais vendas = JsonConvert.DeserializeObject<CRMVendasTotais>(completo);
                    customerCRM.CRMVendasTotais = vendas;
                    customerCRM.CRMVendasTotais.Authotization = authorization;
                    break;

                case "reenviar_pin":
                    CRMReenviaPIN reenvia = JsonConvert.DeserializeObject<CRMReenviaPIN>(completo);
                    customerCRM.CRMReenviaPIN = reenvia;
                    customerCRM.CRMReenviaPIN.Authotization = authorization;
                    break;
            }
        }

        /// <summary>
        /// Always requests a new token, sending token 0, on the host chosen by the server version.
        /// It returns the Authorization header of the reply, or null when the reply has none.
        /// </summary>
        public static string GetToken(Manager manager)
        {
            CustomerCRM customerCRM = new CustomerCRM();
            string url = null;
            if (((TableControl)manager.Session["dadosDefault"]).GetColumn("L18_VERSAO_SERVIDOR") == "1.0")
            {

                url = ConfigurationManager.AppSettings["CRMHostV10"] + "/api/boostCRM/crm.php/crm/token/0/ref/" + manager.Session["Contrato"].ToString();

            }
            else
            {
                url = ConfigurationManager.AppSettings["CRMHost"] + "/api/boostCRM/crm.php/crm/token/0/ref/" + manager.Session["Contrato"].ToString();
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";

            string token = null;

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            using (Stream stream = response.GetResponseStream())
            {
                CustomerCRM.Authentication(request, customerCRM);
                // The token is taken from the throwaway instance before its field is cleared.
                token = customerCRM.Authotization;
                customerCRM.Authotization = null;
            }
            return token;
        }

        private static string GetContrato(Manager manager)
        {
            // Returns the session's Contrato value as text.
            return manager.Session["Contrato"].ToString();
        }

    }
}
