/*
 * Tracks one cash register session for this workstation: its ID, open and close timestamps,
 * initial value, operator, batch and in-memory payment amounts. ReOpenCaixa loads the last open
 * session from the database. OpenCaixa first closes any current session. It then clears state,
 * allocates the next ID, and inserts the header and an opening cash item in one transaction.
 * CloseCaixa writes the final totals, then rereads the session until the stored cash value
 * matches. The Tot properties query the per-payment totals for the manager's current order on
 * every read, while the Get properties hold plain amounts that FinalValue adds up.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.SqlClient;
using PelriTro.Common;
using PelriTro.Data;
using PelriTro.Produtos;
using PelriTro.Pedidos;

namespace PelriTro.Pedidos
{
    public class Caixa
    {

        #region "Member variables"

        private Manager manager;

        /// <summary>
        /// "" means no session is loaded; OpenCaixa and CaixaIsOpen test for that value.
        /// </summary>
        private string m_CaixaID = "";
        /// <summary>
        /// Timestamps are a yyyyMMdd date followed directly by an HH:mm:ss time, with no separator
        /// between them.
        /// </summary>
        private string m_DateOpen;
        private string m_DateClose;
        private double m_InitialValue;
        private string m_CaixaUser;
        private int m_IdLote;

        /// <summary>
        /// These amounts change only through their properties and ClearCaixa. FinalValue adds every
        /// one of them except m_GetMoedas.
        /// </summary>
        private double m_GetDin = 0;
        private double m_GetChqVista = 0;
        private double m_GetChqPrazo = 0;
        private double m_GetValeFunc = 0;
        private double m_GetCartDeb = 0;
        private double m_GetCartCredPOS = 0;
        private double m_GetCartCredMANUAL = 0;
        private double m_GetValeCli = 0;
        private double m_GetValeProd = 0;
        private double m_GetMoedas = 0;

        /// <summary>
        /// Set to 0 before polling and after success or after 15 failed reads. It is left unchanged
        /// when a check returns no row.
        /// </summary>
        private int m_CloseTry = 0;

        #endregion

        #region "Constructor and Destructor"

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pManager">Manager instance.</param>
        public Caixa(
            PelriTro.Common.Manager pManager
            )
        {

            this.manager = pManager;

        }

        #endregion

        #region "Captura o caixa da ultima data valida"

        public bool ReOpenCaixa()
        {

            string Query=this.manager.CommandsRead.QueryCaixaLastOpen();
            // Characters 0–1 of WorkStationID replace @FILIAL and characters 3–6 replace @PDV, so
            // an ID shorter than 7 characters throws ArgumentOutOfRangeException.
            Query=Query.Replace("@FILIAL",this.manager.Connection.WorkStationID.Substring(0,2));
            Query=Query.Replace("@PDV",this.manager.Connection.WorkStationID.Substring(3,4));

            DataTable dt = this.manager.Connection.SqlQuery(Query);

            if (dt == null || dt.Rows.Count == 0)
                return false;

            // If several rows come back, the values of the last row are kept.
            foreach (DataRow dr in dt.Rows)
            {

                m_CaixaID = dr["CXID"].ToString();
                m_InitialValue = double.Parse(dr["CXVALINI"].ToString());
                m_DateOpen = dr["CXDATA"].ToString() + dr["CXHORA"].ToString();
                // The close time starts equal to the open time and is replaced only by CloseCaixa.
                m_DateClose = dr["CXDATA"].ToString() + dr["CXHORA"].ToString();
                m_IdLote = int.Parse(dr["IDLOTE"].ToString());
                m_CaixaUser = dr["CXOPER"].ToString();

            }

            return true;

        }

        #endregion

        #region "Open Caixa"

        /// <summary>
        /// Needs CaixaUser to be set. When a session is already loaded and cannot be closed, no new
        /// one is opened. ClearCaixa keeps IdLote, so the new session reuses the current batch.
        /// </summary>
        public bool OpenCaixa(
            double InitialValue
            )
        {

            if (string.IsNullOrEmpty(m_CaixaUser))
                return false;
            if (m_CaixaID != "")
                if (this.CloseCaixa() == false)
                    return false;

            // Resets all payment amounts, so FinalValue for the new session starts at InitialValue
            // alone.
            this.ClearCaixa();

            m_CaixaID = this.GetNextCaixaID().ToString();
            m_InitialValue = InitialValue;
            m_DateOpen = DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.ToString("HH:mm:ss");
            m_DateClose = DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.ToString("HH:mm:ss");

            string sqlQuery =
                this.manager.CommandsWrite.QueryInsertCaixa(
                    m_CaixaID,
                    m_InitialValue,
                    m_InitialValue,
                    m_IdLote,
                    m_CaixaUser,
                    this.manager.Connection.WorkStationID
                    );

            // Adiciona o valor INICIAL em DINHEIRO
            this.manager.Connection.BeginTransaction("CAIXA_OPEN_" + m_CaixaID);
            // The header insert and the opening DIN item share one transaction, so a failure in
            // either one rolls both back. m_CaixaID still holds the new ID after a rollback.
            try
            {
                this.manager.Connection.SqlExecute(sqlQuery);
                this.InsertItens("DIN", m_InitialValue, m_InitialValue);
            }
            catch (Exception e)
            {
                e.ToString();
                this.manager.Connection.RollBackTransaction();
                return false;
            }
            this.manager.Connection.CommitTransaction();

            return true;

        }

        #endregion

        #region "Close Caixa"

        /// <summary>
        /// Building the update reads FinalValue and runs three Tot queries, which use the manager's
        /// current order.
        /// </summary>
        public bool CloseCaixa()
        {

            m_DateClose = DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.ToString("HH:mm:ss");

            string sqlQuery =
                this.manager.CommandsWrite.QueryUpdateCaixa(
                    m_CaixaID,
                    this.FinalValue,
                    m_DateClose,
                    this.TotCartCredPOS,
                    this.TotCartCredMANUAL,
                    this.TotCartDeb
                    );


            this.manager.Connection.BeginTransaction("CAIXA_CLOSE_" + m_CaixaID);
            try
            {
                this.manager.Connection.SqlExecute(sqlQuery);
            }
            catch (Exception e)
            {
                e.ToString();
                this.manager.Connection.RollBackTransaction();
                return false;
            }
            this.manager.Connection.CommitTransaction();

            m_CloseTry = 0;

            // Up to 15 reads compare the stored CXVALDIN text with FinalValue formatted in the
            // current culture. The match is by string, so the text must be identical, not just the
            // same number.
            while (m_CloseTry < 15)
            {

                sqlQuery = this.manager.CommandsRead.QueryCaixaCheckClose(m_CaixaID);

                // Verificar o "close"
                DataTable dt = this.manager.Connection.SqlQuery(sqlQuery);
                // A missing row ends the check at once with false, even though the update was
                // already committed.
                if (dt == null || dt.Rows.Count == 0)
                    return false;

                if (dt.Rows[0]["CXVALDIN"].ToString() == this.FinalValue.ToString())
                {

                    m_CloseTry = 0;
                    return true;

                }

                m_CloseTry++;

            }

            m_CloseTry = 0;
            return false;

        }

        #endregion

        #region "Clear Caixa"

        /// <summary>
        /// CaixaUser and IdLote are kept, so OpenCaixa can run again for the same operator and
        /// batch.
        /// </summary>
        public void ClearCaixa()
        {

            m_CaixaID = "";
            m_DateOpen = "";
            m_DateClose = "";
            m_InitialValue = 0.00;
            m_GetDin = 0;

            m_GetChqVista = 0;
            m_GetChqPrazo = 0;
            m_GetValeFunc = 0;
            m_GetCartDeb = 0;
            m_GetCartCredPOS = 0;
            m_GetCartCredMANUAL = 0;
            m_GetValeCli = 0;
            m_GetValeProd = 0;
            m_GetMoedas = 0;

        }

        #endregion

        #region "Insert Itens"

        /// <summary>
        /// GetNextCaixaITem runs twice, and each call is a separate query. With last item 4, both
        /// calls give 5, so the item ID is 5 and the sequence is "P5". SqlExecute enlists the
        /// command in the caller's transaction.
        /// </summary>
        private void InsertItens(
            string Type,
            double GetValue,
            double TotValue
            )
        {

            string sqlQuery =
                this.manager.CommandsWrite.QueryInsertCaixaItens(
                    this.GetNextCaixaITem(),
                    m_CaixaID,
                    "P" + GetNextCaixaITem().ToString(),
                    DateTime.Now.ToString("yyyyMMdd"),
                    DateTime.Now.ToString("HH:mm:ss"),
                    m_CaixaUser,
                    Type,
                    GetValue,
                    TotValue
                    );

            try
            {
                this.manager.Connection.SqlExecute(sqlQuery);
            }
            catch (Exception ex)
            {
                ex.ToString();
                // The exception is rethrown so that OpenCaixa can roll back the header insert as
                // well.
                throw;
            }

        }

        #endregion

        #region "Get Next Itens"

        /// <summary>
        /// Takes the highest session ID and adds one. A DBNull result, when no sessions exist yet,
        /// counts as 0, so the first ID is 1; a maximum of 41 gives 42.
        /// </summary>
        private int GetNextCaixaID()
        {

            int last_id = 0;

            string sqlQuery = this.manager.CommandsRead.QueryLastIDCaixa();

            DataTable dt = this.manager.Connection.SqlQuery(sqlQuery);
            if (dt.Rows[0][0] == DBNull.Value)
            {
                // Writing 0 into the row lets the parse below handle the empty case the same way
                // as a number.
                dt.Rows[0][0] = 0;
            }
            last_id = int.Parse(dt.Rows[0][0].ToString()) + 1;

            return last_id;

        }

        /// <summary>
        /// The same max-plus-one rule, scoped to this workstation and session: no items yet gives
        /// 1.
        /// </summary>
        private int GetNextCaixaITem()
        {

            int last_id = 0;

            string sqlQuery =
                this.manager.CommandsRead.QueryLastItemIDCaixa(
                    this.manager.Connection.WorkStationID,
                    m_CaixaID
                    );

            DataTable dt = this.manager.Connection.SqlQuery(sqlQuery);
            if (dt.Rows[0][0] == DBNull.Value)
            {
                dt.Rows[0][0] = 0;
            }
            last_id = int.Parse(dt.Rows[0][0].ToString()) + 1;


            return last_id;

        }

        #endregion

        #region "Funções para totalização dos pagamentos por pedido no caixa"

        /// <summary>
        /// Sums the payments of one type for the manager's current order. TOTVAL must be a non-null
        /// number parsed in the current culture.
        /// </summary>
        public double GetTotByPgto(
            string ptipo)
        {

            string sqlQuery =
                this.manager.CommandsRead.QueryGetTotCaixaPedido(
                    this.manager.Pedido.CodFilial,
                    this.manager.Pedido.PedNumber,
                    ptipo
                    );
            DataTable dt = this.manager.Connection.SqlQuery(sqlQuery);

            return double.Parse(dt.Rows[0]["TOTVAL"].ToString());

        }

        #endregion

        #region "Properties"

        public HttpContext Context
        {
            set
            {
            }
        }

        public string CaixaID
        {
            get { return m_CaixaID; }
            set { m_CaixaID = value; }
        }

        public int IdLote
        {
            get { return m_IdLote; }
            set { m_IdLote = value; }
        }

        public string CaixaUser
        {
            get { return m_CaixaUser; }
            set { m_CaixaUser = value; }
        }

        public double InitialValue
        {

            get { return m_InitialValue; }
            set { m_InitialValue = value; }

        }

        /// <summary>
        /// Adds the initial value and nine amounts, leaving out GetMoedas. Initial 100, cash 50 and
        /// debit card 30 give 180.
        /// </summary>
        public double FinalValue
        {

            get
            {

                return m_InitialValue +
                    m_GetDin +
                    m_GetChqVista +
                    m_GetChqPrazo +
                    m_GetValeFunc +
                    m_GetCartDeb +
                    m_GetCartCredPOS +
                    m_GetCartCredMANUAL +
                    m_GetValeCli +
                    m_GetValeProd;

            }

        }

        public string DateClose
        {

            get { return m_DateClose; }
            set { m_DateClose = value; }

        }

        public string DateOpen
        {

            get { return m_DateOpen; }
            set { m_DateOpen = value; }

        }

        /// <summary>
        /// Checks manager.Caixa rather than this instance, so the answer describes this object only
        /// when it is the manager's Caixa.
        /// </summary>
        public bool CaixaIsOpen
        {

            get
            {

                if (this.manager.Caixa.CaixaID != "")
                    return true;

                return false;

            }

        }

        /// <summary>
        /// True when the session opened on a different calendar day, even one second before
        /// midnight. DateOpen is parsed with DATE_TIME_FORMAT, so an empty value, as left by
        /// ClearCaixa, throws FormatException.
        /// </summary>
        public bool CaixaOldDate
        {

            get
            {

                DateTime dt, dtNow;
                dt = DateTime.ParseExact(
                    this.manager.Caixa.DateOpen,
                    DataConnection.DATE_TIME_FORMAT,
                    System.Globalization.CultureInfo.CurrentCulture,
                    System.Globalization.DateTimeStyles.None);

                dtNow = DateTime.Now;

                if (dt.ToString("yyyyMMdd") != dtNow.ToString("yyyyMMdd"))
                    return true;

                return false;

            }

        }

        /// <summary>
        /// Each Tot getter runs its own database query every time it is read.
        /// </summary>
        public double TotDinheiro
        {
            get { return this.GetTotByPgto("DIN"); }
        }

        public double TotChqVista
        {
            get { return this.GetTotByPgto("CHV"); }
        }

        public double TotChqPrazo
        {
            get { return this.GetTotByPgto("CHP"); }
        }

        public double TotValeFunc
        {
            get { return this.GetTotByPgto("VFU"); }
        }

        public double TotCartDeb
        {
            get { return this.GetTotByPgto("CDB"); }
        }

        public double TotCartCredPOS
        {
            get { return this.GetTotByPgto("CCP"); }
        }

        public double TotCartCredMANUAL
        {
            get { return this.GetTotByPgto("CCM"); }
        }

        public double TotValeCli
        {
            get { return this.GetTotByPgto("VLC"); }
        }

        public double TotValeProd
        {
            get { return this.GetTotByPgto("VLP"); }
        }

        public double TotMoedas
        {
            get{ return this.GetTotByPgto("MOV");}
        }

        public double TotCartCredPDV
        {
            get{ return this.GetTotByPgto("PDVCRD"); }
        }

        public double TotCartDebitPDV
        {
            get{ return this.GetTotByPgto("PDVDEB"); }
        }

        public double GetDinheiro
        {
            get { return m_GetDin; }
            set { m_GetDin = value; }
        }

        public double GetChqVista
        {
            get { return m_GetChqVista; }
            set { m_GetChqVista = value; }
        }

        public double GetChqPrazo
        {
            get { return m_GetChqPrazo; }
            set { m_GetChqPrazo = value; }
        }

        public double GetValeFunc
        {
            get { return m_GetValeFunc; }
            set { m_GetValeFunc = value; }
        }

        public double GetCartDeb
        {
            get { return m_GetCartDeb; }
            set { m_GetCartDeb = value; }
        }

        public double GetCartCredPOS
        {
            get { return m_GetCartCredPOS; }
            set { m_GetCartCredPOS = value; }
        }

        public double GetCartCredMANUAL
        {
            get { return m_GetCartCredMANUAL; }
            set { m_GetCartCredMANUAL = value; }
        }

        public double GetValeCli
        {
            get { return m_GetValeCli; }
            set { m_GetValeCli = value; }
        }

        public double GetValeProd
        {
            get { return m_GetValeProd; }
            set { m_GetValeProd = value; }
        }

        public double GetMoedas
        {
            get { return m_GetMoedas; }
            set { m_GetMoedas = value; }
        }

        public int CloseTry
        {
            get { return m_CloseTry; }
        }

        #endregion

    }
}
