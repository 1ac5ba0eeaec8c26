/*
 * Checks the login cookie, the terminal configuration loaded for a user, parameter changes,
 * database update scripts and the drop-down lists against the StandIns fixture data. Several tests
 * write to that shared database and restore what later tests rely on.
 */
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;
using PelriTro.Common;
using Xunit;

namespace PelriTro.Tests
{
    /// <summary>
    /// xUnit runs classes in one collection one after another, so tests sharing the fixture's
    /// database and files never run in parallel.
    /// </summary>
    [Collection("StandIns")]
    public class ConfigTests
    {
        [Fact]
        public void TheLoginCookieCarriesTheSellerAndStore()
        {
            // The cookie is written into one page's response and then read by a page built on that
            // same context; a fresh page has no cookie and gives an empty string.
            Manager login = StandIns.Page();
            Cookie.SetCookie("ana", login.Context);
            Assert.Equal("V01", login.Context.Response.Cookies["PelriTro"]["IdVendedor"]);
            Assert.Equal("LOJA CENTRO", login.Context.Response.Cookies["PelriTro"]["Loja"]);
            Assert.Equal("ana", Cookie.GetCookie(StandIns.Page(login.Context).Context));
            Assert.Equal("", Cookie.GetCookie(StandIns.Page().Context));
        }

        [Fact]
        public void SetConfigLoadsTheUsersRowPermissionsAndParameters()
        {
            Config config = StandIns.Login("ana").Terminal;
            Assert.Equal("01", config.CodLoja);
            Assert.Equal("ANA SOUZA", config.NomeVendedor);
            Assert.Equal(5, config.DescOperacao);
            Assert.True(config.AbrePedidos);
            Assert.False(config.Desconto100);
            Assert.True(config.BloqueiaPedidoRetroativo);
            Assert.False(config.BloqueiaReabertura);
            Assert.Equal("GF01", config.Lisence);
            Assert.Equal("", config.GetSQLParam("PARAMETRO_INEXISTENTE"));
            // A Config built straight from a page without a login has not loaded a user row, so
            // CodLoja stays null.
            Assert.Null(new Config(StandIns.Page()).CodLoja);
            // A user row with only login and store yields a DescOperacao of 0 once that user logs
            // in.
            StandIns.Page().SqlExecute("INSERT INTO USUARIO (login, codigo_loja) VALUES ('rui', '02')");
            Assert.Equal(0, StandIns.Login("rui").Terminal.DescOperacao);
        }

        [Fact]
        public void ChangeParamWritesAndReloads()
        {
            Manager manager = StandIns.Login("ana");
            // While ADMPARAM has no ORDENA_BANCOS row, ChangeParam leaves the value empty; once
            // the row exists, the new value is written and read back both through the property and
            // through GetSQLParam.
            manager.Terminal.ChangeParam("ORDENA_BANCOS", "N");
            Assert.Equal("", manager.Terminal.OrdenaBancos);
            manager.SqlExecute("INSERT INTO ADMPARAM VALUES ('ORDENA_BANCOS', 'N')");
            manager.Terminal.ChangeParam("ORDENA_BANCOS", "S");
            Assert.Equal("S", manager.Terminal.OrdenaBancos);
            Assert.Equal("S", manager.Terminal.GetSQLParam("ORDENA_BANCOS"));
        }

        [Fact]
        public void ValidaParamGetTabPrecoAndConfigIsOk()
        {
            Config config = StandIns.Login("ana").Terminal;
            // ValidaParam overwrites the flag that was set by hand with the stored parameter,
            // which is false here.
            config.UtilizaMinimoParcelasCartao = true;
            config.ValidaParam();
            Assert.False(config.UtilizaMinimoParcelasCartao);
            // With the parameter row renamed away, ValidaParam sets the flag to true; the row is
            // renamed back at once so the shared data stays as other tests expect.
            StandIns.Page().SqlExecute("UPDATE ADMPARAM SET cod_param = 'SEM_MINIMO' WHERE cod_param = 'UTILIZA_MINIMO_PARCELAS_CARTAO'");
            config.ValidaParam();
            StandIns.Page().SqlExecute("UPDATE ADMPARAM SET cod_param = 'UTILIZA_MINIMO_PARCELAS_CARTAO' WHERE cod_param = 'SEM_MINIMO'");
            Assert.True(config.UtilizaMinimoParcelasCartao);
            // Store 01 maps to price table T2, while after switching to store 02 the result is 01.
            Assert.Equal("T2", config.GetTabPreco());
            config.CodLoja = "02";
            Assert.Equal("01", config.GetTabPreco());
            Assert.True(config.ConfigIsOk());
        }

        [Fact]
        public void DatabaseUpdatesRunOnceAndOpenThePreSale()
        {
            // Writes update script 1.sql into the Updates folder; the finally block deletes the
            // folder so later tests in the collection never see the script.
            string pasta = Path.Combine(StandIns.Dir, "Updates");
            Directory.CreateDirectory(pasta);
            File.WriteAllText(Path.Combine(pasta, "1.sql"), "INSERT INTO LOOKUP VALUES ('UPD', '1', 'ATUALIZADO')");
            try
            {
                Assert.True(StandIns.Login("ana").Terminal.PreVenda);
                // The LOOKUP count of 1, taken after both the login and AtualizaSQL, shows the
                // script was applied a single time, and VERSAO_SQL records version 1.
                Assert.False(new Updates().AtualizaSQL());
                Assert.Equal("1", StandIns.Page().Terminal.GetSQLParam("VERSAO_SQL"));
                Assert.Equal(1, StandIns.Page().SqlQuery("SELECT * FROM LOOKUP WHERE tabela = 'UPD'").RecCount);
                Assert.Equal(2, StandIns.Page().SqlQuery("SELECT * FROM ADMTABOP_Snipped").RecCount);
            }
            finally
            {
                Directory.Delete(pasta, true);
            }
        }

        [Fact]
        public void ListsReturnTheRowsOfTheirQueries()
        {
            DropList lista = new DropList(StandIns.Login("ana"));
            // ListManagers starts with an empty item; passing true narrows the managers to V02.
            Assert.Equal(new[] { "", "V01", "V02", "V03" }, lista.ListManagers().Select(i => i.Value));
            Assert.Equal(new[] { "", "V02" }, lista.ListManagers(true).Select(i => i.Value));
            Assert.Equal("Venda", lista.ListMotivo()[0].Text);
            Assert.Equal("52998224725", lista.ListClient()[2].Value);
            Assert.Equal(new[] { "V01" }, lista.ListSalers().Select(i => i.Value));
            Assert.Equal(new[] { "V01", "V02" }, lista.ListStoreSalers().Select(i => i.Value));
            Assert.Equal(new[] { "001", "341" }, lista.ListBanks().Select(i => i.Value));
            Assert.Equal(new[] { "001", "003" }, lista.ListPayTypes().Select(i => i.Value));
            Assert.Equal(3, lista.ListPayTypesConfig().Length);
            Assert.Equal(new[] { "CRT", "DIN" }, lista.ListPaymentsEnjoy().Select(i => i.Value));
            Assert.Equal(new[] { "MAS", "VIS" }, lista.ListAdminCards(true).Select(i => i.Value));
            Assert.Equal(new[] { "MAS" }, lista.ListAdminCardsConfig(true, true).Select(i => i.Value));
            Assert.Equal(new[] { "F", "M" }, lista.ListSex().Select(i => i.Value));
            Assert.Equal("AMAZONAS", lista.ListStates()[0].Text);
            Assert.Equal(new[] { "01" }, lista.ListStores().Select(i => i.Value));
            Assert.Equal("LOJA NORTE", lista.ListFilial()[1].Text);
            Assert.Equal("CALCA JEANS", lista.LisDescProd("CAL%")[1].Text);
            ListItem[] tipos = lista.ListTypeCustomerCode();
            Assert.Equal("R", tipos[1].Value);
            Assert.Equal("REVENDEDOR", tipos[1].Text);
        }

        [Fact]
        public void FiliaisListsTheBranches()
        {
            // ListFiliais returns untyped items, so the cast is needed; index 1 is the second
            // branch.
            Filiais.Filial norte = (Filiais.Filial)new Filiais.Filiais(StandIns.Page()).ListFiliais()[1];
            Assert.Equal("02", norte.CodFilial);
            Assert.Equal("LOJA NORTE", norte.Nome);
            Assert.Equal("AM", norte.Uf);
        }
    }
}
