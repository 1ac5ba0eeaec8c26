/*
 * Reads the branch records through the manager's shared connection and turns each row into a
 * Filial object, returning them all in an untyped ArrayList.
 */
using System.Web;
using System.Data;
using PelriTro.Common;

namespace PelriTro.Filiais 
{
    public class Filiais
	{

        #region "Member variables"

        private Manager manager;

        #endregion

        public Filiais(
            Manager pManager)
		{

            this.manager = pManager;

        }

        /// <summary>
        /// Returns null only when SqlQuery returns null; an empty result gives an empty list. The
        /// columns are read by name, so the query must return all seven A1_ columns, or the indexer
        /// throws.
        /// </summary>
        public System.Collections.ArrayList ListFiliais()
        {

            DataTable dt = null;


            dt = this.manager.Connection.SqlQuery(
                    this.manager.CommandsRead.QueryFiliais()
                );

            if (dt == null)
                return null;

            System.Collections.ArrayList filiais = new System.Collections.ArrayList();
            

            foreach (DataRow dr in dt.Rows)
            {

                PelriTro.Filiais.Filial filial = new PelriTro.Filiais.Filial();
                // ToString turns a DBNull column into "", so a null column becomes an empty field
                // rather than a null one.
                filial.CodFilial = dr["A1_FILIAL"].ToString();
                filial.CodCli = dr["A1_COD"].ToString();
                filial.Loja = dr["A1_LOJA"].ToString();
                filial.Nome = dr["A1_NOME"].ToString();
                filial.Endereco = dr["A1_ENDERECO"].ToString();
                filial.Complemento = dr["A1_COMPEND"].ToString();
                filial.Uf = dr["A1_ESTADO"].ToString();

                filiais.Add( filial);
                
            }

            return filiais;
            
        }

    }

}
