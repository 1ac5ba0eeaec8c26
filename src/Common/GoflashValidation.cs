/*
 * Wraps the GoFlash HTTP service. Each public call builds a path and, for POSTs, an anonymous
 * object that Envia serializes as a JSON body, then returns one named string field of the reply.
 * GetToken must run first for GetSaldo, EstornoCreditoCliente and SetResgate, whose token argument
 * is sent unchanged as the Authorization header. SendCliente fetches its own token. GetCliente
 * reads a customer's SA1 columns through the Manager into the ClienteFidelidade that SendCliente
 * posts.
 */
using Microsoft.VisualBasic;
using Newtonsoft.Json;

using System.Web;
using System.Runtime.CompilerServices;
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using PelriTro.Data;

namespace PelriTro.Common
{
    public class GoFlashValidation
    {
        /// <summary>
        /// The Manager that GetCliente and SendCliente query through; GetToken and GetContrato use
        /// the Manager passed to them instead.
        /// </summary>
        Manager manager;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GoFlashValidation(Manager manager)
        {
            this.manager = manager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetToken(Manager manager)
        {
            // The contract comes from the terminal's GOFLASH_COOKIE parameter. Null here means the
            // call was refused or the reply had no token field.
            return Envia("POST", "/goflash/token", null, new { contrato = GetContrato(manager) }, "token");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetContrato(Manager manager)
        {
            return manager.Terminal.GetSQLParam("GOFLASH_COOKIE");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSaldo(string token, string CPF)
        {
            // The CPF goes through Uri.EscapeDataString so a slash or space in it stays inside one
            // path segment.
            return Envia("GET", "/goflash/saldo/" + Uri.EscapeDataString(CPF), token, null, "saldo");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string EstornoCreditoCliente(string token, string Pedido)
        {
                return Envia("POST", "/goflash/estorno", token, new { pedido = Pedido }, "estorno");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SetResgate(string token, string CPF, string Pedido, string Valor, string ValorVenda)
        {
                return Envia("POST", "/goflash/resgate", token, new { cpf = CPF, pedido = Pedido, valor = Valor, valorVenda = ValorVenda }, "resgate");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ClienteFidelidade GetCliente(string codigocliente)
        {
            DataTable dt = manager.GetDataTable(ManagerSql.GetCliente, new ArrayList { codigocliente });
            // Only the first row is mapped; when the query finds nothing the caller gets null
            // rather than an empty object.
            if (dt.Rows.Count == 0)
                return null;
            DataRow dr = dt.Rows[0];
            ClienteFidelidade cliente = new ClienteFidelidade();
            cliente.CodigoCliente = dr["A1_COD"].ToString();
            cliente.ClienteVarejo = dr["A1_NOME"].ToString();
            cliente.Filial = dr["A1_FILIAL"].ToString();
            cliente.TipoVarejo = dr["A1_TIPO"].ToString();
            cliente.CPF = dr["A1_CGC"].ToString();
            cliente.Email = dr["A1_EMAIL"].ToString();
            cliente.DddCelular = dr["A1_DDD"].ToString();
            cliente.Celular = dr["A1_CELULAR"].ToString();
            cliente.Endereco = dr["A1_ENDERECO"].ToString();
            cliente.Bairro = dr["A1_BAIRRO"].ToString();
            cliente.Cidade = dr["A1_CIDADE"].ToString();
            cliente.Uf = dr["A1_ESTADO"].ToString();
            cliente.Cep = dr["A1_CEP"].ToString();
            return cliente;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SendCliente(ClienteFidelidade cliente)
        {
            // A new token is requested on every call, so each send makes two round trips. If the
            // token call yields null, Envia leaves the Authorization header off.
            return Envia("POST", "/goflash/cliente", GetToken(manager), cliente, "codigo");
        }

        /// <summary>
        /// Calls the GoFlash service (GoFlashHost setting) and returns the named field of its JSON
        /// reply, or null when the service refuses the call.
        /// </summary>
        private static string Envia(string metodo, string caminho, string token, object corpo, string campo)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["GoFlashHost"] + caminho);
            request.Method = metodo;
            if (token != null)
                request.Headers.Set(HttpRequestHeader.Authorization, token);
            if (corpo != null)
            {
                // A body is written only when one is given, so GET calls send none. ContentLength
                // is set from the UTF-8 byte count before GetRequestStream opens the stream.
                byte[] buffer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(corpo));
                request.ContentType = "application/json";
                request.ContentLength = buffer.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(buffer, 0, buffer.Length);
            }
            try
            {
                // GetResponse throws WebException for non-success statuses as well as for network
                // errors, and the catch turns both into null. A reply that is not a JSON object
                // makes JObject.Parse throw, which is not caught. A missing field yields null.
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return (string)JObject.Parse(reader.ReadToEnd())[campo];
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
