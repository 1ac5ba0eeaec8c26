/*
 * Holds an item's order-line state, mostly as strings, next to the product members of Item that
 * some properties here convert to or from text (PrecoProduto, CustoProduto, DescPrecoItem).
 * ItemPed reads these values in its checks. UpdateAction turns them into the name=value text that
 * DataConnection.SqlProcedureQuery splits into NVarChar parameters. Several properties only alias
 * others, so setting PrecoItem also changes ValorRealItem.
 */
using System.Collections.Generic;

namespace PelriTro.Produtos
{
    /// <summary>
    /// The order-line members of an item: what ItemPed fills and sends to SP_PedidosItens.
    /// </summary>
    public partial class Item
    {
        private string m_FilialItem, m_PedidoItem, m_ItemItem, m_ClienteItem, m_PrecoItem;
        /// <summary>
        /// The aproveitado fields start as "0", "0" and empty, and quantity below starts as "1";
        /// the remaining strings start as null.
        /// </summary>
        private string m_PrecoAproveitado = "0";
        private string m_ItemAproveitado = "0";
        private string m_ParamCalcAproveitado = "";
        private string m_StatusItem, m_DateItem, m_HourItem, m_QuantityItem = "1";
        private string m_MargemRealItem, m_TotalItem, m_Naturezaf, m_ProdServ, m_ValorSST, m_ItensPromoItem, m_Servico;
        private double m_DescZFRCProd, m_ValorItemPropostaItem;
        private bool m_Brindes, m_Troca, m_ReadOnlyItem;

        /// <summary>
        /// The item rendered for SP_PedidosItens as @name=value pairs separated by '|'.
        /// </summary>
        public string UpdateAction()
        {
            // Each value is concatenated as text, so a null property yields "@K7_COR=", which
            // SqlProcedureQuery binds as empty text rather than DBNull, and a '|' inside a value
            // would split it into extra pieces. Brindes writes P or N, the K7_BRINDE values
            // QueryConsultaItemPromocao can match on.
            List<string> args = new List<string>
            {
                "@K7_FILIAL=" + FilialItem, "@K7_NUM=" + PedidoItem, "@K7_ITEM=" + ItemItem,
                "@K7_PRODUTO=" + Produto, "@K7_COR=" + CorProduto, "@K7_TAM=" + TamProduto,
                "@K7_QUANT=" + QuantityItem, "@K7_PRCVEN=" + PrecoItem, "@K7_PRCTAB=" + PrecoTabelItem,
                "@K7_VALOR=" + TotalItem, "@K7_DESCPRO=" + DescPromoItem, "@K7_CUSTO=" + CustomItem,
                "@K7_MARGEM=" + MargemRealItem, "@K7_STATUS=" + StatusItem, "@K7_DATA=" + DateItem,
                "@K7_HORA=" + HourItem, "@K7_NATUREZA=" + Naturezaf, "@K7_SERVICO=" + ProdServ,
                "@K7_VALSST=" + ValorSST, "@K7_CLIENTE=" + ClienteItem, "@K7_BRINDE=" + (Brindes ? "P" : "N"),
                "@K7_BROWSE=" + (ReadOnlyItem ? "##BROWSE-UPDATE##" : "S")
            };
            return string.Join("|", args);
        }

        #region Propriedades do item do pedido

        public string FilialItem { get { return m_FilialItem; } set { m_FilialItem = value; } }
        public string PedidoItem { get { return m_PedidoItem; } set { m_PedidoItem = value; } }
        public string ItemItem { get { return m_ItemItem; } set { m_ItemItem = value; } }
        public string ClienteItem { get { return m_ClienteItem; } set { m_ClienteItem = value; } }
        public string PrecoItem { get { return m_PrecoItem; } set { m_PrecoItem = value; } }
        /// <summary>
        /// Read-only: the table price always comes from the product's PrecoProduto.
        /// </summary>
        public string PrecoTabelItem { get { return PrecoProduto.ToString(); } }
        public string PrecoAproveitado { get { return m_PrecoAproveitado; } set { m_PrecoAproveitado = value; } }
        /// <summary>
        /// Text view of DescPrecoItem. The setter parses with double.Parse, so text that is not a
        /// number throws.
        /// </summary>
        public string DescPromoItem { get { return DescPrecoItem.ToString(); } set { DescPrecoItem = double.Parse(value); } }
        public string ProdutoItem { get { return Produto; } }
        public string ItemAproveitado { get { return m_ItemAproveitado; } set { m_ItemAproveitado = value; } }
        public string ParamCalcAproveitado { get { return m_ParamCalcAproveitado; } set { m_ParamCalcAproveitado = value; } }
        /// <summary>
        /// ValorRealItem is PrecoItem and FilialPedItem is FilialItem; they are aliases, not
        /// separate values.
        /// </summary>
        public string ValorRealItem { get { return PrecoItem; } }
        public string FilialPedItem { get { return FilialItem; } }
        public string StatusItem { get { return m_StatusItem; } set { m_StatusItem = value; } }
        public string DateItem { get { return m_DateItem; } set { m_DateItem = value; } }
        public string HourItem { get { return m_HourItem; } set { m_HourItem = value; } }
        public double DescZFRCProd { get { return m_DescZFRCProd; } set { m_DescZFRCProd = value; } }
        /// <summary>
        /// Stored as a string, so VerifyValuePriceItem parses it with double.Parse.
        /// </summary>
        public string QuantityItem { get { return m_QuantityItem; } set { m_QuantityItem = value; } }
        /// <summary>
        /// Text view of CustoProduto, parsed the same way as DescPromoItem.
        /// </summary>
        public string CustomItem { get { return CustoProduto.ToString(); } set { CustoProduto = double.Parse(value); } }
        public string MargemRealItem { get { return m_MargemRealItem; } set { m_MargemRealItem = value; } }
        public string TotalItem { get { return m_TotalItem; } set { m_TotalItem = value; } }
        public double ValorItemPropostaItem { get { return m_ValorItemPropostaItem; } set { m_ValorItemPropostaItem = value; } }
        public bool Brindes { get { return m_Brindes; } set { m_Brindes = value; } }
        public bool Troca { get { return m_Troca; } set { m_Troca = value; } }
        public string Naturezaf { get { return m_Naturezaf; } set { m_Naturezaf = value; } }
        public string Servico { get { return m_Servico; } set { m_Servico = value; } }
        public string ProdServ { get { return m_ProdServ; } set { m_ProdServ = value; } }
        public string ValorSST { get { return m_ValorSST; } set { m_ValorSST = value; } }
        public bool ReadOnlyItem { get { return m_ReadOnlyItem; } set { m_ReadOnlyItem = value; } }
        public string ItensPromoItem { get { return m_ItensPromoItem; } set { m_ItensPromoItem = value; } }

        #endregion
    }
}
