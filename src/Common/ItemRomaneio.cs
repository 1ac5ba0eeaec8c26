namespace PelriTro.Common
{
    using PelriTro.Produtos;
    using PelriTro.Data;

    /// <summary>
    /// Line item belonging to a shipping manifest.
    /// </summary>
    public class ItemRomaneio
    {
        private Manager manager;

        private Item m_Item; 

        /// <summary>
        /// The Manager argument is not stored, so the manager field stays null after construction.
        /// </summary>
        public ItemRomaneio(Manager pManager)
        {
        }



        public bool InsertItem()
        {
            return true;
        }



        public bool InsertItem(int qtde)
        {
            return true;
        }



        public bool InsertItemEntrada(int qtde)
        {
            return true;
        }



        public void CancelItem(int pItem)
        {
        }



        public void RemoveItem()
        {
        }



        public void UpdateItem(int pItem, int pQtde, double pPrice, double pDiscountItem)
        {
        }



        private bool ItemExist(Item item)
        {
            return true;
        }



        private bool ItemExistEntrada(Item item)
        {
            return true;
        }



        public string GetNextItem()
        {
            return null;
        }

        /// <summary>
        /// Plain get and set on m_Item, with no copy and no null check.
        /// </summary>
        public Item Item
        {
            get
            {
                return this.m_Item;
            }
            set
            {
                this.m_Item = value;
            }
        }
    }
}
