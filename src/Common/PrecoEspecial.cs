using System;
using System.Collections;
using System.Data;
using PelriTro.Data;
using PelriTro.Pedidos;

namespace PelriTro.Common
{
    /// <summary>
    /// Special price conditions agreed for a client and product (PRECO_ESPECIAL).
    /// </summary>
    public class PrecoEspecial
    {
        private Manager manager;

        public PrecoEspecial(Manager pManager)
        {
            manager = pManager;
        }

        /// <summary>
        /// Invalid when there is no condition for the client and product, not met when it expired
        /// before the order's date (today when the order has no row yet), met otherwise.
        /// </summary>
        public int GetSindicatedBarriers(string pCliente, string pProduto, string pPedido)
        {
            DataTable dt = manager.GetDataTable(ManagerSql.GetPrecoEspecial, new ArrayList { pCliente, pProduto, pPedido });
            if (dt.Rows.Count == 0)
                return (int)StatusCondicoesItem.STATUS_CONDICAO_INVALIDA;

            DateTime dataPedido = dt.Rows[0]["ZB1_DATA"] == DBNull.Value ? DateTime.Today : ((DateTime)dt.Rows[0]["ZB1_DATA"]).Date;
            return (DateTime)dt.Rows[0]["validade"] < dataPedido
                ? (int)StatusCondicoesItem.STATUS_CONDICAO_NAO_CUMPRIDA
                : (int)StatusCondicoesItem.STATUS_CONDICAO_CUMPRIDA;
        }
    }
}
