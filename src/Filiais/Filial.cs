/*
 * Holds one branch as seven plain string properties, each backed by its own field, with no checks:
 * a property returns null until it is set and keeps whatever text it is given.
 */
namespace PelriTro.Filiais
{
    /// <summary>
    /// A branch of the store, as ListFiliais reads it.
    /// </summary>
    public class Filial
    {
        /// <summary>
        /// The fields follow the order of the seven columns QueryFiliais selects, from A1_FILIAL to
        /// A1_ESTADO.
        /// </summary>
        private string m_CodFilial;
        private string m_CodCli;
        private string m_Loja;
        private string m_Nome;
        private string m_Endereco;
        private string m_Complemento;
        private string m_Uf;

        public string CodFilial
        {
            get { return m_CodFilial; }
            set { m_CodFilial = value; }
        }

        public string CodCli
        {
            get { return m_CodCli; }
            set { m_CodCli = value; }
        }

        public string Loja
        {
            get { return m_Loja; }
            set { m_Loja = value; }
        }

        public string Nome
        {
            get { return m_Nome; }
            set { m_Nome = value; }
        }

        public string Endereco
        {
            get { return m_Endereco; }
            set { m_Endereco = value; }
        }

        public string Complemento
        {
            get { return m_Complemento; }
            set { m_Complemento = value; }
        }

        public string Uf
        {
            get { return m_Uf; }
            set { m_Uf = value; }
        }
    }
}
