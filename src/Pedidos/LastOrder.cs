/*
 * Loads the header of one order from ZB1 rows into string fields and exposes them through
 * properties. It also checks whether the order number kept in a cookie belongs to an existing
 * order.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using PelriTro.Common;
using PelriTro.Data;

namespace PelriTro.Pedidos
{
	public partial class LastOrder
	{

        #region "Member variables"

        private Manager manager;

		private string m_PedNumber = "";
		private string m_PedData = "";
		private string m_PedClient = "";
		private string m_PedCodCli = "";
		private string m_SalerId = "";
		private string m_Saler = "";
        private string m_Operation = "";
		private string m_CodFilial = "";

        #endregion

        public LastOrder(Manager pManager) {

            this.manager = pManager;

        }

        /// <summary>
        /// Returns false when the query gives null or no rows, and then leaves the fields as they
        /// were. With several rows, the last one wins.
        /// </summary>
        public bool RecoverPed(
			string pPedNumber)
		{

            DataTable dt =
				this.manager.Connection.SqlQuery(
                    this.manager.CommandsRead
					    .QueryGetPedidoDescricaoBaseZB1(
						pPedNumber));

			if (dt == null || dt.Rows.Count == 0) 
			{
				return false;
			}
			foreach (DataRow dr in dt.Rows) 
			{
				m_PedNumber = dr["ZB1_NUM"].ToString();
				m_PedData = dr["ZB1_DATA"].ToString();
                m_PedClient  = dr["ZB1_CLIDSC"].ToString();
                // The client code is ZB1_CLIENTE followed directly by ZB1_LOJA, with no separator.
                m_PedCodCli  = dr["ZB1_CLIENTE"].ToString() + dr["ZB1_LOJA"].ToString();
				m_SalerId = dr["ZB1_CODVEN"].ToString();
				m_Saler = dr["ZB1_VENDA"].ToString();
                // Operation is ZB1_PED, an underscore, and then ZB1_TIPO.
                m_Operation = dr["ZB1_PED"] + "_" +  dr["ZB1_TIPO"].ToString(); 
			    m_CodFilial = dr["ZB1_FILIAL"].ToString();
			}
			return true;

        }

        /// <summary>
        /// An empty or missing cookie returns false without a query. Otherwise RecoverPed runs, and
        /// on success its fields are filled as a side effect.
        /// </summary>
        public bool HasOpenPed()
		{

            if (this.manager.Cookie.GetValue(PadraoNumeroPedido) == ""
			    || this.manager.Cookie.GetValue(PadraoNumeroPedido) == null)
				return false;
			
			return this.RecoverPed(this.manager.Cookie.GetValue(PadraoNumeroPedido));

        }

		#region "Properties"

		public string PedData
		{
		
			get 
			{
				return m_PedData;
			}
			set 
			{
				m_PedData = value;
			}
		
		}

		public string PedClient
		{
		
			get 
			{
				return m_PedClient;
			}
			set
			{
				m_PedClient = value;
			}
		
		}

		public string PedNumber
		{
		
			get 
			{
				return m_PedNumber;
			}
			set 
			{
				m_PedNumber = value;
			}
		
		}

		/// <summary>
		/// Strips leading zeros, so "000123" gives "123" and an all-zero number gives "".
		/// </summary>
		public string PedPositiveNumber
		{
		
			get 
			{
				return m_PedNumber.TrimStart('0');
			}

		}

		public string PedCodCli
		{
		
			get 
			{
				return m_PedCodCli;
			}
			set
			{
				m_PedCodCli = value;
			}
		
		}
		
		public string Saler
		{
		
			get 
			{
				return m_Saler;
			}
			set 
			{
				m_Saler = value;
			}
		
		}

		public string SalerId
		{
		
			get 
			{
				return m_SalerId;
			}
			set 
			{
				m_SalerId = value;
			}
		
		}

        public string Operation
		{
		
			get 
			{
				return m_Operation;
			}
			set 
			{
				m_Operation = value;
			}
		
		}

		public string CodFilial
		{
		
			get 
			{
				return m_CodFilial;
			}
			set 
			{
				m_CodFilial = value;
			}
		
		}

        #endregion

    }

}
