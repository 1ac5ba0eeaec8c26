/*
 * Builds ListItem arrays for web drop-down controls from database queries, using the shared
 * Manager. Most hand-built lists put a selected placeholder with an empty value first and shift
 * each row one place down. ListRomaneios and ListBanks have no placeholder. The remaining methods
 * pass a query to Manager's list helpers, and three return raw DataTables for pre-sale searches.
 */
using System;
using System.Web.UI.WebControls;
using PelriTro.Data;
using System.Data;
using System.Collections;

namespace PelriTro.Common
{
    public class DropList
    {
        private Manager manager;

        public DropList(Manager pManager)
        {
            manager = pManager;
        }

        /// <summary>
        /// Same as ListManagers(false): the non-admin query and the "--Vendedores--" placeholder.
        /// </summary>
        public ListItem[] ListManagers()
        {
            return ListManagers(false);
        }

        public ListItem[] ListMotivo()
        {
            return manager.ListEnum<PedidoMotivo>();
        }
        /// <summary>
        /// Each item's text joins cgc_cpf and razao_social with " - ", and its value is cgc_cpf
        /// alone.
        /// </summary>
        public ListItem[] ListClient()
        {
            ListItem li;

            DataTable dt = manager.GetDataTable(ManagerSql.ListClient);

            li = new ListItem();
            li.Text = "--Todos--";
            li.Value = "";
            li.Selected = true;

            // One extra slot holds the placeholder. With 3 rows the array has 4 items and row 0
            // lands at index 1, hence the intRow - 1 reads below.
            ListItem[] lstReturn = new ListItem[dt.Rows.Count + 1];
            lstReturn[0] = li;

            for (int intRow = 1; intRow <= dt.Rows.Count; intRow++)
            {
                li = new ListItem();
                li.Text = dt.Rows[intRow - 1]["cgc_cpf"].ToString() + " - " +  dt.Rows[intRow- 1]["razao_social"].ToString();
                li.Value = dt.Rows[intRow - 1]["cgc_cpf"].ToString();

                lstReturn[intRow] = li;
            }

            return lstReturn;
        }

        /// <summary>
        /// Admin sends "1" as the query argument and "" otherwise. It also blanks the placeholder
        /// text, which keeps its empty value and selected state.
        /// </summary>
        public ListItem[] ListManagers(bool Admin)
        {
            ListItem li;

            DataTable dt = manager.GetDataTable(ManagerSql.ListSalers, new ArrayList { Admin ? "1" : ""});
            li = new ListItem();
            li.Text = Admin ? "" : "--Vendedores--";
            li.Value = "";
            li.Selected = true;

            ListItem[] lstReturn = new ListItem[dt.Rows.Count + 1];
            lstReturn[0] = li;

            for (int intRow = 1; intRow <= dt.Rows.Count; intRow++)
            {
                li = new ListItem();
                li.Text = dt.Rows[intRow - 1]["Nome"].ToString();
                li.Value = dt.Rows[intRow - 1]["texto"].ToString();

                lstReturn[intRow] = li;
            }

            return lstReturn;
        }

        /// <summary>
        /// ListSalers and the two ListStoreSalers overloads share one query builder and differ only
        /// in its bool: true here, false in the no-argument overload.
        /// </summary>
        public ListItem[] ListSalers()
        {
            return manager.ListAdoNet(ManagerSql.ListItemsStoreSalers(true));
        }

        public ListItem[] ListStoreSalers(bool customer)
        {
            return manager.ListAdoNet(ManagerSql.ListItemsStoreSalers(customer));
        }

        public ListItem[] ListStoreSalers()
        {
            return manager.ListAdoNet(ManagerSql.ListItemsStoreSalers(false));
        }

        /// <summary>
        /// Rows map one to one to items with no placeholder; each item's text is the id, the short
        /// date and the destination joined by " - ".
        /// </summary>
        public ListItem[] ListRomaneios()
        {
            ListItem li;

            DataTable dt = manager.GetDataTable(ManagerSql.ListRomaneio);

            ListItem[] lstReturn = new ListItem[dt.Rows.Count];

            for (int intRow = 0; intRow < dt.Rows.Count; intRow++)
            {
                li = new ListItem();
                // Convert.ToDateTime throws on a DBNull data_inclusao, and ToShortDateString
                // follows the current culture.
                li.Text = dt.Rows[intRow]["romaneio_entrega_id"] + " - " + Convert.ToDateTime(dt.Rows[intRow]["data_inclusao"]).ToShortDateString() + " - " + dt.Rows[intRow]["Destino"];
                li.Value = dt.Rows[intRow]["romaneio_entrega_id"].ToString();
                lstReturn[intRow] = li;
            }

            return lstReturn;
        }

        public ListItem[] ListPreVendas()
        {
            ListItem li;

            // Passes only the text "null" as its single argument, unlike ListPreVendasVendedor
            // below, which passes a seller and two dates.
            DataTable dt = manager.GetDataTable(ManagerSql.ListPreVendasVendedor, new ArrayList { "null" });
            li = new ListItem();
            li.Text = "--Boletas--";
            li.Value = "";
            li.Selected = true;

            ListItem[] lstReturn = new ListItem[dt.Rows.Count + 1];
            lstReturn[0] = li;

            for (int intRow = 1; intRow <= dt.Rows.Count; intRow++)
            {
                li = new ListItem();
                li.Text = dt.Rows[intRow - 1]["Nome"].ToString();
                li.Value = dt.Rows[intRow - 1]["texto"].ToString();

                lstReturn[intRow] = li;
            }

            return lstReturn;
        }

        /// <summary>
        /// Arguments go in the order seller, start date, end date; null dates are added as they
        /// are.
        /// </summary>
        public DataTable ListPreVendasVendedor(string vendedor, DateTime? dataini, DateTime? datafim)
        {
            ArrayList arg = new ArrayList();
            arg.Add(vendedor);
            arg.Add(dataini);
            arg.Add(datafim);
            return manager.GetDataTable(ManagerSql.ListPreVendasVendedor, arg);
        }

        public DataTable ListPreVendasComClient(string cliente)
        {
            ArrayList arg = new ArrayList();
            arg.Add(cliente);
            return manager.GetDataTable(ManagerSql.ListPreVendaComClient, arg);
        }

        public DataTable ListPreVendasSemClient()
        {
            return manager.GetDataTable(ManagerSql.ListPreVendaSemClient);
        }

        /// <summary>
        /// descProd is the first of four arguments in fixed positions, and the other three are the
        /// same on every call.
        /// </summary>
        public ListItem[] LisDescProd(string descProd)
        {
            ListItem li;

            DataTable dt = manager.GetDataTable(ManagerSql.GetInfoProduct, new ArrayList { descProd, null, "001", "false" });
            li = new ListItem();
            li.Text = "--Produtos--";
            li.Value = "";
            li.Selected = true;

            ListItem[] lstReturn = new ListItem[dt.Rows.Count + 1];
            lstReturn[0] = li;

            for (int intRow = 1; intRow <= dt.Rows.Count; intRow++)
            {
                li = new ListItem();
                li.Text = dt.Rows[intRow - 1]["Nome"].ToString();
                li.Value = dt.Rows[intRow - 1]["texto"].ToString();

                lstReturn[intRow] = li;
            }

            return lstReturn;
        }

        public ListItem[] ListVendedoresTodasFiliais()
        {
            ListItem li;

            DataTable dt = manager.GetDataTable(ManagerSql.ListVendedoresTodasFiliais);

            li = new ListItem();
            li.Text = "--Vendedores--";
            li.Value = "";
            li.Selected = true;

            ListItem[] lstReturn = new ListItem[dt.Rows.Count + 1];
            lstReturn[0] = li;

            for (int intRow = 1; intRow <= dt.Rows.Count; intRow++)
            {
                li = new ListItem();
                li.Text = dt.Rows[intRow - 1]["Nome"].ToString();
                li.Value = dt.Rows[intRow - 1]["texto"].ToString();

                lstReturn[intRow] = li;
            }

            return lstReturn;
        }

        /// <summary>
        /// Has no placeholder; each item's text comes from nome_banco and its value from the text
        /// column.
        /// </summary>
        public ListItem[] ListBanks()
        {
            DataTable dt = manager.GetDataTable(ManagerSql.GetBanks);

            ListItem[] lstReturn = new ListItem[dt.Rows.Count];

            for (int intRow = 0; intRow < dt.Rows.Count; intRow++)
            {
                lstReturn[intRow] = new ListItem(dt.Rows[intRow]["nome_banco"].ToString(), dt.Rows[intRow]["text"].ToString());
            }

            return lstReturn;
        }

        public ListItem[] ListPayTypes()
        {
            return manager.ListAdoNet(ManagerSql.GetPaymentTerms);
        }
        public ListItem[] ListPayTypesConfig()
        {
            return manager.ListAdoNet(ManagerSql.GetPaymentTermsConfig);
        }

        public ListItem[] ListPayTypesEnjoy()
        {
            return manager.ListAdoNet(ManagerSql.GetPaymentTermsEnjoy);
        }

        public ListItem[] ListPayments()
        {
            return manager.ListAdoNet(ManagerSql.GetPayments);
        }

        public ListItem[] ListPaymentsConfig()
        {
            return manager.ListAdoNet(ManagerSql.GetPaymentsConfig);
        }

        public ListItem[] ListPaymentsEnjoy()
        {
            return manager.ListAdoNet(ManagerSql.GetPaymentsEnjoy);
        }

        public ListItem[] ListMoedas()
        {
            return manager.ListAdoNet(ManagerSql.GetListCoins());
        }
        public ListItem[] ListStores()
        {
            return manager.ListAdoNet(ManagerSql.GetListStores(true));
        }

        /// <summary>
        /// pCard is passed to Manager.ListManager together with the query.
        /// </summary>
        public ListItem[] ListAdminCards(bool pCard)
        {
            return manager.ListManager(ManagerSql.GetAdminCards, pCard);
        }

        public ListItem[] ListAdminCardsConfig(bool pCard, bool PaymentTerm)
        {
            return manager.ListManager(ManagerSql.GetAdminCardsConfig, pCard, PaymentTerm);
        }

        public ListItem[] ListOperations()
        {
            return manager.ListAdoNet(ManagerSql.GetListOperations);
        }

        public ListItem[] ListClientType()
        {
            return manager.ListAdoNet(ManagerSql.ListTypeCustomer);
        }

        /// <summary>
        /// The sex, civil status and telephone type lists share one lookup query and differ only in
        /// the code passed.
        /// </summary>
        public ListItem[] ListSex()
        {
            return manager.ListManager(ManagerSql.GetListLookup, "c0268");
        }

        public ListItem[] ListStates()
        {
            return manager.ListManager(ManagerSql.ListState);
        }

        public ListItem[] ListCivilSituation()
        {
            return manager.ListManager(ManagerSql.GetListLookup, "c0340");
        }

        public ListItem[] ListTelType()
        {
            return manager.ListManager(ManagerSql.GetListLookup, "c0171");
        }

        public ListItem[] ListPeriodo()
        {
            return manager.ListAdoNet(ManagerSql.GetPeriodo);
        }

        public ListItem[] ListFilial()
        {
            return manager.ListAdoNet(ManagerSql.Get_Filiais);
        }

        /// <summary>
        /// Builds items through typed mapping with DalMapping.GetItem instead of ListAdoNet.
        /// </summary>
        public ListItem[] ListTypeCustomerCode()
        {
            return manager.GetItems<TypeCustomerModel>(ManagerSql.ListTypeCustomerCode, DalMapping.GetItem);
        }
    }
}
