namespace PelriTro.Common
{
    using System.Data;
    using PelriTro.Data;
    using PelriTro.Produtos;
    using System.Web;

    /// <summary>
    /// Shipping manifest for items moved between a source branch and a destination branch.
    /// </summary>
    public class Romaneio
    {
        private Manager manager;
        private string m_RomaneioNumber;
        private string m_FilialOrigem;
        private string m_FilialDestino;
        private ItemRomaneio p_ItemPed;
        
        
        /// <summary>
        /// The manager, and the item handler with it, are kept only when the ID_Store app setting
        /// is exactly "1". For any other value, or a missing setting, manager stays null and
        /// pManager is ignored.
        /// </summary>
        public Romaneio(Manager pManager)
        {
            // ConfigurationSettings.AppSettings.Get returns null for a missing key, and null
            // matches no case.
            switch(System.Configuration.ConfigurationSettings.AppSettings.Get("ID_Store"))
            {
                case "1" :
                    this.manager = pManager;
                    this.p_ItemPed = new ItemRomaneio(pManager);
                    break;
            }
        }



        public string GetNextPed()
        {
            return null;
        }



        public bool AbrirRomaneio(string filialOrigem, string filialDestino, string responsavel)
        {
            return true;
        }



        public bool CancelaRomaneio()
        {
            return true;
        }



        public bool CancelaRomaneio(string pRomaneioNumber)
        {
            return true;
        }



        public bool CloseRomaneio()
        {
            return true;
        }



        private void CleanRomaneio()
        {
        }



        public bool InsertItem(Item pItem, int qtde)
        {
            return true;
        }

        
        
        public bool InsertItemEntrada(Item pItem, int qtde)
        {
            return true;
        }

        
        
        public void RemoveItem(Item pItem)
        {
        }



        public void CancelItem(string pItem)
        {
        }



        private Item GetProd(string orderItem)
        {
            return null;
        }

        /// <summary>
        /// Write-only property that forwards the request context to the manager, so it depends on
        /// manager having been created in the constructor.
        /// </summary>
        public HttpContext Context
        {
            set
            {
                this.manager.Context = value;
            }
        }

        /// <summary>
        /// RomaneioNumber, FilialOrigem and FilialDestino are plain fields with no validation, so
        /// they may hold null until they are assigned.
        /// </summary>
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
            return null;
        }

        public TableControl HasRomaneioToTransfer()
        {
            return null;
        }

/// <summary>
/// This overload receives the manifest number explicitly rather than using RomaneioNumber.
/// </summary>
public TableControl HasRomaneioToTransfer(string romaneioNumber)
        {
            return null;
        }

        public void UpdateStatus()
        {
        }

        public void ExecuteTransfer(string Query)
        {
        }

        public void ClearLog(string Query)
        {

        }

    }
}
