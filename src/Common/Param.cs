namespace PelriTro.Common
{
    /// <summary>
    /// A store parameter (ADMPARAM).
    /// </summary>
    public class Param
    {
        public string CodParam { get; set; }
        public string ValParam { get; set; }
    }

    /// <summary>
    /// A customer type as a list item.
    /// </summary>
    public class TypeCustomerModel
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// How Manager.ExecuteReader maps a row onto an object: List by the columns' names, GetItem the
    /// first two columns onto Value and Text.
    /// </summary>
    public enum DalMapping
    {
        List,
        GetItem
    }

    /// <summary>
    /// Reasons given for an order.
    /// </summary>
    public enum PedidoMotivo
    {
        Venda = 1,
        Troca = 2,
        Devolucao = 3,
        Cancelamento = 4
    }
}
