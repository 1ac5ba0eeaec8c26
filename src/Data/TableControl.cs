using System.Data;

namespace PelriTro.Data
{
    /// <summary>
    /// Classe responsável por obter os dados dos campos
    /// </summary>
    public class TableControl
    {
        private DataTable m_CurrentTable;


        /// <summary>
        /// With this constructor the table stays null until the DataTable property is set. Before
        /// that, RecCount and HasRows throw, while GetColumn returns an empty string.
        /// </summary>
        public TableControl() 
        {
        }

        /// <summary>
        /// Construtor para Coletar os dados de um DataTable
        /// </summary>
        /// <param name="pTable">DataTable de Origem</param>
        public TableControl(DataTable pTable)
        {
            this.m_CurrentTable = pTable;
        }

        /// <summary>
        /// Coleta o valor de um campo de uma tabela
        /// </summary>
        /// <param name="pColumn">Nome do Campo</param>
        /// <returns>Valor do campo de Origem</returns>
        public string GetColumn(string pColumn)
        {
            // Reads only the first row. A null table, no rows, an unknown column or any other
            // failure all give an empty string. A DBNull value also gives one, so callers cannot
            // tell these cases apart.
            try
            {
                return this.m_CurrentTable.Rows[0][pColumn].ToString();
            }
            catch 
            {
                return "";
            }
        }

        /// <summary>
        /// Coleta o valor de um campo de uma tabela, no registro informado
        /// </summary>
        /// <param name="pColumn">Nome do Campo</param>
        /// <returns>Valor do campo de Origem</returns>
        public string GetColumn(string pColumn ,int pIndex)
        {
            // Any index outside 0 to RecCount - 1 also gives an empty string instead of throwing.
            try
            {
                return this.m_CurrentTable.Rows[pIndex][pColumn].ToString();
            }
            catch 
            {
                return "";
            }
        }

        /// <summary>
        /// Número de registros do Datatable
        /// </summary>
        public int RecCount
        {
            get 
            {
                return this.m_CurrentTable.Rows.Count;
            }
        }

        /// <summary>
        /// True caso haja linhas no Datatable
        /// </summary>
        public bool HasRows
        {
            get
            {
                return this.m_CurrentTable.Rows.Count > 0 ? true : false;
            }
        }

        /// <summary>
        /// Datatable utilizado na classe
        /// </summary>
        public System.Data.DataTable DataTable
        {
            get
            {
                return this.m_CurrentTable;
            }
            set
            {
                this.m_CurrentTable = value;
            }
        }
    }
}
