using System.Collections.Generic;
using System.Data;
using PelriTro.Data;

namespace PelriTro.Common
{
    /// <summary>
    /// The logged-in user (the login of the PelriTro cookie) and the permission codes the database
    /// grants it.
    /// </summary>
    public class User
    {
        private Permissions m_Permissions;

        public User(Manager pManager, string pLogin)
        {
            m_Permissions = new Permissions(pManager, pLogin);
        }

        public Permissions Permissions
        {
            get { return m_Permissions; }
        }
    }

    public class Permissions
    {
        private List<string> m_Codigos = new List<string>();

        public Permissions(Manager pManager, string pLogin)
        {
            foreach (DataRow dr in pManager.GetDataTable(ManagerSql.GetPermissoes(pLogin)).Rows)
                m_Codigos.Add(dr["cod_permissao"].ToString());
        }

        public bool Check(string pCodigo)
        {
            return m_Codigos.Contains(pCodigo);
        }
    }
}
