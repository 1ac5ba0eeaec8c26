/*
 * Gives pages one place for store parameters, helper objects and database access. All of these
 * share this Manager's single DataConnection. Helpers that keep state, such as the user, cookie,
 * commands and order item, are created on first use and kept. The stateless ones are created new
 * on every access. Queries are built from a ManagerSql, whose arguments are bound into the SQL
 * text by the connection before running. Errors reach the page through resultado and mensagemErro,
 * which ErrorHandler.RaiseError sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using PelriTro.Data;
using PelriTro.Pedidos;
using PelriTro.Pgtos;

namespace PelriTro.Common
{
    public partial class Manager
    {
        public const string SECURITY_PROCEDURE_CONTRASENHA = "CONTRASENHA";
        public const string charCheque = "C";
        public const string charCard = "K";
        public const string charParcCard = "P";
        public const string charVale = "V";

        DataConnection m_DataConnection;
        Config m_Terminal;
        Pedido m_Pedido;
        Romaneio m_Romaneio;
        Caixa m_Caixa;
        Payment m_Payment;
        GoFlashValidation m_GoFlash;
        Cliente m_Cliente;
        User m_User;
        CommandsRead m_CommandsRead;
        CommandsWrite m_CommandsWrite;
        ItemPed m_Item;
        Cookie m_Cookie;
        string m_Resultado = "";
        string m_MensagemErro = "";
        /// <summary>
        /// pRange starts at "1", so the payment condition's first discount applies until the page
        /// chooses another.
        /// </summary>
        string m_PRange = "1";
        double m_ValPerCurrency;

        #region Session, user and services

        public HttpSessionState Session
        {
            get { return m_Context.Session; }
        }

        public User User
        {
            // The user and its permission codes are loaded on first access from the cookie's login
            // and then kept for this Manager's lifetime.
            get { return m_User ?? (m_User = new User(this, Cookie.GetCookie(m_Context))); }
        }

        public ManagerLog ManagerLog
        {
            // No state is kept, so each access returns a fresh object; the same holds for
            // ManagerPath, Format, PRecoEspecial and Location.
            get { return new ManagerLog(); }
        }

        public ManagerPath ManagerPath
        {
            get { return new ManagerPath(this); }
        }

        public CommandsRead CommandsRead
        {
            // The read and write command helpers are created on first use over the same
            // connection, so they share its open transaction.
            get { return m_CommandsRead ?? (m_CommandsRead = new CommandsRead(m_DataConnection)); }
        }

        public CommandsWrite CommandsWrite
        {
            get { return m_CommandsWrite ?? (m_CommandsWrite = new CommandsWrite(m_DataConnection)); }
        }

        public Format Format
        {
            get { return new Format(); }
        }

        public ItemPed Item
        {
            get { return m_Item ?? (m_Item = new ItemPed(this)); }
        }

        public PrecoEspecial PRecoEspecial
        {
            get { return new PrecoEspecial(this); }
        }

        public Location Location
        {
            get { return new Location(); }
        }

        /// <summary>
        /// Returns the connection object itself, not a single parameter.
        /// </summary>
        public DataConnection Parameter
        {
            get { return m_DataConnection; }
        }

        public Cookie Cookie
        {
            get { return m_Cookie ?? (m_Cookie = new Cookie(m_Context)); }
        }

        #endregion

        #region Results

        public string resultado
        {
            get { return m_Resultado; }
            set { m_Resultado = value; }
        }

        public string mensagemErro
        {
            get { return m_MensagemErro; }
            set { m_MensagemErro = value; }
        }

        /// <summary>
        /// Drops what the last query left behind: values no command has taken yet.
        /// </summary>
        public void clearResults()
        {
            // Only the connection's pending parameters are cleared; resultado and mensagemErro
            // keep their values.
            m_DataConnection.ClearParameters();
        }

        #endregion

        #region Store parameters for products and payments

        public string storeName
        {
            // The connection's initial catalog names the store; getNameTable uses it as the
            // database prefix.
            get { return m_DataConnection.InitialCatalog; }
        }

        public string CoresErr
        {
            // Each read queries the store parameter again; nothing is cached.
            get { return Terminal.GetSQLParam("COR_PADRAO"); }
        }

        public string TamsErr
        {
            get { return Terminal.GetSQLParam("TAMANHO_PADRAO"); }
        }

        public string tabPrecoCusto
        {
            get { return Terminal.GetSQLParam("TABELA_PRECO_CUSTO"); }
        }

        /// <summary>
        /// The currency's discount in percent, for colour-priced products; set by the page.
        /// </summary>
        public double valPerCurrency
        {
            get { return m_ValPerCurrency; }
            set { m_ValPerCurrency = value; }
        }

        /// <summary>
        /// Which of the payment condition's three discounts applies (1 to 3); set by the page.
        /// </summary>
        public string pRange
        {
            get { return m_PRange; }
            set { m_PRange = value; }
        }

        public string paymentId28
        {
            get { return "28"; }
        }

        public string paymentId61
        {
            get { return "61"; }
        }

        public object pOrderPeriod
        {
            // Each of these order properties runs PedidoAtual's query again. They give null, or 0
            // for the value, when the current order has no row.
            get { return PedidoAtual()?["ZB1_PRAZO"]; }
        }

        public object pSugestDelivery
        {
            get { return PedidoAtual()?["ZB1_ENTREGA"]; }
        }

        public double pValorPedido
        {
            get
            {
                DataRow pedido = PedidoAtual();
                // Net value is the order value minus its discount, with DBNull read as 0; 150 less
                // 15.5 gives 134.5.
                return pedido == null ? 0 : Fatores.StrToDouble(pedido["ZB1_VALOR"]) - Fatores.StrToDouble(pedido["ZB1_DESCONTO"]);
            }
        }

        public string refPedido
        {
            get { return Pedido.PedNumber; }
        }

        private DataRow PedidoAtual()
        {
            // The order row is keyed by the current Pedido's branch and number.
            DataTable dt = GetDataTable(ManagerSql.GetPedido, new ArrayList { Pedido.CodFilial, Pedido.PedNumber });
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// A price or cost read from the price tables, rounded to the currency.
        /// </summary>
        public double GetPreco(double price)
        {
            // Midpoints round away from zero, so 10.125 becomes 10.13.
            return Fatores.nRound(price, Fatores.RoundStyle.Currency);
        }

        #endregion

        #region Connection and transaction

        public void validaConexao()
        {
            // The connection is opened when it is missing or in any state other than Open.
            if (m_DataConnection.Connection == null || m_DataConnection.Connection.State != ConnectionState.Open)
                m_DataConnection.Open();
        }

        /// <summary>
        /// A transaction that has already ended on the server is let go, so the read runs on the
        /// plain connection.
        /// </summary>
        public void validaTransacao(string name)
        {
            // SqlTransaction.Connection turns null once the transaction has committed or rolled
            // back, which is the case detected here.
            if (m_DataConnection.Transaction != null && m_DataConnection.Transaction.Connection == null)
                m_DataConnection.RollBackTransaction();
        }

        public string transName
        {
            get { return m_DataConnection.TransactionName; }
        }

        public string getConnectionName()
        {
            return m_DataConnection.InitialCatalog;
        }

        public string getNameTable(string table, string store = null)
        {
            // A null store falls back to the current catalog; getNameTable("SA1", "X") gives
            // "X.dbo.SA1".
            return (store ?? storeName) + ".dbo." + table;
        }

        public string getTimeBase()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string converteQry(string sql)
        {
            return sql.Trim();
        }

        /// <summary>
        /// A command on this Manager's connection, the only one it holds, inside its open transaction.
        /// </summary>
        public IDbCommand GetCommand(string sql, string connectionName, string transName)
        {
            // The command joins the connection's current transaction, or runs outside one when
            // none is open.
            return new SqlCommand(sql, m_DataConnection.Connection, m_DataConnection.Transaction);
        }

        public int ExecuteCommand(IDbCommand command)
        {
            return command.ExecuteNonQuery();
        }

        #endregion

        #region Query helpers

        public IDataReader GetReader(string sql)
        {
            return m_DataConnection.SqlQueryReader(sql);
        }

        public IDataReader GetReader(ManagerSql query, ArrayList args)
        {
            // The arguments are merged into the SQL text by Bind, so the reader runs finished
            // text, not a parameterized command.
            return GetReader(Bind(query, args));
        }

        public IDataReader DBGetReader(string sql)
        {
            return GetReader(sql);
        }

        public DataTable GetDataTable(ManagerSql query)
        {
            // A null argument list is handed on to query.Args.
            return GetDataTable(query, null);
        }

        public DataTable GetDataTable(ManagerSql query, ArrayList args)
        {
            return m_DataConnection.SqlQuery(Bind(query, args));
        }

        public int RunNonQuery(string sql)
        {
            return m_DataConnection.SqlExecute(sql);
        }

        public int RunNonQuery(ManagerSql query, ArrayList args)
        {
            return RunNonQuery(Bind(query, args));
        }

        private string Bind(ManagerSql query, ArrayList args)
        {
            return m_DataConnection.Command(query.Text, query.Args(args).ToArray());
        }

        public string GetValue(ManagerSql query, string param, string column)
        {
            DataTable dt = GetDataTable(query, new ArrayList { param });
            // Returns "" when there is no row; a DBNull cell also turns into "".
            return dt.Rows.Count > 0 ? dt.Rows[0][column].ToString() : "";
        }

        public List<T> ExecuteReader<T>(ManagerSql query, DalMapping mapping) where T : new()
        {
            List<T> lista = new List<T>();
            foreach (DataRow dr in GetDataTable(query).Rows)
            {
                T item = new T();
                for (int i = 0; i < dr.Table.Columns.Count; i++)
                {
                    // Under GetItem the first column maps to Value and every later column to Text,
                    // so with more than two columns the last non-null one wins.
                    string nome = mapping == DalMapping.GetItem ? (i == 0 ? "Value" : "Text") : dr.Table.Columns[i].ColumnName;
                    // Matching ignores case, so a column CODPARAM fills CodParam; a column with no
                    // matching property is skipped.
                    PropertyInfo property = typeof(T).GetProperty(nome, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    // A DBNull leaves the property at its default. A value that Convert.ChangeType
                    // cannot turn into the property's type throws.
                    if (property != null && dr[i] != DBNull.Value)
                        property.SetValue(item, Convert.ChangeType(dr[i], property.PropertyType));
                }
                lista.Add(item);
            }
            return lista;
        }

        public ListItem[] ListEnum<T>()
        {
            List<ListItem> itens = new List<ListItem>();
            foreach (object valor in Enum.GetValues(typeof(T)))
                itens.Add(new ListItem(valor.ToString(), Convert.ToInt32(valor).ToString()));
            return itens.ToArray();
        }

        public ListItem[] ListAdoNet(ManagerSql query)
        {
            return ListManager(query);
        }

        public ListItem[] ListManager(ManagerSql query, params object[] args)
        {
            List<ListItem> itens = new List<ListItem>();
            foreach (DataRow dr in GetDataTable(query, new ArrayList(args)).Rows)
                itens.Add(new ListItem(dr["Nome"].ToString(), dr["texto"].ToString()));
            return itens.ToArray();
        }

        public ListItem[] GetItems<T>(ManagerSql query, DalMapping mapping) where T : new()
        {
            List<ListItem> itens = new List<ListItem>();
            foreach (T item in ExecuteReader<T>(query, mapping))
                itens.Add(new ListItem(Convert.ToString(typeof(T).GetProperty("Text").GetValue(item)),
                    Convert.ToString(typeof(T).GetProperty("Value").GetValue(item))));
            return itens.ToArray();
        }

        #endregion
    }
}
