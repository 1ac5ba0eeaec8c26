using System.Data;
using PelriTro.Data;

namespace PelriTro.Common
{
    /// <summary>
    /// The price table of each store (LOJA.tab_preco), for stores that price by branch.
    /// </summary>
    public class TabelaPreco
    {
        private DataTable m_Tabelas;

        public TabelaPreco(Manager manager)
        {
            m_Tabelas = manager.GetDataTable(ManagerSql.GetTabelasPreco);
        }

        public int IndexTabPreco(string codLoja)
        {
            for (int i = 0; i < m_Tabelas.Rows.Count; i++)
                if (m_Tabelas.Rows[i]["codigo_loja"].ToString() == codLoja)
                    return i;
            return -1;
        }

        /// <summary>
        /// The table's code, followed by '|' and its description when asked; "" for no table.
        /// </summary>
        public string Frm_Controls(int index, bool comDescricao)
        {
            if (index < 0 || m_Tabelas.Rows[index]["tab_preco"].ToString() == "")
                return "";
            DataRow dr = m_Tabelas.Rows[index];
            return dr["tab_preco"] + (comDescricao ? "|" + dr["desc_tab_preco"] : "");
        }
    }
}
