/*
 * Checks the Manager hub built by StandIns.Page. The tests confirm that it holds the current HTTP
 * context and hands out the same instance of each part on repeated reads. They also cover running
 * SQL against the seeded database, looking up clients and users, validating check digits and
 * manager passwords, and redirecting through the response. The seeded database is shared with the
 * other classes of the collection, so writes here leave rows as they found them.
 */
using System.Web;
using PelriTro.Common;
using Xunit;

namespace PelriTro.Tests
{
    [Collection("StandIns")]
    public class ManagerTests
    {
        [Fact]
        public void TheHubKeepsTheContextAndCreatesEachPartOnce()
        {
            Manager manager = StandIns.Page();
            Assert.Same(HttpContext.Current, manager.Context);
            // Connection and DataConnection are the same object, and each part property returns
            // the same instance on a second read, so state set through one reference is seen
            // through the other.
            Assert.Same(manager.Connection, manager.DataConnection);
            Assert.Contains("127.0.0.1", manager.ConnectionString);
            Assert.Same(manager.Pedido, manager.Pedido);
            Assert.Same(manager.Terminal, manager.Terminal);
            Assert.Same(manager.Caixa, manager.Caixa);
            Assert.Same(manager.Payment, manager.Payment);
            Assert.Same(manager.Romaneio, manager.Romaneio);
            Assert.Same(manager.GoFlash, manager.GoFlash);
            // The manager's Session is the current context's session, so a value written through
            // one is read through the other.
            manager.Session["x"] = "1";
            Assert.Equal("1", HttpContext.Current.Session["x"]);
        }

        [Fact]
        public void UserPermissionsComeFromTheDatabase()
        {
            Manager manager = StandIns.Login("ana");
            // The seeded user's permission set includes FVNDCAIX and excludes FVNDDESC.
            Assert.True(manager.User.Permissions.Check("FVNDCAIX"));
            Assert.False(manager.User.Permissions.Check("FVNDDESC"));
        }

        [Fact]
        public void SqlHelpersQueryPageAndExecute()
        {
            Manager manager = StandIns.Page();
            // The seeded VENDEDOR table has three rows; the query paged with 2 and 5 is checked
            // only on the nome of its current row.
            Assert.Equal(3, manager.SqlQuery("SELECT * FROM VENDEDOR").RecCount);
            Assert.Equal("RUI NETO", manager.SqlQuery("SELECT nome FROM VENDEDOR ORDER BY codigo", 2, 5).GetColumn("nome"));
            Assert.Equal("LOJA NORTE", manager.SqlQueryUniq("SELECT nome FROM LOJA WHERE codigo_loja = '02'"));
            // Setting nome to itself still counts as one affected row, because SQL Server reports
            // the rows the update matched.
            Assert.Equal(1, manager.SqlExecute("UPDATE LOJA SET nome = nome WHERE codigo_loja = '02'"));
        }

        [Fact]
        public void FindClientSetsTheClientAndClearClientDropsIt()
        {
            Manager manager = StandIns.Page();
            // FindClient returns how many rows match the condition and loads the match into
            // Cliente; this client's two second-discount fields sum to 3.
            Assert.Equal(1, manager.FindClient("A1_CGC = '52998224725'"));
            Assert.Equal("MARIA DIAS", manager.Cliente.GetColumn("A1_NOME"));
            Assert.Equal(3, manager.Cliente.Desc2Cli1 + manager.Cliente.Desc2Cli2);
            manager.ClearClient();
            // After ClearClient, reading a column yields an empty string instead of throwing; a
            // search with no match returns 0 and leaves Cliente without rows.
            Assert.Equal("", manager.Cliente.GetColumn("A1_NOME"));
            Assert.Equal(0, manager.FindClient("A1_CGC = '00000000000'"));
            Assert.False(manager.Cliente.HasRows);
        }

        [Fact]
        public void FindConsumerFindsTheStoresDefaultClient()
        {
            Manager manager = StandIns.Page();
            Assert.True(manager.FindConsumer());
            Assert.Equal("CONSUMIDOR", manager.Cliente.GetColumn("A1_NOME"));
        }

        [Fact]
        public void ClearAllStartsTheHubAfresh()
        {
            Manager manager = StandIns.Page();
            Pedido pedido = manager.Pedido;
            manager.FindConsumer();
            manager.resultado = "ERR";
            // ClearAll replaces the order with a new instance, drops the client and resets
            // resultado to an empty string.
            manager.ClearAll();
            Assert.NotSame(pedido, manager.Pedido);
            Assert.Equal("", manager.Cliente.GetColumn("A1_NOME"));
            Assert.Equal("", manager.resultado);
        }

        [Fact]
        public void RedirectGoesThroughTheResponse()
        {
            Manager manager = StandIns.Page();
            manager.Redirect("/Pedidos", "Pedido.aspx", false);
            Assert.Equal("/Pedidos/Pedido.aspx", manager.Context.Response.RedirectLocation);
            // A trailing slash on the folder is not doubled, and the query string is appended
            // after "?".
            manager.Redirect("/Pedidos/", "Pedido.aspx", "num=12", false);
            Assert.Equal("/Pedidos/Pedido.aspx?num=12", manager.Context.Response.RedirectLocation);
        }

        /// <summary>
        /// Under the usual mod-11 rule, the first CPF row gets its first check digit from weights
        /// 10 down to 2 over 529982247: the sum is 295, 295 mod 11 = 9, and 11 − 9 = 2. The second
        /// digit uses weights 11 down to 2 over ten digits: 347 mod 11 = 6, giving 5. CNPJ weights
        /// cycle from 2 to 9, hence limit 9: 102 mod 11 = 3 gives 8, then 120 mod 11 = 10 gives 1.
        /// </summary>
        [Theory]
        [InlineData("52998224725", 2, 12, true)]
        [InlineData("52998224724", 2, 12, false)]
        [InlineData("11222333000181", 2, 9, true)]
        [InlineData("11222333000180", 2, 9, false)]
        public void CheckDigitsByModulo11(string numero, int digitos, int limite, bool valido)
        {
            Assert.Equal(valido, StandIns.Page().ValidaDigitoVerificador(numero, digitos, limite));
        }

        [Fact]
        public void ValidaGerenteAcceptsOnlyAManagersPasswordForItsStore()
        {
            Manager manager = StandIns.Page();
            // True only for a manager's correct password at a store that manager belongs to; a
            // wrong password, another store, or a user who is not a manager all fail.
            Assert.True(manager.ValidaGerente("gil", "01", "g123"));
            Assert.False(manager.ValidaGerente("gil", "01", "errada"));
            Assert.False(manager.ValidaGerente("gil", "02", "g123"));
            Assert.False(manager.ValidaGerente("ana", "01", "x1"));
        }

        [Fact]
        public void CreateConfigBuildsTheTerminalFromTheLogin()
        {
            Manager manager = StandIns.Login("gil");
            Config antes = manager.Terminal;
            // CreateConfig builds a new Config instance rather than changing the old one, and
            // takes the seller code from the logged-in user.
            manager.CreateConfig();
            Assert.NotSame(antes, manager.Terminal);
            Assert.Equal("V02", manager.Terminal.CodVendedor);
        }

        [Fact]
        public void TheLicenceServerRefusesTheStore()
        {
            Manager manager = StandIns.Page();
            // The license service refuses both a known and an unknown store, and after the refusal
            // the LICENCA parameter is still empty.
            Assert.Null(manager.AutomaticUpdateLicense("01"));
            Assert.Null(manager.AutomaticUpdateLicense("99"));
            Assert.Equal("", manager.Terminal.GetSQLParam("LICENCA"));
        }
    }
}
