/*
 * Names the available operations; members take implicit values 0 to 8 in declaration order, so
 * reordering them changes their numbers.
 */
namespace PelriTro.CRMBonus
{
    public enum Operacao {
        inicio,
        validaPin,
        reenviarPin,
        bonusDisponivel,
        campanhaDisponivel,
        pinResgate,
        finalizaCompra,
        cancelarBonus,
        vendasTotais
    }
}
