/*
 * Totals one order and works out its two discounts. SetTotPed reads the line totals of the
 * Manager's current Pedido, keyed on its store and number, and sums them into sale and exchange
 * buckets. buscaDesconto then turns the payment-form and operation percentages into amounts.
 * SetTotPed must run before the properties are read, since every field starts at zero. ValorTotLiq
 * nets the exchange value and both discounts off the sale total, and Pedido.UpdateTotOrder uses
 * these values to write the order totals back.
 */
using PelriTro.Data;
using PelriTro.Produtos;
using System.Web;
using System.Runtime.CompilerServices;
using System;
using System.Collections;
using System.Data;

namespace PelriTro.Common
{
    public class TotPed
    {
        /// <summary>
        /// Replaced with a fresh Manager by the Context setter.
        /// </summary>
        Manager manager;
        private double m_QtdeTotal;
        private double m_ValorTotal;
        private double m_QtdeTroca;
        private double m_ValorTroca;
        private double m_PercForma;
        private double m_ValorDescForma;
        private double m_ValorDescOper;
        private double m_PercOper;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TotPed(Manager pManager)
        {
            manager = pManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void buscaDesconto()
        {
            m_PercForma = manager.Payment.DiscountPgto;
            m_PercOper = manager.Terminal.DescOperacao;
            // Both discounts are taken from the gross sale total, before exchanges are subtracted,
            // and rounded to cents. For example, ValorTotal 200 with PercForma 5 and PercOper 10
            // gives 10 and 20.
            m_ValorDescForma = Math.Round(m_ValorTotal * m_PercForma / 100, 2);
            m_ValorDescOper = Math.Round(m_ValorTotal * m_PercOper / 100, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTotPed()
        {
            SetTotPed(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Exchanges (natureza 2) are totalled apart. With beldavo the operation discount applies
        /// to the value left after the payment-form discount.
        /// </summary>
        public void SetTotPed(bool beldavo)
        {
            // The sums are reset first so that calling SetTotPed again does not add the same rows
            // twice. The discount fields are not reset here, but buscaDesconto overwrites them.
            m_QtdeTotal = m_ValorTotal = m_QtdeTroca = m_ValorTroca = 0;
            DataTable dt = manager.GetDataTable(ManagerSql.GetTotaisPedido, new ArrayList { manager.Pedido.CodFilial, manager.Pedido.PedNumber });
            foreach (DataRow dr in dt.Rows)
            {
                // Natureza is compared as text. Any other value, an empty one included, counts as
                // a sale.
                if (dr["K7_NATUREZA"].ToString() == "2")
                {
                    m_QtdeTroca += Fatores.StrToDouble(dr["QTDE"]);
                    m_ValorTroca += Fatores.StrToDouble(dr["VALOR"]);
                }
                else
                {
                    m_QtdeTotal += Fatores.StrToDouble(dr["QTDE"]);
                    m_ValorTotal += Fatores.StrToDouble(dr["VALOR"]);
                }
            }
            buscaDesconto();
            if (beldavo)
                m_ValorDescOper = Math.Round((m_ValorTotal - m_ValorDescForma) * m_PercOper / 100, 2);
        }

        public double QtdeTotal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_QtdeTotal; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_QtdeTotal = value; }
        }

        public double ValorTotal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_ValorTotal; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_ValorTotal = value; }
        }

        public double PercForma
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_PercForma; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_PercForma = value; }
        }

        public double ValorDescForma
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_ValorDescForma; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_ValorDescForma = value; }
        }

        public double PercOper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_PercOper; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_PercOper = value; }
        }

        public double ValorDescOper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_ValorDescOper; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_ValorDescOper = value; }
        }

        public double QtdeTroca
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_QtdeTroca; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_QtdeTroca = value; }
        }

        public double ValorTroca
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_ValorTroca; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_ValorTroca = value; }
        }

        public double ValorTotLiq
        {
            // Computed on each read and not rounded; with no exchange and the example above it is
            // 200 - 0 - 10 - 20 = 170.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_ValorTotal - m_ValorTroca - m_ValorDescForma - m_ValorDescOper; }
        }

        public HttpContext Context
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { manager = new Manager(value); }
        }
    }
}
