using System;
using System.Collections;
using System.Data;
using PelriTro.Common;
using PelriTro.Data;
using PelriTro.Produtos;

namespace PelriTro.Promotions
{
    /// <summary>
    /// Applies to an order item the promotion of its product at a branch (PROMOCAO), valid today.
    /// </summary>
    public class ItemPromotion
    {
        private Manager manager;
        private DataTable m_Promocao;
        private PromotionItemResume m_PromotionItemResume;

        public ItemPromotion(Manager pManager)
        {
            manager = pManager;
        }

        public void SetPromotion(Item item)
        {
            BuscaPromocao(item, item.FilialItem);
        }

        /// <summary>
        /// Recalculates with the discount shown on the screen (descItem): it is kept when the
        /// branch's promotion allows it, else limited to the promotion, and set on the item.
        /// </summary>
        public void SetPromotion(Item item, string param, ref string descItem, string filial)
        {
            BuscaPromocao(item, filial);
            m_PromotionItemResume.Parametro = param;
            double fator = m_PromotionItemResume.GetTotalDiscReal();
            if (fator != 0 && Fatores.StrToDouble(descItem) > fator)
                fator = Fatores.StrToDouble(descItem);
            descItem = fator.ToString();
            item.DescPromoItem = descItem;
        }

        private void BuscaPromocao(Item item, string filial)
        {
            m_Promocao = manager.GetDataTable(ManagerSql.GetPromocao, new ArrayList { item.Produto, filial, DateTime.Today });
            m_PromotionItemResume = new PromotionItemResume(item.Produto, filial,
                m_Promocao.Rows.Count > 0 ? m_Promocao.Rows[0]["codigo"].ToString() : "",
                m_Promocao.Rows.Count > 0 ? Fatores.StrToDouble(m_Promocao.Rows[0]["percentual"]) : 0);
        }

        public PromotionItemResume PromotionItemResume
        {
            get { return m_PromotionItemResume; }
        }

        public void Close()
        {
            if (m_Promocao != null)
                m_Promocao.Dispose();
            m_Promocao = null;
        }
    }

    public class PromotionItemResume
    {
        private string m_Produto;
        private string m_Filial;
        private string m_Promocao;
        private double m_Percentual;

        public PromotionItemResume(string pProduto, string pFilial, string pPromocao, double pPercentual)
        {
            m_Produto = pProduto;
            m_Filial = pFilial;
            m_Promocao = pPromocao;
            m_Percentual = pPercentual;
        }

        public string Parametro { get; set; }

        /// <summary>
        /// The share of the price left after the promotion (0.9 for 10% off); 0 when no promotion
        /// applies.
        /// </summary>
        public double GetTotalDiscReal()
        {
            return m_Promocao == "" ? 0 : Math.Round(1 - m_Percentual / 100, 4);
        }

        public override string ToString()
        {
            if (m_Promocao == "")
                return "\r\n Sem promoção para o produto " + m_Produto + " na filial " + m_Filial + "\r\n";
            return "\r\n Promoção " + m_Promocao + " produto " + m_Produto + " filial " + m_Filial + ": " +
                m_Percentual + "% (fator " + GetTotalDiscReal() + ") " + Parametro + "\r\n";
        }
    }
}
