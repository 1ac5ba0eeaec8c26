namespace PelriTro.Data
{
    /// <summary>
    /// Pre-sale note record: a control key, the note text typed at pre-sale, and the customer name
    /// used for lookup.
    /// </summary>
    public class Prevendas
    {
        private int _Key;
        /// <summary>
        /// Chave de controle
        /// </summary>
        public int Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        private string _Value;
        /// <summary>
        /// Observação digitada no prévendas
        /// </summary>
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        private string _Client;
        /// <summary>
        /// Nome do cliente para busca
        /// </summary>
        public string Client
        {
            get { return _Client; }
            set { _Client = value; }
        }
    }
}
