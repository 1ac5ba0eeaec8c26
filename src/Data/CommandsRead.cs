/*
 * Builds SQL text for reading order lines, order approval flags, cash registers and branches. Each
 * method that takes values passes its text and values to DataConnection.Command, which queues one
 * parameter per @pN placeholder and returns the text unchanged. QueryCaixaLastOpen,
 * QueryLastIDCaixa and QueryFiliais return bare text and queue nothing. Values queue on the shared
 * connection, so each built query has to run before the next one is built.
 */
namespace PelriTro.Data
{
    /// <summary>
    /// Builds the read commands of orders, the cash register and branches. Each returns the SQL
    /// and leaves its values on the DataConnection for the command that runs it.
    /// </summary>
    public class CommandsRead
    {
        private DataConnection m_Connection;

        public CommandsRead(DataConnection pConnection)
        {
            m_Connection = pConnection;
        }

        public string QueryConsultaSitAprovacaoPedido(string pTipo, string pCampo, string pPais, string pPedNumber, string pCodFilial)
        {
            // Values bind by position, not by argument order: TABKEY1 gets pPais, TABKEY2 gets
            // pCodFilial and TABKEY3 gets pPedNumber. pCampo becomes the selected column list
            // itself.
            return m_Connection.Command("SELECT " + pCampo + " FROM TABGERAL WHERE TABCODIGO = @p0 AND TABKEY1 = @p1 AND TABKEY2 = @p2 AND TABKEY3 = @p3",
                pTipo, pPais, pCodFilial, pPedNumber);
        }

        public string QueryConsultaItemPromocao(string pCodFilial, string pType, string pPedNumber, string pProduto, string pPreco, int pQtdeMinima, string pBrinde)
        {
            // @p0 appears twice and @p6 is the highest placeholder, so Command queues seven
            // values. @p6 is pType, which is matched against the order's ZB1_PED, and cancelled
            // ('CA') lines are skipped.
            return m_Connection.Command("SELECT K7_ITEM, K7_ITENSPROMO FROM SK7 WHERE K7_FILIAL = @p0 AND K7_NUM = @p1 AND K7_PRODUTO = @p2" +
                " AND K7_PRCVEN = @p3 AND K7_QUANT > @p4 AND K7_BRINDE = @p5 AND K7_STATUS <> 'CA'" +
                " AND K7_NUM IN (SELECT ZB1_NUM FROM ZB1 WHERE ZB1_FILIAL = @p0 AND ZB1_PED = @p6)",
                pCodFilial, pPedNumber, pProduto, pPreco, pQtdeMinima, pBrinde, pType);
        }

        public string QueryRecuperaMaxItemPedido(string pCodFilial, string pPedNumber)
        {
            // The CAST makes item "10" rank above "9". Because of the GROUP BY, an order with no
            // lines yields no row at all rather than a NULL, and cancelled lines still count.
            return m_Connection.Command("SELECT MAX(CAST(K7_ITEM AS INT)) AS K7_ITEM FROM SK7 WHERE K7_FILIAL = @p0 AND K7_NUM = @p1 GROUP BY K7_NUM",
                pCodFilial, pPedNumber);
        }

        public string QueryRecuperaMaxItemItenacc(string pCodFilial, string pPedNumber)
        {
            return m_Connection.Command("SELECT MAX(CAST(ZA_ITEM AS INT)) AS ZA_ITEM FROM SZA WHERE ZA_FILIAL = @p0 AND ZA_NUM = @p1 GROUP BY ZA_NUM",
                pCodFilial, pPedNumber);
        }

        public string QueryCaixaLastOpen()
        {
            // Queues nothing: the quoted '@FILIAL' and '@PDV' are string literals in this text,
            // not bound parameters. Registers with no closing date come back lowest CXID first.
            return "SELECT CXID, CXVALINI, CXDATA, CXHORA, IDLOTE, CXOPER FROM CAIXA" +
                " WHERE CXFILIAL = '@FILIAL' AND CXPDV = '@PDV' AND CXDATAFECH IS NULL ORDER BY CXID";
        }

        public string QueryCaixaCheckClose(string pCaixaID)
        {
            return m_Connection.Command("SELECT CXVALDIN FROM CAIXA WHERE CXID = @p0", pCaixaID);
        }

        public string QueryLastIDCaixa()
        {
            return "SELECT MAX(CXID) FROM CAIXA";
        }

        public string QueryLastItemIDCaixa(string pWorkStationID, string pCaixaID)
        {
            return m_Connection.Command("SELECT MAX(CXIITEM) FROM CAIXAITENS WHERE CXIWORKSTATION = @p0 AND CXID = @p1",
                pWorkStationID, pCaixaID);
        }

        public string QueryGetTotCaixaPedido(string pCodFilial, string pPedNumber, string pTipo)
        {
            // COALESCE turns an order with no payments of type pTipo into 0 instead of NULL.
            return m_Connection.Command("SELECT COALESCE(SUM(P610_VALOR), 0) AS TOTVAL FROM P610_PRTOPEDVENDA" +
                " JOIN p060_condpagto ON P060_COND_PAGAMENTO = P610_COND_PAGAMENTO JOIN ZB1 ON ZB1_NUM = P610_PEDIDO" +
                " WHERE ZB1_FILIAL = @p0 AND P610_PEDIDO = @p1 AND p060_tipo = @p2",
                pCodFilial, pPedNumber, pTipo);
        }

        public string QueryGetPedidoDescricaoBaseZB1(string pPedNumber)
        {
            // Filters on the order number alone, so the same number in several branches returns
            // several rows.
            return m_Connection.Command("SELECT * FROM ZB1 WHERE ZB1_NUM = @p0", pPedNumber);
        }

        public string QueryFiliais()
        {
            return "SELECT A1_FILIAL, A1_COD, A1_LOJA, A1_NOME, A1_ENDERECO, A1_COMPEND, A1_ESTADO FROM FILIAIS ORDER BY A1_FILIAL";
        }
    }
}
