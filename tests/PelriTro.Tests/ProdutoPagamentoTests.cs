/*
 * Covers product lookup and pricing through Item, and payments through Payment, Parcel and Caixa.
 * Products are found by barcode, code, colour and size; inactive or unknown ones are refused, and
 * prices and costs come from the price tables. On the payment side, an order is split into
 * instalments by payment condition, cheque titles are validated, and the cash register is opened,
 * closed and reopened. Payments build on an open order: its total sets the parcel values, and each
 * inserted parcel is added to the register's totals. Rows inserted here stay in the database
 * shared by the collection.
 */
using System;
using System.Globalization;
using System.Threading;
using PelriTro.Common;
using PelriTro.Pedidos;
using PelriTro.Pgtos;
using PelriTro.Produtos;
using Xunit;

namespace PelriTro.Tests
{
    [Collection("StandIns")]
    public class ProdutoPagamentoTests
    {
        [Fact]
        public void ProductsAreFoundByBarcodeCodeColourAndSize()
        {
            Item item = new Item(StandIns.Page());
            item.Barra = "7890000000017";
            // The parameterless lookup uses the barcode already set on Barra; the other forms take
            // product code, colour and size, and an unknown colour or barcode fails.
            Assert.True(item.GetProdBipado());
            Assert.Equal("1001", item.Produto);
            Assert.True(item.GetProdBipado("1002", "00"));
            Assert.True(item.GetProdBipado("1002", "00", "U"));
            Assert.False(item.GetProdBipado("1002", "99", "U"));
            Assert.False(item.GetProdBipado("0000000000000"));
            // The Sydarix lookup accepts this shorter barcode; the gift card code is found with
            // either flag, while the shorter GIFT10 is not found.
            item.Barra = "789000000002";
            Assert.True(item.GetProdBipadoSydarix());
            Assert.Equal("1002", item.Produto);
            Assert.True(item.GetProdBipadoSydarix("GIFT100", true));
            Assert.Equal("1004", item.Produto);
            Assert.True(item.GetProdBipadoSydarix("GIFT100", false));
            Assert.Equal("1004", item.Produto);
            Assert.False(item.GetProdBipadoSydarix("GIFT10", true));
            Assert.True(item.GetProdBipadoSydarix("1001", "00"));
            Assert.True(item.GetProdBipadoSydarix("1001", "00", "U"));
            // GetProdByItem and GetProd also set the product; GetProd takes a FROM and WHERE
            // fragment whose alias p is used in the condition.
            Assert.True(item.GetProdByItem(77));
            Assert.Equal("1002", item.Produto);
            Assert.True(item.GetProd("p504_produtoMedida as p where p.p504_descricao = 'CALCA JEANS'"));
        }

        [Fact]
        public void AnInactiveOrUnknownProductIsRefused()
        {
            Manager manager = StandIns.Page();
            Item item = new Item(manager);
            // An inactive product's barcode fails and sets Inativo, which ClearItem resets.
            Assert.False(item.GetProdBipado("7890000000031"));
            Assert.True(item.Inativo);
            item.ClearItem();
            Assert.False(item.Inativo);
            // ValidProduto reports through the manager: a known code leaves resultado empty, an
            // unknown one sets resultado to ERR and mensagemErro to 10.
            Assert.True(item.ValidProduto("1001"));
            Assert.Equal("", manager.resultado);
            Assert.False(item.ValidProduto("9999"));
            Assert.Equal("ERR", manager.resultado);
            Assert.Equal("10", manager.mensagemErro);
        }

        [Fact]
        public void PricesAndCostsComeFromThePriceTables()
        {
            Item item = new Item(StandIns.Page());
            Assert.True(item.GetProdBipado("7890000000024"));
            item.CorProduto = "00";
            item.TamProduto = "U";
            item.GetPrecoProd();
            Assert.Equal(120, item.PrecoProduto);
            // A named table replaces the default price (120 becomes 110), and a table with no
            // price for the product leaves the last price, 110, in place.
            item.GetPrecoProd("T2");
            Assert.Equal(110, item.PrecoProduto);
            item.GetCustoProd();
            Assert.Equal(60, item.CustoProduto);
            item.GetPrecoProd("ZZ");
            Assert.Equal(110, item.PrecoProduto);
        }

        [Fact]
        public void ColourPricedProductsTakeThePriceOfTheirColour()
        {
            Manager manager = StandIns.Page();
            // Adds a colour-priced product with prices in tables 01 and CU and a colour row, then
            // sets valPerCurrency to 20; these rows remain for the rest of the run.
            manager.SqlExecute("INSERT INTO p504_produtoMedida VALUES ('1006', '7890000000062', '20', 'U', 'G1006', 'CAMISA COR', 0)");
            manager.SqlExecute("INSERT INTO p503_grupoTabPreco VALUES ('G1006', 1)");
            manager.SqlExecute("INSERT INTO p502_tabelapreco VALUES ('01', 'G1006', '20', 90), ('CU', 'G1006', '20', 40)");
            manager.SqlExecute("INSERT INTO p500_placaCor VALUES ('20', 120)");
            manager.valPerCurrency = 20;
            Item item = new Item(manager);
            item.Produto = "1006";
            item.CorProduto = "20";
            item.TamProduto = "U";
            item.VariaCor = true;
            // With VariaCor the price is 150 for both the default table and table 01; with
            // VariaCustoCor the cost is 120, and no error is reported.
            item.GetPrecoProd();
            Assert.Equal(150, item.PrecoProduto);
            item.GetPrecoProd("01");
            Assert.Equal(150, item.PrecoProduto);
            item.VariaCor = false;
            item.VariaCustoCor = true;
            item.GetCustoProd();
            Assert.Equal(120, item.CustoProduto);
            Assert.Equal("", manager.resultado);
        }

        [Fact]
        public void InstalmentsFollowThePaymentCondition()
        {
            Manager manager = StandIns.Login("ana");
            // Two units of the first product make an order of 100, and the instalment values below
            // are computed from that total.
            Assert.True(manager.Pedido.OpenOrder("P1"));
            Assert.True(manager.Pedido.InsertItem(PedidoTests.Produto(manager, "7890000000017", "2"), false));
            manager.Pedido.UpdateTotOrder();
            Payment pagamento = manager.Payment;
            // Condition 003 gives three parcels with bounds of 50 and 5000, and 001 gives a
            // discount of 5. Condition 28 gives one parcel with no discount, and an unknown
            // condition gives no parcels.
            pagamento.SetParcels("003");
            Assert.Equal(3, pagamento.Parcels);
            Assert.Equal(50, pagamento.ValorMinimo);
            Assert.Equal(5000, pagamento.ValorMaximo);
            pagamento.SetParcels("001");
            Assert.Equal(5, pagamento.DiscountPgto);
            pagamento.SetParcels("28");
            Assert.Equal(1, pagamento.Parcels);
            Assert.Equal(0, pagamento.DiscountPgto);
            pagamento.SetParcels("999");
            Assert.Equal(0, pagamento.Parcels);

            pagamento.SetParcels("001");
            // One parcel on condition 001 is 100 less 5%, which gives 95, numbered 01 and dated
            // today.
            Assert.True(pagamento.NextParcel());
            Assert.Equal("01", pagamento.CurrentParcel.ParcelNum);
            Assert.Equal(95, pagamento.CurrentParcel.Value);
            Assert.Equal(DateTime.Today, pagamento.CurrentParcel.Date.Date);
            // Inserting a parcel outside a transaction throws; inside the "PAGAMENTO" transaction
            // it succeeds, and the 95 lands in the register's cash total, not the card total.
            Assert.Throws<Exception>(() => pagamento.InsertParcela());
            manager.Connection.BeginTransaction("PAGAMENTO");
            Assert.True(pagamento.InsertParcela());
            manager.Connection.CommitTransaction();
            Assert.Equal(95, manager.Caixa.TotDinheiro);
            Assert.Equal(0, manager.Caixa.TotCartCredPOS);

            // ReOpenPayment empties the parcel count and leaves a current parcel of −95, which
            // reverses the inserted amount; CleanPayments then drops the current parcel.
            pagamento.ReOpenPayment();
            Assert.Equal(0, pagamento.ParcCount);
            Assert.Equal(-95, pagamento.CurrentParcel.Value);
            pagamento.CleanPayments();
            Assert.Null(pagamento.CurrentParcel);

            pagamento.SetParcels("003");
            // The three card parcels are inserted under pt-BR culture, where the decimal separator
            // is a comma; the finally block commits the transaction and restores the culture even
            // if an assertion fails.
            CultureInfo cultura = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            manager.Connection.BeginTransaction("PAGAMENTO");
            try
            {
                foreach (string parcela in new[] { "01", "02", "03" })
                {
                    Assert.True(pagamento.NextParcel());
                    Assert.Equal(parcela, pagamento.CurrentParcel.ParcelNum);
                    Assert.True(pagamento.InsertParcela());
                }
            }
            finally
            {
                manager.Connection.CommitTransaction();
                Thread.CurrentThread.CurrentCulture = cultura;
            }
            // Splitting 95 in three leaves 31.66 for the last parcel, so the first two carry 63.34
            // between them, and the card total still comes to 95 to two places.
            Assert.Equal(31.66, pagamento.CurrentParcel.Value);
            Assert.Equal(95, manager.Caixa.TotCartCredPOS, 2);
            Assert.True(manager.Pedido.CancelOrder());
        }

        [Fact]
        public void ParcelTypesAndTheChequeTitle()
        {
            Manager manager = StandIns.Page();
            Payment pagamento = new Payment(manager);
            // An empty or null CMC7 fails validation with message 15, and a well-formed code
            // passes; the Type character decides IsTypeCheque, IsTypeCard and IsTypeVale.
            pagamento.CurrentParcel = new Parcel { Type = Manager.charCheque, CodCmc7 = "" };
            Assert.True(pagamento.IsTypeCheque);
            Assert.False(pagamento.IsTypeCard);
            Assert.False(pagamento.ValidTittle());
            Assert.Equal("15", manager.mensagemErro);
            pagamento.CurrentParcel.CodCmc7 = null;
            Assert.False(pagamento.ValidTittle());
            pagamento.CurrentParcel.CodCmc7 = "<00100019<0180000065>100000000072:";
            Assert.True(pagamento.ValidTittle());
            pagamento.CurrentParcel.Type = Manager.charParcCard;
            Assert.True(pagamento.IsTypeCard);
            pagamento.CurrentParcel.Type = Manager.charVale;
            Assert.True(pagamento.IsTypeVale);
        }

        [Fact]
        public void TheCashRegisterOpensClosesAndReopens()
        {
            Manager manager = StandIns.Page();
            // Inserts an open register row 50 with an old date, on the branch and terminal that
            // match the configured workstation, so ReOpenCaixa has one to find.
            manager.SqlExecute("INSERT INTO CAIXA (CXID, CXFILIAL, CXPDV, CXDATA, CXHORA, CXVALINI, CXVALDIN, IDLOTE, CXOPER) VALUES (50, '01', '0001', '20200102', '08:00:00', 20, 20, 3, 'ana')");
            Caixa caixa = manager.Caixa;
            Assert.False(caixa.CaixaIsOpen);
            Assert.True(caixa.ReOpenCaixa());
            Assert.Equal("50", caixa.CaixaID);
            Assert.True(caixa.CaixaIsOpen);
            Assert.True(caixa.CaixaOldDate);

            // Opening with 100 closes register 50, setting its close date and leaving its cash at
            // 20. It then opens register 51, one above, and records the 100 as a DIN item.
            Assert.True(caixa.OpenCaixa(100));
            Assert.Equal("51", caixa.CaixaID);
            Assert.False(caixa.CaixaOldDate);
            Assert.Equal("20", manager.SqlQueryUniq("SELECT CXVALDIN FROM CAIXA WHERE CXID = 50"));
            Assert.NotEqual("", manager.SqlQueryUniq("SELECT CXDATAFECH FROM CAIXA WHERE CXID = 50"));
            Assert.Equal("100", manager.SqlQueryUniq("SELECT CXIVALOR FROM CAIXAITENS WHERE CXID = 51 AND CXITIPO = 'DIN'"));

            // Closing writes the cash total of 100 onto the register. Once cleared, no open
            // register remains to reopen, and opening without a user is refused.
            Assert.True(caixa.CloseCaixa());
            Assert.Equal("100", manager.SqlQueryUniq("SELECT CXVALDIN FROM CAIXA WHERE CXID = 51"));
            caixa.ClearCaixa();
            Assert.False(caixa.CaixaIsOpen);
            Assert.False(caixa.ReOpenCaixa());
            caixa.CaixaUser = "";
            Assert.False(caixa.OpenCaixa(10));
        }
    }
}
