/*
 * Splits an order's total into installments for one payment condition and writes them to the
 * database through a shared Common.Manager. SetParcels must run first: it stores the condition
 * code and loads the installment count, the discount for the manager's current range, and the
 * minimum and maximum installment values. NextParcel then refills one reused Parcel and advances
 * the running ParcTot and ParcCount. InsertParcela writes that parcel inside the manager's named
 * transaction. CleanPayments resets the running state. ReOpenPayment jumps straight to the last
 * installment with whatever remains of the order value.
 */
using System;
using System.Linq;
using PelriTro.Common;
using System.Data.SqlClient;
using System.Data;
using System.Web;

namespace PelriTro.Pgtos
{
    public class Payment
    {
        /// <summary>
        /// Supplies table names, the connection and transaction, and the order values NextParcel
        /// divides: pValorPedido, pOrderPeriod and pSugestDelivery.
        /// </summary>
        Common.Manager manager;
        /// <summary>
        /// A single Parcel object reused by every NextParcel call, so values read from it are
        /// overwritten by the next call.
        /// </summary>
        Parcel m_CurrentParcel;

        #region Campos
        private string m_CodPgto;
        private int m_Parcels;
        private int m_ParcCount;
        private double m_ParcTot;
        private double m_DiscountPgto;
        private double m_ValorMinimo, m_ValorMaximo;
        #endregion

        public Payment(Common.Manager pManager)
        {
            manager = pManager;
        }

        /// <summary>
        /// Doubles each single quote so a value concatenated into a quoted SQL literal keeps its
        /// quotes. Null comes back as null, which string concatenation then adds as nothing.
        /// </summary>
        private static string escapaTexto(string pTexto)
        {
            return pTexto == null ? null : pTexto.Replace("'", "''");
        }

        public void SetParcels(string pCodPgto)
        {
            CodPgto = pCodPgto;

            string qry = " Select p060_qtdParcela=p060_qtdParcela, ";
            qry += " p060_periodOffSet=p060_perlimMinPgto, ";
            qry += " p060_periodMargin=p060_margemTolPgto,";
            qry += " p620_desconto1 = p620_desconto1, ";
            qry += " p620_desconto2 = p620_desconto2, ";
            qry += " p620_desconto3 = p620_desconto3,  ";
            qry += " P060_PERLIMMAXPGTO=P060_PERLIMMAXPGTO,";
            qry += " P060_VLRMINPARC=P060_VLRMINPARC,";
            qry += " P060_VLRMAXPARC=P060_VLRMAXPARC ";
            qry += " from " + manager.getNameTable("p060_condpagto", "common") + " ";

            // Se for voucher devolucao ou EMP
            if (CodPgto.Equals(manager.paymentId28) || CodPgto.Equals(manager.paymentId61))
                qry += " CROSS JOIN P625_CONDPAGTO ";

            // For the two codes held in manager.paymentId28 and paymentId61, the query adds a
            // cross join with P625_CONDPAGTO and the matching filter below. A condition with no
            // P625 row then returns no row and takes the zero branch.
            qry += " LEFT JOIN ";
            qry += manager.getNameTable("P620_CONDPAGTOS", "common") + " as P620";
            // The left join still returns the p060 row when P620 has no matching row; the discount
            // columns are then null.
            qry += " ON   P060_COND_PAGAMENTO=P620_COND_PAGAMENTO where P060_COND_PAGAMENTO='" + escapaTexto(pCodPgto) + "'";
            // Se for voucher devolucao ou EMP
            if (CodPgto.Equals(manager.paymentId28) || CodPgto.Equals(manager.paymentId61))
            {
                qry += " AND P625_COND_PAGAMENTO = P060_COND_PAGAMENTO AND P060_COND_PAGAMENTO = '" + escapaTexto(pCodPgto) + "'";
            }

            using (IDataReader r = manager.DBGetReader(qry))
            {
                if (r.Read())
                {
                    // Column 0 is p060_qtdParcela. The direct int cast throws if the column holds
                    // a null or a non-int value.
                    Parcels = (int)(r[0]);
                    ParcCount = 0;
                    // The column name is built from manager.pRange; for example, a pRange of 2
                    // reads p620_desconto2.
                    DiscountPgto = Fatores.StrToDouble(r["p620_desconto" + manager.pRange]);
                    ValorMinimo = (double)r["P060_VLRMINPARC"];
                    ValorMaximo = (double)r["P060_VLRMAXPARC"];
                }
                else
                {
                    // With no row, everything is zero. NextParcel then divides by Math.Max(0 - 0,
                    // 1) = 1, so its first call takes the whole order value.
                    Parcels = 0;
                    ParcCount = 0;
                    DiscountPgto = 0;
                    ValorMinimo = 0;
                    ValorMaximo = 0;
                }
            }
            // Runs after the reader's using block has disposed it.
            manager.clearResults();
        }

        /// <summary>
        /// Each call divides what is still unpaid by the installments still left, so the last call
        /// has a divisor of 1 and absorbs any rounding remainder. For example, with an order of 90
        /// and 3 parcels: 90/3 = 30, then 60/2 = 30, then 30/1 = 30.
        /// </summary>
        public bool NextParcel()
        {
            if (CurrentParcel == null)
                CurrentParcel = new Parcel();

            CurrentParcel.ParcelNum = Fatores.formataNumeros(ParcCount + 1, 2);
            CurrentParcel.Period = Fatores.mySafeInt32(manager.pOrderPeriod);
            CurrentParcel.Date = Fatores.mySafeConvDataSql(manager.pSugestDelivery);
            // Math.Max keeps the divisor at least 1 when Parcels is 0 or when calls go past
            // Parcels. Such extra calls divide the remainder by 1, which is zero once ParcTot
            // equals the order value.
            CurrentParcel.Value = Fatores.nRound((manager.pValorPedido - ParcTot) / Math.Max(Parcels - ParcCount, 1), Fatores.RoundStyle.Currency);

            ParcTot = Fatores.nRound(ParcTot + CurrentParcel.Value, Fatores.RoundStyle.Currency);
            ParcCount++;

            // Always true, so the return value cannot end a loop; callers must stop at Parcels
            // themselves.
            return true;
        }

        public bool InsertParcela()
        {
            IDbCommand command;

            // Inserts are only allowed inside a named transaction and with a set due date;
            // otherwise a plain Exception with no message is thrown.
            if (manager.transName == "")
                throw new Exception();

            if (CurrentParcel.Date == DateTime.MinValue)
                throw new Exception();

            string qry = "insert into " + manager.getNameTable("P610_PRTOPEDVENDA");
            // Values are given by position, with no column list: order reference, the constant
            // 000, payment code, time base and amount.
            qry += " values ('" + manager.refPedido + "',000,'" + escapaTexto(CodPgto) + "',";
            qry += " '" + manager.getTimeBase() + "',";
            // InvariantCulture writes the decimal point as '.', whatever the server culture is.
            qry += " " + CurrentParcel.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " )";
            qry = manager.converteQry(qry);
            command = manager.GetCommand(qry, manager.getConnectionName(), manager.transName);
            manager.ExecuteCommand(command);

            return true;
        }

        /// <summary>
        /// Checks only that the current parcel has a CMC7 code. On failure it reports through the
        /// manager's result and message fields and returns false.
        /// </summary>
        public bool ValidTittle()
        {
            if (string.IsNullOrEmpty(CurrentParcel.CodCmc7))
            {
                manager.resultado = "ERR";
                manager.mensagemErro = "15";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps Parcels and CodPgto, so NextParcel can start over from the first installment
        /// without calling SetParcels again.
        /// </summary>
        public void CleanPayments()
        {
            CurrentParcel = null;
            ParcTot = 0;
            ParcCount = 0;
        }

        /// <summary>
        /// Sets the state as if all but the last installment had been issued.
        /// </summary>
        public void ReOpenPayment()
        {
            // Se for estorno, deixar listar as parcelas na tela, porem nao deve listar todas,
            // pois sera necessario pegar a ultima que estorno, pois o cliente ira alterar essa parcela que resta,
            // nao sendo necessario todas.
            ParcCount = Parcels - 1;

            if(CurrentParcel == null)
                CurrentParcel = new Parcel();

            CurrentParcel.ParcelNum = Fatores.formataNumeros(Parcels, 2);
            CurrentParcel.Period = Fatores.mySafeInt32(manager.pOrderPeriod);
            CurrentParcel.Date = Fatores.mySafeConvDataSql(manager.pSugestDelivery);
            // The current parcel's old Value is added into ParcTot before being replaced, so the
            // order of these two lines matters. For example, with an order of 100, ParcTot 0 and
            // an existing value of 40: ParcTot becomes 40 and the new Value becomes 60, unrounded.
            ParcTot = Fatores.nRound(ParcTot + CurrentParcel.Value, Fatores.RoundStyle.Currency);
            CurrentParcel.Value = manager.pValorPedido - ParcTot;
        }

        #region Propriedades

        public int ParcCount
        {
            get { return m_ParcCount; }
            set { m_ParcCount = value; }
        }

        public double ValorMinimo
        {
            get { return m_ValorMinimo; }
            set { m_ValorMinimo = value; }
        }

        public double ValorMaximo
        {
            get { return m_ValorMaximo; }
            set { m_ValorMaximo = value; }
        }

        public double DiscountPgto
        {
            get { return m_DiscountPgto; }
            set { m_DiscountPgto = value; }
        }

        public string CodPgto
        {
            get { return m_CodPgto; }
            set { m_CodPgto = value; }
        }

        public double ParcTot
        {
            get { return m_ParcTot; }
            set { m_ParcTot = value; }
        }

        public int Parcels
        {
            get { return m_Parcels; }
            set { m_Parcels = value; }
        }

        public Parcel CurrentParcel
        {
            get { return m_CurrentParcel; }
            set { m_CurrentParcel = value; }
        }

        /// <summary>
        /// Write-only; it passes the context straight to the manager.
        /// </summary>
        public HttpContext Context
        {
            set { manager.Context = value; }
        }

        /// <summary>
        /// These type checks dereference CurrentParcel, so they throw if called before NextParcel
        /// or ReOpenPayment, or after CleanPayments.
        /// </summary>
        public bool IsTypeCheque
        {
            get { return CurrentParcel.Type == Manager.charCheque; }
        }

        public bool IsTypeCard
        {
            // A card is either of two type constants.
            get { return CurrentParcel.Type == Manager.charCard || CurrentParcel.Type == Manager.charParcCard; }
        }

        public bool IsTypeVale
        {
            get { return CurrentParcel.Type == Manager.charVale; }
        }
        #endregion
    }
}
