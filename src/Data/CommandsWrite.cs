/*
 * Builds SQL text that changes order lines in SK7 and that opens, closes and fills cash registers
 * in CAIXA and CAIXAITENS. Like the read builders, each method queues its values on the shared
 * DataConnection through Command and returns the text for the caller to run.
 */
using System;

namespace PelriTro.Data
{
    /// <summary>
    /// Builds the write commands of order items and the cash register. Each returns the SQL and
    /// leaves its values on the DataConnection for the command that runs it.
    /// </summary>
    public class CommandsWrite
    {
        private DataConnection m_Connection;

        public CommandsWrite(DataConnection pConnection)
        {
            m_Connection = pConnection;
        }

        public string QueryCancelItem(string pCodFilial, string pPedNumber, int pItem)
        {
            // Marks the line 'CA' instead of deleting it, so the reads that filter on K7_STATUS <>
            // 'CA' leave it out.
            return m_Connection.Command("UPDATE SK7 SET K7_STATUS = 'CA' WHERE K7_FILIAL = @p0 AND K7_NUM = @p1 AND CAST(K7_ITEM AS INT) = @p2",
                pCodFilial, pPedNumber, pItem);
        }

        public string QueryRemoveItem(string pCodFilial, string pPedNumber, string pSeqItem)
        {
            // Unlike QueryCancelItem, this deletes the row. pSeqItem is cast in SQL, so "007"
            // matches item 7, and text that is not a number fails there.
            return m_Connection.Command("DELETE FROM SK7 WHERE K7_FILIAL = @p0 AND K7_NUM = @p1 AND CAST(K7_ITEM AS INT) = CAST(@p2 AS INT)",
                pCodFilial, pPedNumber, pSeqItem);
        }

        public string QueryUpdateItem(string pCodFilial, string pPedNumber, int pItem, double pQtde, double pPrice, double pDiscount)
        {
            // Multiplication binds first, so the discount comes off the whole line once. Quantity
            // 2 at 10 with K7_DESCPRO 0 gives 2*10*1 - 5 = 15; with K7_DESCPRO 0.9 it gives 13.
            return m_Connection.Command("UPDATE SK7 SET K7_QUANT = @p3, K7_PRCVEN = @p4, K7_VALOR = @p3 * @p4 * CASE WHEN K7_DESCPRO > 0 THEN K7_DESCPRO ELSE 1 END - @p5" +
                " WHERE K7_FILIAL = @p0 AND K7_NUM = @p1 AND CAST(K7_ITEM AS INT) = @p2",
                pCodFilial, pPedNumber, pItem, pQtde, pPrice, pDiscount);
        }

        public string QueryInsertCaixa(string pCaixaID, double pInitialValue, double pValorDinheiro, int pIdLote, string pUser, string pWorkStationID)
        {
            // CXFILIAL is the first two characters of the workstation ID and CXPDV is the four
            // characters after the third. The ID therefore needs at least seven characters, or
            // Substring throws. CXDATAFECH is left out of the insert, which is the column
            // QueryCaixaLastOpen tests for NULL.
            return m_Connection.Command("INSERT INTO CAIXA (CXID, CXFILIAL, CXPDV, CXDATA, CXHORA, CXVALINI, CXVALDIN, IDLOTE, CXOPER, CXWORKSTATION)" +
                " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                pCaixaID, pWorkStationID.Substring(0, 2), pWorkStationID.Substring(3, 4), DateTime.Now.ToString("yyyyMMdd"),
                DateTime.Now.ToString("HH:mm:ss"), pInitialValue, pValorDinheiro, pIdLote, pUser, pWorkStationID);
        }

        public string QueryUpdateCaixa(string pCaixaID, double pFinalValue, string pDateClose, double pTotCredPOS, double pTotCredManual, double pTotDeb)
        {
            // @p0 is the register ID even though it comes last in the text. A non-null pDateClose
            // takes the register out of QueryCaixaLastOpen.
            return m_Connection.Command("UPDATE CAIXA SET CXVALDIN = @p1, CXDATAFECH = @p2, CXCREDPOS = @p3, CXCREDMAN = @p4, CXDEB = @p5 WHERE CXID = @p0",
                pCaixaID, pFinalValue, pDateClose, pTotCredPOS, pTotCredManual, pTotDeb);
        }

        public string QueryInsertCaixaItens(int pItem, string pCaixaID, string pDoc, string pDate, string pHour, string pUser, string pType, double pGetValue, double pTotValue)
        {
            // The tenth value comes from the connection's WorkStationID, the same column
            // QueryLastItemIDCaixa filters on to find the last item number.
            return m_Connection.Command("INSERT INTO CAIXAITENS (CXIITEM, CXID, CXIDOC, CXIDATA, CXIHORA, CXIOPER, CXITIPO, CXIVALOR, CXITOTAL, CXIWORKSTATION)" +
                " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                pItem, pCaixaID, pDoc, pDate, pHour, pUser, pType, pGetValue, pTotValue, m_Connection.WorkStationID);
        }
    }
}
