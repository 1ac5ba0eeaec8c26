/*
 * Gives ItemPed its fixed codes and two checks on an order line, and declares small helper types
 * used with orders. VerifyMarginItem turns a line's margin into PadraoItemLiberado or
 * PadraoItemPendente. VerifyValuePriceItem compares the discounted line total with the table price
 * times quantity.
 */
using System.Web;
using PelriTro.Common;
using PelriTro.Produtos;

namespace PelriTro.Pedidos
{
    public partial class ItemPed
    {
        #region "Constants"

        public const string PadraoDelimitadorParamDesconto = "_";
        public const string PadraoSessaoAction = "Action";
        public const string PadraoRegiaoCliente = "ZFM";
        public const int PadraoCaminhoPadrao = 1;
        public const int PadraoCaminhoPromocao = 2;
        public const string PadraoParamProdutoSemCusto = "1";
        public const string PadraoParamProdutoComCusto = "2";
        public const string PadraoParamProdutoSemPreco = "1";
        public const string PadraoItemPendente = "PE";
        public const string PadraoItemLiberado = "LI";
        public const string PadraoMargemCliente = "1";
        public const string PadraoTipoSitAprovaPedidoCodigo = "SITAPROV";
        public const string PadraoParamItemNegativo = "N";
        public const string PadraoComandoItemExclusao = "SP_PedidosItensExclusao";
        public const string PadraoTabelaPedido = "SK7";
        public const string PadraoNumeroPedido = "NumeroPedido";

        #endregion

        #region "Margin and price checks"

        /// <summary>
        /// Released when the item's margin reaches the store's minimum margin (MARGEM_MINIMA).
        /// </summary>
        public string VerifyMarginItem(Item pItem)
        {
            double margemMinima = Fatores.StrToDouble(this.manager.Terminal.GetSQLParam("MARGEM_MINIMA"));
            // double.Parse throws when MargemRealItem is null or not a number. A margin equal to
            // the minimum is released: 10 against 10 gives LI, while 9.9 gives PE.
            return double.Parse(pItem.MargemRealItem) >= margemMinima ? PadraoItemLiberado : PadraoItemPendente;
        }

        /// <summary>
        /// True when the line, after the client's discounts, is sold below the table price less the
        /// item's promotion.
        /// </summary>
        public bool VerifyValuePriceItem(double pTotParcial, double pDescFat, double pDescZFRC, Item pItem)
        {
            // Both discounts are percentages, added together before they are applied: a total of
            // 100 with 10 and 5 gives 85.
            double valorLiquido = pTotParcial * (1 - (pDescFat + pDescZFRC) / 100);
            // DescPrecoItem acts as a multiplier, with 0 meaning none, as K7_DESCPRO does in
            // QueryUpdateItem. With a table price of 50, quantity 2 and a factor of 1, the floor
            // is 100, so 85 returns true.
            double fatorPromocao = pItem.DescPrecoItem == 0 ? 1 : pItem.DescPrecoItem;
            return valorLiquido < double.Parse(pItem.PrecoTabelItem) * double.Parse(pItem.QuantityItem) * fatorPromocao;
        }

        #endregion
    }

    public static class PadraoValoresPedidos
    {
        public const int PADRAO_VALOR_NULO_ZERO = 0;
        public const int PADRAO_VALOR_NULO_UM = 1;
        public const string PADRAO_VALOR_DESC_PROM = "100";
    }

    public enum PadraoTiposOperacaoPedido
    {
        PEDIDO_DE_VENDA_OUTROS = 51,
        PEDIDO_DE_VENDA_PRODUTOS_DE_ALUGUEL_PATRIMONIO = 59
    }

    public enum StatusCondicoesItem
    {
        STATUS_CONDICAO_INVALIDA,
        STATUS_CONDICAO_NAO_CUMPRIDA,
        STATUS_CONDICAO_CUMPRIDA
    }

    public static class FieldVenderCli
    {
        public static string HTMLDecode(string pValor)
        {
            // Decodes HTML entities; for example, "&amp;" becomes "&".
            return HttpUtility.HtmlDecode(pValor);
        }
    }
}
