/*
 * Drives the order lifecycle through Pedido, LastOrder, ItemPed and TotPed. This covers opening an
 * order, adding, changing and cancelling items, totals, closing, recovery on a later page through
 * cookies, reopening, cancelling a closed sale and turning an order into a pre-sale. Store
 * parameters in ADMPARAM switch retroactive dates, stock blocking and reopening; the tests flip
 * them through Param and set them back, because the database is shared across the collection. Most
 * tests end by cancelling their order so that no open order leaks into the next one.
 */
using System;
using System.IO;
using PelriTro.Common;
using PelriTro.Data;
using PelriTro.Pedidos;
using PelriTro.Produtos;
using Xunit;

namespace PelriTro.Tests
{
    [Collection("StandIns")]
    public class PedidoTests
    {
        /// <summary>
        /// Looks up the product by barcode with colour "00" and size "U" and loads its table price,
        /// then sets PrecoItem to "0" and the quantity; callers that need a typed price set
        /// PrecoItem after this call.
        /// </summary>
        public static Item Produto(Manager manager, string barra, string qtde)
        {
            Item item = new Item(manager);
            Assert.True(item.GetProdBipado(barra));
            item.CorProduto = "00";
            item.TamProduto = "U";
            item.GetPrecoProd();
            item.PrecoItem = "0";
            item.QuantityItem = qtde;
            return item;
        }

        private static void Param(Manager manager, string param, string valor)
        {
            // The SQL is built by concatenation, so values must contain no quotes; each test that
            // changes a parameter sets it back to "S" before it ends.
            manager.SqlExecute("UPDATE ADMPARAM SET val_param = '" + valor + "' WHERE cod_param = '" + param + "'");
        }

        [Fact]
        public void AnOrderIsFilledTotalledClosedAndRecovered()
        {
            Manager manager = StandIns.Login("ana");
            Pedido pedido = manager.Pedido;
            Assert.True(pedido.OpenOrder("B1"));
            string numero = pedido.PedNumber;
            // PedPositiveNumber is the order number negated: a PedNumber of "00000123" must come
            // with "-123", since negating it must equal the number without its leading zeros.
            Assert.Equal(numero.TrimStart('0'), (-int.Parse(pedido.PedPositiveNumber)).ToString());
            Assert.True(pedido.InsertItem(Produto(manager, "7890000000017", "2"), false));
            Assert.True(pedido.InsertItem(Produto(manager, "7890000000024", "1"), false));
            TableControl itens = pedido.GetItens();
            // Two units of the first product are stored as 100 and the second product as 108, both
            // lines with status LI; the first line's margin is 60.
            Assert.Equal("100", itens.GetColumn("K7_VALOR", 0));
            Assert.Equal("108", itens.GetColumn("K7_VALOR", 1));
            Assert.Equal("LI", itens.GetColumn("K7_STATUS", 1));
            Assert.Equal("60", itens.GetColumn("K7_MARGEM", 0));

            // The arguments are item number, quantity, price and discount, so the first line
            // becomes three units at 50.
            pedido.UpdateItem("1", 3, 50, 0);
            pedido.UpdateItem("2", 2, 120, 10);
            Assert.Equal("206", pedido.GetItens().GetColumn("K7_VALOR", 1));
            pedido.CancelItem("2");
            Assert.Equal(1, pedido.GetPedQtty());
            Assert.Equal("0003", new ItemPed(manager).GetNextItem());
            TotPed tot = new TotPed(manager);
            // Three units at 50 give 150, and with the 7.5 discount stored at close (5%) the net
            // total is 142.5.
            tot.SetTotPed();
            Assert.Equal(3, tot.QtdeTotal);
            Assert.Equal(142.5, tot.ValorTotLiq);

            // A new page built from this manager's cookies finds the open order with its number,
            // client code and operation.
            LastOrder aberto = new LastOrder(StandIns.Page(manager.Context));
            Assert.True(aberto.HasOpenPed());
            Assert.Equal(numero, aberto.PedNumber);
            Assert.Equal("00000101", aberto.PedCodCli);
            Assert.Equal("V_51", aberto.Operation);

            // Stock is read before closing so the test can check that closing takes the three
            // units off.
            int estoque = pedido.QtdeEstoqueLoja("01", "1001", "00", "U");
            Assert.True(pedido.CloseOrder());
            Assert.False(pedido.OpenedPed);
            Assert.False(new LastOrder(StandIns.Page(manager.Context)).HasOpenPed());
            Manager outra = StandIns.Page();
            // A cookie naming an order that does not exist does not count as an open order.
            outra.Cookie.SetValue(ItemPed.PadraoNumeroPedido, "99999999");
            Assert.False(new LastOrder(outra).HasOpenPed());
            TableControl fechado = manager.SqlQuery("SELECT * FROM ZB1 WHERE ZB1_NUM = '" + numero + "'");
            Assert.Equal("F", fechado.GetColumn("ZB1_STATUS"));
            Assert.Equal("150", fechado.GetColumn("ZB1_VALOR"));
            Assert.Equal("7.5", fechado.GetColumn("ZB1_DESCONTO"));
            Assert.Equal(estoque - 3, pedido.QtdeEstoqueLoja("01", "1001", "00", "U"));
            Assert.Equal(DateTime.Today, pedido.RetornaDataPedido(numero).Date);
        }

        [Fact]
        public void TheSameProductAtTheSamePriceIsNotInsertedTwice()
        {
            Manager manager = StandIns.Login("ana");
            // The third InsertItem argument is true only for the second product; the later insert
            // of the first product at the same price is refused, and OrdemItens stays at "1".
            Assert.True(manager.Pedido.OpenOrder2("B2", true));
            Assert.True(manager.Pedido.InsertItem(Produto(manager, "7890000000017", "1"), false));
            Assert.True(manager.Pedido.InsertItem(Produto(manager, "7890000000024", "1"), false, true));
            Assert.False(manager.Pedido.InsertItem(Produto(manager, "7890000000017", "1"), false));
            Assert.Equal("1", manager.Pedido.OrdemItens);
            // The gift card goes in with the second argument true; the three lines' K7_NATUREZA
            // values concatenate to "132", and the gift card becomes item 3.
            Assert.True(manager.Pedido.InsertItem(Produto(manager, "GIFT100", "1"), true));
            TableControl itens = manager.Pedido.GetItens();
            Assert.Equal("132", itens.GetColumn("K7_NATUREZA", 0) + itens.GetColumn("K7_NATUREZA", 1) + itens.GetColumn("K7_NATUREZA", 2));
            Assert.Equal("3", itens.GetColumn("K7_ITEM", 2));
            Item primeiro = Produto(manager, "7890000000017", "1");
            primeiro.ItemItem = "1";
            manager.Pedido.RemoveItem(primeiro);
            manager.Pedido.CancelItemBeldavo("2");
            Assert.Equal(1, manager.Pedido.GetPedQtty());
            Assert.True(manager.Pedido.CancelOrder());
        }

        [Fact]
        public void ALaterPageSellsOnTheOpenOrder()
        {
            Manager primeira = StandIns.Login("ana");
            Assert.True(primeira.Pedido.OpenOrder(""));
            Assert.True(primeira.Pedido.InsertItem(Produto(primeira, "7890000000017", "1"), false));

            // The second page shares only cookies with the first, not the session, so LastOrder
            // must find the order through them before ReOpenOrder loads it into the second page's
            // Pedido.
            Manager segunda = StandIns.Page(primeira.Context);
            LastOrder aberto = new LastOrder(segunda);
            Assert.True(aberto.HasOpenPed());
            segunda.ReOpenOrder(aberto, false);
            Assert.True(segunda.Pedido.InsertItem(Produto(segunda, "7890000000024", "1"), false));
            TableControl itens = segunda.Pedido.GetItens();
            // The new line continues the numbering at 2, after the first page's line.
            Assert.Equal("2", itens.GetColumn("K7_ITEM", 1));
            Assert.Equal("LI", itens.GetColumn("K7_STATUS", 1));
            segunda.Pedido.UpdateTotOrder();
            // UpdateTotOrder writes the order total: 50 for the first product plus 108 for the
            // second gives 158.
            Assert.Equal("158", segunda.SqlQueryUniq("SELECT ZB1_VALOR FROM ZB1 WHERE ZB1_NUM = '" + aberto.PedNumber + "'"));
            Assert.True(segunda.Pedido.CancelOrder());
        }

        [Fact]
        public void TheScreensPromotionAndAManagersApprovalReachTheItem()
        {
            Manager manager = StandIns.Login("ana");
            Assert.True(manager.Pedido.OpenOrder("B8"));
            // The session action "I" is set before the insert, as the screen sets it for an
            // insert.
            manager.Session[ItemPed.PadraoSessaoAction] = "I";
            Item item = Produto(manager, "7890000000024", "1");
            item.DescPromoItem = "0.95";
            item.ItemAproveitado = item.Produto;
            item.ParamCalcAproveitado = "X_Y_M1|0|1|0|0";
            // The log is deleted first so that the text read back holds only the lines this insert
            // wrote.
            File.Delete(Path.Combine(StandIns.Dir, "PelriTro.log"));
            Assert.True(manager.Pedido.InsertItem(item, false));
            string log = File.ReadAllText(Path.Combine(StandIns.Dir, "PelriTro.log"));
            // The promotion values must appear in the log joined by underscores after a closing
            // parenthesis, and never with a doubled underscore before the XY prefix.
            Assert.Contains(") XY_M1_120_1_", log);
            Assert.DoesNotContain("__XY", log);

            // A price typed below the table leaves its line with status PE, while the same product
            // at an even lower price, inserted through InsertItemGerenteValidado, is stored as LI.
            Item abaixo = Produto(manager, "7890000000017", "1");
            abaixo.PrecoItem = "40";
            Assert.True(manager.Pedido.InsertItem(abaixo, false));
            Item aprovado = Produto(manager, "7890000000017", "1");
            aprovado.PrecoItem = "30";
            Assert.True(manager.Pedido.InsertItemGerenteValidado(aprovado, true, false));
            TableControl itens = manager.Pedido.GetItens();
            Assert.Equal("PE", itens.GetColumn("K7_STATUS", 1));
            Assert.Equal("LI", itens.GetColumn("K7_STATUS", 2));
            Assert.True(manager.Pedido.CancelOrder());
        }

        [Fact]
        public void ARetroactiveDateIsBlockedOnlyWhenTheStoreSaysSo()
        {
            Manager manager = StandIns.Login("ana");
            // With BLOQUEIA_PEDIDO_RETROATIVO at its seeded "S", opening with yesterday's date is
            // refused; with "N" the order opens, and the parameter is put back before the date is
            // checked.
            Assert.False(manager.Pedido.OpenOrder("B3", DateTime.Today.AddDays(-1)));
            Assert.True(manager.Pedido.ValidaData(2));
            Param(manager, "BLOQUEIA_PEDIDO_RETROATIVO", "N");
            Assert.True(manager.Pedido.OpenOrder("B3", DateTime.Today.AddDays(-1)));
            Param(manager, "BLOQUEIA_PEDIDO_RETROATIVO", "S");
            Assert.Equal(DateTime.Today.AddDays(-1), manager.Pedido.RetornaDataPedido().Date);
            Assert.True(manager.Pedido.CancelOrder());
        }

        [Fact]
        public void StockShortRefusesTheItemAndTheClose()
        {
            Manager manager = StandIns.Login("ana");
            Assert.True(manager.Pedido.OpenOrder("B4"));
            // Four units exceed the store's stock and the insert fails with message 11, while
            // InsertItemVila accepts three.
            Assert.False(manager.Pedido.InsertItem(Produto(manager, "7890000000024", "4"), false));
            Assert.Equal("11", manager.mensagemErro);
            Assert.True(manager.Pedido.InsertItemVila(Produto(manager, "7890000000024", "3"), false));

            // A second session of the same user opens its own order, and one more unit is refused
            // while the first order holds three, until BLOQUEIA_ESTOQUE is "N". Once the parameter
            // is back at "S", closing is refused.
            Manager outra = StandIns.Login("ana");
            Assert.True(outra.Pedido.OpenOrder("B5"));
            Assert.False(outra.Pedido.InsertItem(Produto(outra, "7890000000024", "1"), false));
            Param(outra, "BLOQUEIA_ESTOQUE", "N");
            Assert.True(outra.Pedido.InsertItem(Produto(outra, "7890000000024", "1"), false));
            Param(outra, "BLOQUEIA_ESTOQUE", "S");
            Assert.False(outra.Pedido.CloseOrder());
            Assert.True(outra.Pedido.CancelOrder());
            // Both orders are cancelled so that neither stays open for later tests.
            Assert.True(manager.Pedido.CancelOrder());
        }

        [Fact]
        public void ReopeningFollowsBloqueiaReabertura()
        {
            Manager manager = StandIns.Login("ana");
            Assert.True(manager.Pedido.OpenOrder("B6"));
            Assert.True(manager.Pedido.InsertItem(Produto(manager, "7890000000017", "1"), false));
            string numero = manager.Pedido.PedNumber;
            LastOrder ultimo = new LastOrder(manager);
            // RecoverPed loads the order by number into ultimo, which ReOpenOrder uses after the
            // order is closed.
            Assert.True(ultimo.RecoverPed(numero));
            Assert.True(manager.Pedido.CloseOrder());

            Param(manager, "BLOQUEIA_REABERTURA", "S");
            // With BLOQUEIA_REABERTURA at "S", reopening a closed order leaves no order open; with
            // "N" the order reopens under the same number with OrdemItens "1", and its status
            // returns to A.
            manager.ReOpenOrder(ultimo, false);
            Assert.False(manager.Pedido.OpenedPed);
            Param(manager, "BLOQUEIA_REABERTURA", "N");
            manager.ReOpenOrder(ultimo, false);
            Assert.Equal(numero, manager.Pedido.PedNumber);
            Assert.Equal("1", manager.Pedido.OrdemItens);
            Assert.Equal("A", manager.SqlQueryUniq("SELECT ZB1_STATUS FROM ZB1 WHERE ZB1_NUM = '" + numero + "'"));
            Assert.True(manager.Pedido.CancelOrder());
        }

        [Fact]
        public void ACancelledSaleGivesItsStockBack()
        {
            Manager manager = StandIns.Login("ana");
            Assert.True(manager.Pedido.OpenOrder("B7"));
            Assert.True(manager.Pedido.InsertItem(Produto(manager, "7890000000017", "1"), false));
            string numero = manager.Pedido.PedNumber;
            // Stock is read while the order is still open and must match the level after the
            // cancellation: closing takes the unit off and cancelling gives it back.
            int estoque = manager.Pedido.QtdeEstoqueLoja("01", "1001", "00", "U");
            Assert.True(manager.Pedido.CloseOrder());
            Assert.True(manager.Pedido.CancelOrder(numero, "gil"));
            // A sale already cancelled can't be cancelled again.
            Assert.False(manager.Pedido.CancelOrder(numero, "gil"));
            Assert.Equal(estoque, manager.Pedido.QtdeEstoqueLoja("01", "1001", "00", "U"));
        }

        [Fact]
        public void AnOrderBecomesAPreSale()
        {
            Manager manager = StandIns.Login("ana");
            manager.Pedido.IdSaler = "V02";
            Assert.True(manager.Pedido.OpenOrderSaler());
            Assert.True(manager.Pedido.InsertItem(Produto(manager, "7890000000017", "1"), false));
            string numero = manager.Pedido.PedNumber;
            // The next pre-sale number is read before converting, and the conversion must return
            // that same number.
            string seguinte = manager.Pedido.GetNextSequencialPreVenda();
            Assert.Equal(seguinte, manager.Pedido.TransformaPedidoEmPreVenda2());
            Assert.False(manager.Pedido.OpenedPed);
            // The order takes status P, ZB1_VENDA holds the name of seller V02 and the order is no
            // longer open; the listing from yesterday must hold exactly one pre-sale for that
            // seller.
            Assert.Equal("P", manager.SqlQueryUniq("SELECT ZB1_STATUS FROM ZB1 WHERE ZB1_NUM = '" + numero + "'"));
            Assert.Equal("GIL LIMA", manager.SqlQueryUniq("SELECT ZB1_VENDA FROM ZB1 WHERE ZB1_NUM = '" + numero + "'"));
            Assert.Equal(1, new DropList(manager).ListPreVendasVendedor("V02", DateTime.Today.AddDays(-1), null).Rows.Count);
        }
    }
}
