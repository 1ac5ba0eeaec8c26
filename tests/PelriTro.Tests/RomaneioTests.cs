/*
 * Tests the manifest lifecycle against the StandIns page: opening takes the next number, items are
 * added, changed, cancelled and removed, and closing queues the manifest for transfer until its
 * status is updated. The second test checks that cancelling succeeds only while the manifest is
 * open. Tests in the shared StandIns collection are not run in parallel by xUnit.
 */
using PelriTro.Common;
using PelriTro.Produtos;
using Xunit;

namespace PelriTro.Tests
{
    [Collection("StandIns")]
    public class RomaneioTests
    {
        /// <summary>
        /// Builds a product item in colour "00" and size "U". The lookup must succeed, and the
        /// price is loaded only after colour and size are set.
        /// </summary>
        private static Item Produto(Manager manager, string codigo)
        {
            Item item = new Item(manager);
            Assert.True(item.GetProdBipado(codigo, "00", "U"));
            item.CorProduto = "00";
            item.TamProduto = "U";
            item.GetPrecoProd();
            return item;
        }

        [Fact]
        public void AManifestIsFilledClosedAndTransferred()
        {
            Manager manager = StandIns.Page();
            Romaneio romaneio = manager.Romaneio;
            string numero = romaneio.GetNextPed();
            Assert.True(romaneio.AbrirRomaneio("01", "02", "ANA SOUZA"));
            Assert.Equal(numero, romaneio.RomaneioNumber);
            Assert.Equal(1, romaneio.HasOpenPed().RecCount);

            // Inserting 1001 twice, with 2 and then 3, leaves one row whose qtde is 5.
            Assert.True(romaneio.InsertItem(Produto(manager, "1001"), 2));
            Assert.True(romaneio.InsertItem(Produto(manager, "1001"), 3));
            Assert.True(romaneio.InsertItemEntrada(Produto(manager, "1001"), 1));
            Assert.True(romaneio.InsertItem(Produto(manager, "1002"), 1));
            string itens = "SELECT * FROM ROMANEIO_ITEM WHERE romaneio_entrega_id = " + numero + " ORDER BY item";
            Assert.Equal("5", manager.SqlQuery(itens).GetColumn("qtde", 0));
            Assert.Equal("50", manager.SqlQuery(itens).GetColumn("preco", 0));
            Assert.Equal("E", manager.SqlQuery(itens).GetColumn("tipo", 1));
            // Three rows exist (1001 out, 1001 entry, 1002), so the next item number is 4.
            Assert.Equal("4", new ItemRomaneio(manager).GetNextItem());

            new ItemRomaneio(manager).UpdateItem(1, 4, 45, 1);
            Assert.Equal("4", manager.SqlQuery(itens).GetColumn("qtde", 0));
            romaneio.CancelItem("3");
            Assert.Equal("CA", manager.SqlQuery(itens).GetColumn("status", 2));
            // Both 1001 rows go, leaving only the cancelled 1002 row.
            romaneio.RemoveItem(Produto(manager, "1001"));
            Assert.Equal(1, manager.SqlQuery(itens).RecCount);

            // An open manifest is not offered for transfer; it is offered only after
            // CloseRomaneio, which also clears RomaneioNumber.
            Assert.Equal(0, romaneio.HasRomaneioToTransfer(numero).RecCount);
            Assert.True(romaneio.CloseRomaneio());
            Assert.Null(romaneio.RomaneioNumber);
            Assert.Equal(1, romaneio.HasRomaneioToTransfer(numero).RecCount);
            // The parameterless check uses the current number, so it is restored here.
            romaneio.RomaneioNumber = numero;
            Assert.Equal(1, romaneio.HasRomaneioToTransfer().RecCount);
            romaneio.UpdateStatus();
            Assert.Equal(0, romaneio.HasRomaneioToTransfer().RecCount);
            // The drop-list text ends with the destination store "02".
            Assert.Contains(new DropList(manager).ListRomaneios(), i => i.Value == numero && i.Text.EndsWith(" - 02"));

            romaneio.ExecuteTransfer("UPDATE ESTOQUE SET qtde = qtde + 0 WHERE loja = '02'");
            romaneio.ClearLog("DELETE FROM ROMANEIO_ITEM WHERE romaneio_entrega_id = " + numero);
            Assert.Equal(0, manager.SqlQuery(itens).RecCount);
        }

        [Fact]
        public void OnlyAnOpenManifestIsCancelled()
        {
            Romaneio romaneio = StandIns.Page().Romaneio;
            Assert.True(romaneio.AbrirRomaneio("01", "02", "GIL LIMA"));
            string numero = romaneio.RomaneioNumber;
            Assert.True(romaneio.CancelaRomaneio());
            Assert.Null(romaneio.RomaneioNumber);
            // A manifest that is already cancelled cannot be cancelled again by its number.
            Assert.False(romaneio.CancelaRomaneio(numero));

            Assert.True(romaneio.AbrirRomaneio("01", "02", "GIL LIMA"));
            numero = romaneio.RomaneioNumber;
            Assert.True(romaneio.CloseRomaneio());
            // A closed manifest cannot be cancelled either.
            Assert.False(romaneio.CancelaRomaneio(numero));
        }
    }
}
