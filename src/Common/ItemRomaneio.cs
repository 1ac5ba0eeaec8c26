/*
 * Writes the lines of one romaneio to the database through Manager, each action being one
 * ManagerSql command with an ArrayList of parameters. The romaneio number is read from
 * manager.Romaneio on every call, not stored, so it follows whichever romaneio that manager
 * currently holds. Inserting and removing act on the product set through the Item property
 * beforehand, while cancelling and updating take a line number. An insert looks the product up
 * with its movement type and either adds to the found line or writes a new one.
 */
namespace PelriTro.Common
{
    using System.Collections;
    using System.Data;
    using PelriTro.Produtos;
    using PelriTro.Data;

    public class ItemRomaneio
    {
        private Manager manager;

        private Item m_Item; 

        public ItemRomaneio(Manager pManager)
        {
            manager = pManager;
        }



        public bool InsertItem()
        {
            // Defaults the quantity to 1.
            return InsertItem(1);
        }



        public bool InsertItem(int qtde)
        {
            // Passes "S" as the movement type; InsertItemEntrada passes "E", and each type is
            // looked up separately for the same product.
            return Insere(qtde, "S");
        }



        public bool InsertItemEntrada(int qtde)
        {
            return Insere(qtde, "E");
        }



        public void CancelItem(int pItem)
        {
            // Targets the line by number only; m_Item is not used.
            manager.RunNonQuery(ManagerSql.CancelItemRomaneio, new ArrayList { Romaneio, pItem });
        }



        public void RemoveItem()
        {
            manager.RunNonQuery(ManagerSql.RemoveItemRomaneio, new ArrayList { Romaneio, m_Item.Produto, m_Item.CorProduto, m_Item.TamProduto });
        }



        public void UpdateItem(int pItem, int pQtde, double pPrice, double pDiscountItem)
        {
            manager.RunNonQuery(ManagerSql.UpdateItemRomaneio, new ArrayList { Romaneio, pItem, pQtde, pPrice, pDiscountItem });
        }



        private bool ItemExist(Item item)
        {
            return LinhaDoProduto(item, "S") != null;
        }



        private bool ItemExistEntrada(Item item)
        {
            return LinhaDoProduto(item, "E") != null;
        }



        /// <summary>
        /// Reads the first cell of the first row as text; Insere uses it as the new line's item
        /// number.
        /// </summary>
        public string GetNextItem()
        {
            return manager.GetDataTable(ManagerSql.GetNextItemRomaneio, new ArrayList { Romaneio }).Rows[0][0].ToString();
        }

        /// <summary>
        /// A product already in the manifest, with the same kind of movement, adds to that line's
        /// quantity; otherwise it gets a line of its own.
        /// </summary>
        private bool Insere(int qtde, string tipo)
        {
            // On this path the lookup runs twice, once for the check and once for the line to add
            // to.
            if (tipo == "S" ? ItemExist(m_Item) : ItemExistEntrada(m_Item))
                return manager.RunNonQuery(ManagerSql.SomaItemRomaneio, new ArrayList { Romaneio, LinhaDoProduto(m_Item, tipo), qtde }) > 0;
            return manager.RunNonQuery(ManagerSql.InsertItemRomaneio, new ArrayList { Romaneio, GetNextItem(), m_Item.Produto,
                m_Item.CorProduto, m_Item.TamProduto, qtde, m_Item.PrecoProduto, tipo }) > 0;
        }

        private object LinhaDoProduto(Item item, string tipo)
        {
            DataTable dt = manager.GetDataTable(ManagerSql.GetItemRomaneioProduto,
                new ArrayList { Romaneio, item.Produto, item.CorProduto, item.TamProduto, tipo });
            // First column of the first match, or null when no line has this product and type.
            return dt.Rows.Count > 0 ? dt.Rows[0][0] : null;
        }

        private string Romaneio
        {
            // Read live, so a new romaneio on the manager redirects every later call.
            get { return manager.Romaneio.RomaneioNumber; }
        }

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
