/*
 * Holds one request's HttpContext and open database connection and hands itself to the Terminal,
 * Pedido, Romaneio, Caixa, Payment and GoFlash helpers, each created on first read of its
 * property. ClearAll drops every helper and the current client, so the next reads build fresh ones
 * on the same connection. Besides query pass-throughs it redirects within the site, checks
 * modulo-11 digits, checks a manager's credentials against the database and refreshes the store
 * license from the license service.
 */
using PelriTro.Data;
using System.Web;
using PelriTro.Pedidos;
using PelriTro.Produtos;
using PelriTro.Pgtos;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.UI;
using System.Runtime.CompilerServices;
using System.Net.Mail;
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;

namespace PelriTro.Common
{
    public partial class Manager
    {
        /// <summary>
        /// Written by the constructor and the Context setter.
        /// </summary>
        HttpContext m_Context;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Manager(HttpContext pContext)
        {
            // The connection is opened here, so every Manager holds its own open connection from
            // construction on, including those built by the Context setters of TotPed and Pedido.
            m_Context = pContext;
            m_DataConnection = new DataConnection();
            m_DataConnection.WorkStationID = ConfigurationManager.AppSettings["WorkStationID"];
            m_DataConnection.Open();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateConfig()
        {
            // Unlike the Terminal getter, this always builds a new Config and discards one that
            // already exists.
            m_Terminal = new Config(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReOpenOrder(LastOrder pOrder, bool cancelarPedido)
        {
            Pedido.ReOpenOrder(pOrder, cancelarPedido);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int FindClient(string pWhere)
        {
            // The where text is appended as given. The result replaces the current client even
            // when no row matches, and the row count is returned.
            m_Cliente = new Cliente(m_DataConnection.SqlQuery("select * from SA1 where " + pWhere));
            return m_Cliente.RecCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FindConsumer()
        {
            // Replaces the current client with the consumer lookup, found or not. Pedido.OpenOrder
            // relies on this when no client has been chosen.
            m_Cliente = new Cliente(GetDataTable(ManagerSql.GetConsumidor));
            return m_Cliente.HasRows;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearClient()
        {
            m_Cliente = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableControl SqlQuery(string pQuery)
        {
            return new TableControl(m_DataConnection.SqlQuery(pQuery));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableControl SqlQuery(string pQuery, int Start, int Count)
        {
            return new TableControl(m_DataConnection.SqlQuery(pQuery, Start, Count, "Table"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SqlQueryUniq(string pQuery)
        {
            return m_DataConnection.SqlQueryUniq(pQuery);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SqlExecute(string pQuery)
        {
            return m_DataConnection.SqlExecute(pQuery);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAll()
        {
            // Setting the helpers to null makes each lazy getter build a new instance on its next
            // read. Any state kept in their fields, such as Pedido's open order number, is lost.
            m_Terminal = null;
            m_Pedido = null;
            m_Romaneio = null;
            m_Caixa = null;
            m_Payment = null;
            m_GoFlash = null;
            m_User = null;
            ClearClient();
            clearResults();
            resultado = "";
            mensagemErro = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Redirect(string Dir, string Page, bool endResponse)
        {
            // Trailing slashes are trimmed from Dir before one is added, so "/vendas/" or
            // "/vendas" with "pedido.aspx" both give "/vendas/pedido.aspx".
            m_Context.Response.Redirect(Dir.TrimEnd('/') + "/" + Page, endResponse);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Redirect(string Dir, string Page, string Param, bool endResponse)
        {
            // Param is appended after a question mark with no URL encoding; Page "lista.aspx" and
            // Param "id=5" give "lista.aspx?id=5".
            Redirect(Dir, Page + "?" + Param, endResponse);
        }

        public HttpContext Context
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_Context = value; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Context; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidaDigitoVerificador(string NumDado, int NumDig, int LimMult)
        {
            // Modulo 11 with weights 2 up to LimMult from the right, as CPF (LimMult 12) and CNPJ
            // (LimMult 9) use it; each digit found joins the number for the next one.
            if (NumDado == null || NumDado.Length <= NumDig)
                return false;
            // The check digits are cut off and recomputed from the digits left.
            string dado = NumDado.Substring(0, NumDado.Length - NumDig);
            for (int n = 0; n < NumDig; n++)
            {
                // Worked case: NumDado "1236", NumDig 1, LimMult 9 leaves "123". Weights from the
                // right give 3*2 + 2*3 + 1*4 = 16, and 160 % 11 = 6, so the rebuilt "1236" matches
                // and true is returned; "1230" would give false.
                int soma = 0, mult = 2;
                for (int i = dado.Length - 1; i >= 0; i--)
                {
                    soma += (dado[i] - '0') * mult;
                    if (++mult > LimMult)
                        mult = 2;
                }
                // Multiplying by ten and taking modulo 11 then modulo 10 turns a remainder of 10
                // into the digit 0.
                dado += (soma * 10 % 11 % 10).ToString();
            }
            return dado == NumDado;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AutomaticUpdateLicense(string CodLoja)
        {
            // The store's CNPJ is read first; with no matching store row, null is returned and
            // nothing is written.
            DataTable dt = GetDataTable(ManagerSql.GetCnpjLoja, new ArrayList { CodLoja });
            if (dt.Rows.Count == 0)
                return null;
            string licenca = FindLicense(dt.Rows[0]["cnpj"].ToString(), false);
            // The LICENCA parameter is only updated when the service answered, so a failed lookup
            // leaves the stored license as it was.
            if (licenca != null)
                RunNonQuery(ManagerSql.UpdateParam, new ArrayList { "LICENCA", licenca });
            return licenca;
        }

        public string ConnectionString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_DataConnection.ConnectionString; }
        }

        /// <summary>
        /// Connection and DataConnection return the same object that the constructor opened.
        /// </summary>
        public DataConnection Connection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_DataConnection; }
        }

        public DataConnection DataConnection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_DataConnection; }
        }

        public Config Terminal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Terminal ?? (m_Terminal = new Config(this)); }
        }

        /// <summary>
        /// This getter and the others like it create their helper once and keep returning it until
        /// ClearAll sets the field back to null.
        /// </summary>
        public Pedido Pedido
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Pedido ?? (m_Pedido = new Pedido(this)); }
        }

        public Romaneio Romaneio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Romaneio ?? (m_Romaneio = new Romaneio(this)); }
        }

        public Caixa Caixa
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Caixa ?? (m_Caixa = new Caixa(this)); }
        }

        public Payment Payment
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Payment ?? (m_Payment = new Payment(this)); }
        }

        public GoFlashValidation GoFlash
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_GoFlash ?? (m_GoFlash = new GoFlashValidation(this));
            }
        }

        /// <summary>
        /// The client FindClient or FindConsumer found; settable like Context.
        /// </summary>
        public Cliente Cliente
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Cliente ?? (m_Cliente = new Cliente()); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_Cliente = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidaGerente(string gerente, string cod_loja, string senha)
        {
            // True when the ValidaGerente query returns at least one row for the given manager,
            // store and password.
            return GetDataTable(ManagerSql.ValidaGerente, new ArrayList { gerente, cod_loja, senha }).Rows.Count > 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FindLicense(string cnpj, bool ByHeadOffice)
        {
            // bool.ToString gives "True" or "False", lowered here, so the query string ends in
            // "?matriz=false" or "?matriz=true". The CNPJ is escaped as one path segment.
            string url = ConfigurationManager.AppSettings["LicenseHost"] + "/licenca/" + Uri.EscapeDataString(cnpj) + "?matriz=" + ByHeadOffice.ToString().ToLower();
            try
            {
                // The whole reply body is returned as the license text. Only WebException, which
                // covers refusals and unreachable hosts, becomes null; other exceptions propagate.
                using (WebResponse response = WebRequest.Create(url).GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
