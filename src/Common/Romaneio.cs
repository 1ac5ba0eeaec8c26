/*
 * Keeps the state of one open romaneio for a Manager and drives its life cycle through ManagerSql
 * commands. AbrirRomaneio draws the next number from the database, inserts the header, and only
 * then stores the number, FilialOrigem and FilialDestino in fields. Status changes all use
 * UpdateStatusRomaneio with the number and a pair of codes: "A","C" to cancel, "A","F" to close
 * and "F","T" in UpdateStatus. A successful close, or cancel of the held number, clears those
 * fields. Item work goes to one shared ItemRomaneio, which reads the number from manager.Romaneio,
 * not from this object.
 */
namespace PelriTro.Common
{
    using System;
    using System.Collections;
    using System.Data;
    using PelriTro.Data;
    using PelriTro.Produtos;
    using System.Web;

    public class Romaneio
    {
        private Manager manager;
        private string m_RomaneioNumber;
        private string m_FilialOrigem;
        private string m_FilialDestino;
        private ItemRomaneio m_ItemRomaneio;
        
        
        /// <summary>
        /// Keeps the manager, and the item handler with it, whatever the ID_Store app setting.
        /// </summary>
        public Romaneio(Manager pManager)
        {
            // ConfigurationSettings.AppSettings.Get returns null for a missing key, which takes
            // the default case.
            switch(System.Configuration.ConfigurationSettings.AppSettings.Get("ID_Store"))
            {
                case "1" :
                default :
                    this.manager = pManager;
                    this.m_ItemRomaneio = new ItemRomaneio(pManager);
                    break;
            }
        }



        public string GetNextPed()
        {
            // Reads the first cell of the first row, so the query must return a row or the
            // indexing throws.
            return manager.GetDataTable(ManagerSql.GetNextRomaneio).Rows[0][0].ToString();
        }



        public bool AbrirRomaneio(string filialOrigem, string filialDestino, string responsavel)
        {
            string numero = GetNextPed();
            // Anything other than exactly one affected row leaves the held fields unchanged and
            // the drawn number unkept.
            if (manager.RunNonQuery(ManagerSql.InsertRomaneio, new ArrayList { numero, filialOrigem, filialDestino, responsavel, DateTime.Now }) != 1)
                return false;
            m_RomaneioNumber = numero;
            m_FilialOrigem = filialOrigem;
            m_FilialDestino = filialDestino;
            return true;
        }



        public bool CancelaRomaneio()
        {
            return CancelaRomaneio(m_RomaneioNumber);
        }



        public bool CancelaRomaneio(string pRomaneioNumber)
        {
            if (manager.RunNonQuery(ManagerSql.UpdateStatusRomaneio, new ArrayList { pRomaneioNumber, "A", "C" }) <= 0)
                return false;
            // Cancelling another number leaves the held romaneio open in this object.
            if (pRomaneioNumber == m_RomaneioNumber)
                CleanRomaneio();
            return true;
        }



        public bool CloseRomaneio()
        {
            if (manager.RunNonQuery(ManagerSql.UpdateStatusRomaneio, new ArrayList { m_RomaneioNumber, "A", "F" }) <= 0)
                return false;
            // Reached only when a row changed; a close that changes nothing keeps the fields.
            CleanRomaneio();
            return true;
        }



        /// <summary>
        /// Clears only the header fields; m_ItemRomaneio is kept and still holds its last Item.
        /// </summary>
        private void CleanRomaneio()
        {
            m_RomaneioNumber = null;
            m_FilialOrigem = null;
            m_FilialDestino = null;
        }



        public bool InsertItem(Item pItem, int qtde)
        {
            // The shared handler keeps this item after the call, until the next call replaces it.
            m_ItemRomaneio.Item = pItem;
            return m_ItemRomaneio.InsertItem(qtde);
        }

        
        
        public bool InsertItemEntrada(Item pItem, int qtde)
        {
            m_ItemRomaneio.Item = pItem;
            return m_ItemRomaneio.InsertItemEntrada(qtde);
        }

        
        
        public void RemoveItem(Item pItem)
        {
            m_ItemRomaneio.Item = pItem;
            m_ItemRomaneio.RemoveItem();
        }



        public void CancelItem(string pItem)
        {
            // GetProd returns null for a missing line, and ItemRomaneio.CancelItem uses only the
            // number, so the cancel still runs; int.Parse throws on non-numeric text, after the
            // lookup.
            m_ItemRomaneio.Item = GetProd(pItem);
            m_ItemRomaneio.CancelItem(int.Parse(pItem));
        }



        private Item GetProd(string orderItem)
        {
            DataTable dt = manager.GetDataTable(ManagerSql.GetItemRomaneio, new ArrayList { m_RomaneioNumber, orderItem });
            if (dt.Rows.Count == 0)
                return null;
            Item item = new Item(manager);
            item.Produto = dt.Rows[0]["produto"].ToString();
            item.CorProduto = dt.Rows[0]["cor"].ToString();
            item.TamProduto = dt.Rows[0]["tam"].ToString();
            item.PrecoProduto = Fatores.StrToDouble(dt.Rows[0]["preco"]);
            return item;
        }

        public HttpContext Context
        {
            set
            {
                this.manager.Context = value;
            }
        }

        public string RomaneioNumber
        {
            get
            {
                return this.m_RomaneioNumber;
            }
            set
            {
                this.m_RomaneioNumber = value;
            }
        }

        public string FilialDestino
        {
            get
            {
                return this.m_FilialDestino;
            }
            set
            {
                this.m_FilialDestino = value;
            }
        }

        public string FilialOrigem
        {
            get
            {
                return this.m_FilialOrigem;
            }
            set
            {
                this.m_FilialOrigem = value;
            }
        }

        public TableControl HasOpenPed()
        {
            // Filters by the first two characters of WorkStationID: "AB123" gives "AB", and an ID
            // shorter than two characters makes Substring throw.
            return new TableControl(manager.GetDataTable(ManagerSql.GetRomaneiosAbertos,
                new ArrayList { manager.Connection.WorkStationID.Substring(0, 2) }));
        }

        public TableControl HasRomaneioToTransfer()
        {
            // Uses the held number, which is null when none is open.
            return HasRomaneioToTransfer(m_RomaneioNumber);
        }

public TableControl HasRomaneioToTransfer(string romaneioNumber)
        {
            return new TableControl(manager.GetDataTable(ManagerSql.GetRomaneiosFechados, new ArrayList { romaneioNumber }));
        }

        public void UpdateStatus()
        {
            // Unlike CloseRomaneio, ignores the row count and keeps the fields.
            manager.RunNonQuery(ManagerSql.UpdateStatusRomaneio, new ArrayList { m_RomaneioNumber, "F", "T" });
        }

        public void ExecuteTransfer(string Query)
        {
            // Runs the text as given; ClearLog makes the same call, so the two differ only in what
            // the caller passes.
            manager.SqlExecute(Query);
        }

        public void ClearLog(string Query)
        {
            manager.SqlExecute(Query);
        }

    }
}
