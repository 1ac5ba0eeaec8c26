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

namespace PelriTro.Common
{
    public class Manager
    {
        /// <summary>
        /// Written only through the Context setter in the code shown.
        /// </summary>
        HttpContext m_Context;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Manager(HttpContext pContext)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateConfig()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReOpenOrder(LastOrder pOrder, bool cancelarPedido)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int FindClient(string pWhere)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FindConsumer()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearClient()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableControl SqlQuery(string pQuery)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableControl SqlQuery(string pQuery, int Start, int Count)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SqlQueryUniq(string pQuery)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int SqlExecute(string pQuery)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAll()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Redirect(string Dir, string Page, bool endResponse)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Redirect(string Dir, string Page, string Param, bool endResponse)
        {
        }

        /// <summary>
        /// The setter only stores the reference. It does not rebuild anything else this Manager
        /// holds.
        /// </summary>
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
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AutomaticUpdateLicense(string CodLoja)
        {
            return null;
        }

        public string ConnectionString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        public SqlConnection Connection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        public DataConnection DataConnection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        public Config Terminal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        public Pedido Pedido
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        public Romaneio Romaneio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        public Caixa Caixa
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        public Payment Payment
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        /// <summary>
        /// Read-only access to the loyalty service wrapper.
        /// </summary>
        public GoFlashValidation GoFlash
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The only settable data property here besides Context. All other data properties are
        /// read-only.
        /// </summary>
        public TableControl Cliente
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidaGerente(string gerente, string cod_loja, string senha)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FindLicense(string cnpj, bool ByHeadOffice)
        {
            return null;
        }
    }
}
