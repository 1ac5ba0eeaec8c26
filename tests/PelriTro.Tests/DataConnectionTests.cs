/*
 * Exercises DataConnection against the stub server. It covers opening and closing, a failed open,
 * row counts, whole, paged and named queries, single values, stored procedures, transactions, and
 * values passed as command parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using PelriTro.Common;
using PelriTro.Data;
using Xunit;

namespace PelriTro.Tests
{
    [Collection("StandIns")]
    public class DataConnectionTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets the DataConnection of
        /// a fresh page.
        /// </summary>
        private readonly DataConnection db = StandIns.Page().DataConnection;

        [Fact]
        public void OpenRunsTheSessionCommandsAndCloses()
        {
            Assert.True(db.IsValid());
            Assert.Equal(ConnectionState.Open, db.Connection.State);
            Assert.True(db.Close());
            Assert.Equal(ConnectionState.Closed, db.Connection.State);
        }

        [Fact]
        public void OpenWhereNothingListensAnswersFalseAndWritesTheError()
        {
            StringWriter page = new StringWriter();
            // HttpContext.Current is set to a response over a StringWriter, so whatever the failed
            // open writes to the page can be read from page.
            HttpContext.Current = new HttpContext(new HttpRequest("a.aspx", "http://localhost/a.aspx", ""), new HttpResponse(page));
            // Servidor.xml is moved aside for the test and moved back in finally, so later tests
            // find it in place.
            File.Move(Path.Combine(StandIns.Dir, "Servidor.xml"), Path.Combine(StandIns.Dir, "Servidor.bak"));
            try
            {
                // Port 1 on loopback has nothing listening, so Open must fail and answer false
                // instead of throwing.
                db.DataSource = "127.0.0.1,1";
                Assert.False(db.Open());
                HttpContext.Current.Response.Flush();
                Assert.NotEqual("", page.ToString());
            }
            finally
            {
                File.Move(Path.Combine(StandIns.Dir, "Servidor.bak"), Path.Combine(StandIns.Dir, "Servidor.xml"));
            }
        }

        [Fact]
        public void SqlExecuteCountsRowsAndThrowsOnFailure()
        {
            // The self-assignment changes no data but still counts the two matched sellers of
            // store 01; a missing table surfaces as SqlException.
            Assert.Equal(2, db.SqlExecute("UPDATE VENDEDOR SET atende_cliente = atende_cliente WHERE codigo_loja = '01'"));
            Assert.Throws<SqlException>(() => db.SqlExecute("UPDATE TABELA_QUE_NAO_EXISTE SET x = 1"));
        }

        [Fact]
        public void SqlQueryReadsTablesWholePagedAndNamed()
        {
            Assert.Equal(3, db.SqlQuery("SELECT codigo FROM VENDEDOR").Rows.Count);
            // With 1 and 1, the page holds only the second row in code order, V02, and the table
            // takes the given name.
            DataTable page = db.SqlQuery("SELECT codigo FROM VENDEDOR ORDER BY codigo", 1, 1, "Vendedores");
            Assert.Equal("V02", page.Rows[0][0]);
            Assert.Equal(1, page.Rows.Count);
            Assert.Equal("Vendedores", db.SqlQuery("SELECT codigo FROM VENDEDOR", "Vendedores").TableName);
            using (var reader = db.SqlQueryReader("SELECT qtde FROM ESTOQUE WHERE produto = '1001'"))
            {
                Assert.True(reader.Read());
                Assert.Equal(10.0, (double)reader["qtde"]);
            }
        }

        [Fact]
        public void SqlQueryUniqGivesTheFirstValueOrEmpty()
        {
            Assert.Equal("ANA SOUZA", db.SqlQueryUniq("SELECT nome FROM VENDEDOR ORDER BY codigo"));
            Assert.Equal("", db.SqlQueryUniq("SELECT nome FROM VENDEDOR WHERE codigo = 'X'"));
        }

        [Fact]
        public void SqlProcedureQueryRunsTheProcedureWithItsParameters()
        {
            db.SqlExecute("INSERT INTO SK7 (K7_FILIAL, K7_NUM, K7_ITEM, K7_STATUS) VALUES ('09', 'P1', '0001', 'LI')");
            // The procedure changes item 0001 of order P1 from LI to CA and reports one row; the
            // same call against table SZA finds no item and reports 0.
            Assert.Equal(1, db.SqlProcedureQuery("SP_PedidosItensExclusao", "@CODFILIAL=09|@TABELA=SK7|@NROPEDIDO=P1|@ITEM=1"));
            Assert.Equal("CA", db.SqlQueryUniq("SELECT K7_STATUS FROM SK7 WHERE K7_NUM = 'P1'"));
            Assert.Equal(0, db.SqlProcedureQuery("SP_PedidosItensExclusao", "@CODFILIAL=09|@TABELA=SZA|@NROPEDIDO=P1|@ITEM=1"));
        }

        [Fact]
        public void ARolledBackInsertIsGoneAndACommittedOneStays()
        {
            db.BeginTransaction("t1");
            db.SqlExecute("INSERT INTO LOOKUP VALUES ('TESTE', 'R', 'DESFEITO')");
            db.RollBackTransaction();
            db.BeginTransaction("t2");
            db.SqlExecute("INSERT INTO LOOKUP VALUES ('TESTE', 'C', 'GRAVADO')");
            db.CommitTransaction();
            Assert.Equal("C", db.SqlQueryUniq("SELECT codigo FROM LOOKUP WHERE tabela = 'TESTE'"));
            Assert.Equal(1, db.SqlQuery("SELECT codigo FROM LOOKUP WHERE tabela = 'TESTE'").Rows.Count);
            db.BeginTransaction("t3");
            // Closing the connection under an open transaction makes CommitTransaction throw an
            // InvalidOperationException or a subclass of it.
            db.Connection.Close();
            Assert.ThrowsAny<InvalidOperationException>(() => db.CommitTransaction());
        }

        [Fact]
        public void BuilderValuesReachTheNextCommandAsParameters()
        {
            Manager manager = StandIns.Page();
            // Values after the SQL are bound as @p0, @p1 and so on, so the apostrophe in D'AVILA
            // needs no quoting.
            manager.Connection.SqlExecute(manager.Connection.Command("INSERT INTO LOOKUP VALUES ('PARAM', @p0, @p1)", "Q", "D'AVILA"));
            Assert.Equal("D'AVILA", manager.Connection.SqlQueryUniq(manager.Connection.Command("SELECT descricao FROM LOOKUP WHERE codigo = @p0", "Q")));
            // The insert built by QueryInsertCaixaItens also carries its values as parameters, so
            // the apostrophe reaches CXIOPER intact.
            manager.Connection.SqlExecute(manager.CommandsWrite.QueryInsertCaixaItens(1, "999", "P1", "20261214", "10:00:00", "D'AVILA", "DIN", 5, 5));
            Assert.Equal("D'AVILA", manager.Connection.SqlQueryUniq("SELECT CXIOPER FROM CAIXAITENS WHERE CXID = 999"));
        }
    }
}
