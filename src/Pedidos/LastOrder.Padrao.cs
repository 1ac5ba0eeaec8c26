/*
 * Gives LastOrder a private alias of ItemPed.PadraoNumeroPedido, so both classes use the same
 * "NumeroPedido" text.
 */
namespace PelriTro.Pedidos
{
    public partial class LastOrder
    {
        private const string PadraoNumeroPedido = ItemPed.PadraoNumeroPedido;
    }
}
