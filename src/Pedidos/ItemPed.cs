/*
 * Adds, cancels, updates and removes line items of the order held in manager.Pedido. InsertItem
 * assigns an order number if needed and rejects an item that repeats an existing product and
 * price. It takes the next item sequence, recomputes the promotion discount, and works out total,
 * margin, release status and SST value. It then sends the item text built by Item.UpdateAction to
 * SP_PedidosItens. The status comes from the routing path, the client's sales flags, margin and
 * price checks, special-price barriers, the order's discount approval state and a
 * manager-validation flag. The remaining methods each send a single write command.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.SqlClient;
using PelriTro.Common;
using PelriTro.Data;
using PelriTro.Produtos;
using PelriTro.Promotions;
using PelriTro.Pedidos;

namespace PelriTro.Pedidos
{
    public partial class ItemPed
    {

        #region "Member variables"

        private Manager manager;

        private Item m_Item = null;
        /// <summary>
        /// True only while InsertItemGerenteValidado runs, and it then forces the item to released
        /// status.
        /// </summary>
        private bool m_GerenteValidado = false;

        public Item Item
        {
            get { return m_Item; }
            set { m_Item = value; }
        }

        #endregion

        #region "Constructor and Destructor"

        public ItemPed(
            PelriTro.Common.Manager pManager)
        {

            this.manager = pManager;

        }

        #endregion

        #region "Functions to handle items inserts, cancels updates, etc."

        public bool InsertItem()
        {

            // An empty or all-zero order number counts as no order, so a new number is fetched
            // before any query uses PedNumber.
            if (this.manager.Pedido.PedNumber.TrimStart('0') == "")
                this.manager.Pedido.PedNumber = this.manager.Pedido.GetNextPedNumber();

            // On a match, ItemExist also overwrites OrdemItens, ItensPromoItem and ItemAproveitado
            // with the existing row's values before returning false.
            if (this.ItemExist(false) == true) // Verifica se já existe algum ítem do mesmo produto e com o mesmo preço unitário
            // no pedido.
                return false;

            // int.Parse drops the zero padding from GetNextItem, so "0007" is stored as "7".
            this.manager.Pedido.OrdemItens = int.Parse(this.GetNextItem()).ToString();

            this.Item.FilialItem = this.manager.Pedido.CodFilial;
            this.Item.PedidoItem = this.manager.Pedido.PedNumber;
            this.Item.ItemItem = this.manager.Pedido.OrdemItens;
            this.Item.ClienteItem = this.manager.Pedido.CodCli;
            
            // A price equal to either null-value constant is replaced by the table price before
            // discounts and totals are worked out.
            if (this.Item.PrecoItem == PadraoValoresPedidos.PADRAO_VALOR_NULO_ZERO.ToString() || 
                this.Item.PrecoItem == PadraoValoresPedidos.PADRAO_VALOR_NULO_UM.ToString())
            {
                this.Item.PrecoItem = this.Item.PrecoTabelItem;
            }

            this.manager.ManagerLog.CreateLogAlt("\r\n Entrou no Insert_Item\r\n");

            // A PrecoAproveitado of zero means the promotion and the status are worked out here. A
            // nonzero value skips both and releases the item further down.
            if (int.Parse(this.Item.PrecoAproveitado) == 0)
            {
                if (double.Parse(Item.DescPromoItem) == 0)
                {
                    this.manager.ManagerLog.CreateLogAlt("\r\n Não possui desconto de promoção apresentado na tela, calculando novamente\r\n");
                    ItemPromotion ir = new ItemPromotion(this.manager);
                    ir.SetPromotion(this.Item);
                    this.Item.DescPromoItem = ir.PromotionItemResume.GetTotalDiscReal().ToString();
                    this.manager.ManagerLog.CreateLogAlt(ir.PromotionItemResume.ToString());
                    ir.Close();
                }
                else if (int.Parse(Item.ProdutoItem) == int.Parse(Item.ItemAproveitado))
                {

                    //Como foi informado o desconto de promoção na tela, deve-se recalcular com ele
                    //IDMATERIAL_TABLETOTOTAL_QTDTABLE_TOTALCUSTOM_TOTALPARCIAL
                    this.manager.Cliente.CampanhaCli = Item.ParamCalcAproveitado;

                    string DescItem = this.Item.DescPromoItem;

                    // Splits on the first character of the delimiter. Desc[0] and Desc[1] form a
                    // prefix, and each later entry is a material group.
                    string[] Desc = Item.ParamCalcAproveitado.Split(PadraoDelimitadorParamDesconto.ToCharArray()[0]);

                    string parampromo = "";

                    int paraexist = 0;
                    for (int i = 2; i < Desc.Length; i++)
                    {
                        // Each group is split on '|' into table, total, quantity, custom value and
                        // partial total. It is rebuilt as prefix + Desc[1] + "_" + table, then
                        // price, quantity, client type, custom value, session action and partial
                        // total, joined by the delimiter.
                        string[] strDescMaterial = Desc[i].Split('|');
                        if (strDescMaterial.Length >= 1) //Pega tabela
                        {
                            paraexist++;
                            // The first group starts the string, and the second is appended after
                            // "__". The break further down stops after two groups.
                            if (paraexist <= 1)
                                parampromo = Desc[0] + Desc[1] + "_" + strDescMaterial[0];
                            else
                                parampromo = parampromo + "__" + Desc[0] + Desc[1] + "_" + strDescMaterial[0];

                        }
                        if (strDescMaterial.Length >= 2) //Monta os parametros de total
                        {
                            // A total above zero and below the character count of
                            // PADRAO_VALOR_DESC_PROM uses the table price; any other total uses
                            // the real value.
                            if (Convert.ToDouble(strDescMaterial[1]) > 0 &&
                                Convert.ToDecimal(strDescMaterial[1]) < PadraoValoresPedidos.PADRAO_VALOR_DESC_PROM.ToCharArray().Length)
                            {

                                parampromo = parampromo + PadraoDelimitadorParamDesconto +
                                    Item.PrecoTabelItem + PadraoDelimitadorParamDesconto;

                            }
                            else
                            {

                                parampromo = parampromo + PadraoDelimitadorParamDesconto +
                    Item.ValorRealItem + PadraoDelimitadorParamDesconto;

                            }

                        }

                        if (strDescMaterial.Length >= 3) //Pega Qtd						
                            parampromo = parampromo + strDescMaterial[2];

                        parampromo = parampromo + PadraoDelimitadorParamDesconto +
                                this.manager.Cliente.TipoCliente +
                                PadraoDelimitadorParamDesconto;
                        if (strDescMaterial.Length >= 4) //Pega valor personalizado
                            parampromo = parampromo + strDescMaterial[3];

                        // Reads PadraoSessaoAction from the HTTP session, so an active session
                        // holding that key is required here.
                        parampromo = parampromo + PadraoDelimitadorParamDesconto +
                        HttpContext.Current.Session[PadraoSessaoAction].ToString() +
                        PadraoDelimitadorParamDesconto;

                        if (strDescMaterial.Length >= 5) //Pega valor Total Parcial
                            parampromo = parampromo + strDescMaterial[4];

                        if (paraexist == 2)
                            break;

                    }

                    ItemPromotion ir = new ItemPromotion(this.manager);
                    ir.SetPromotion(this.Item, parampromo, ref DescItem, this.Item.FilialPedItem);
                    this.manager.ManagerLog.CreateLogAlt(ir.PromotionItemResume.ToString());
                    ir.Close();

                    // Cleared so that a later insert does not rebuild the same parameters.
                    Item.ParamCalcAproveitado = "";

                }

            }

            // Checked again using the item's values as they stand after the promotion step.
            if (this.ItemExist(false) == true)   // Verifica se já existe algum ítem do mesmo produto e com o mesmo preço unitário
            // no pedido novamenteem caso de promoções.
                return false;

            Item.StatusItem = PadraoItemPendente;
            Item.DateItem = DateTime.Now.ToString("yyyyMMdd");
            Item.HourItem = DateTime.Now.ToString("HH:mm:ss");
            double DescFat = double.Parse("0,0");
            double DescZFRC = double.Parse("0,0");

            // The sum of the client's five discounts, used only by VerifyValuePriceItem.
            DescFat = this.manager.Cliente.Desc2Cli1 + this.manager.Cliente.Desc2Cli2 +
                        this.manager.Cliente.Desc2Cli3 + this.manager.Cliente.Desc2Cli4 +
                            this.manager.Cliente.Desc2Cli5;

            // DescZFRC stays 0 unless the client is in PadraoRegiaoCliente and the operation type
            // lies in the inclusive enum range.
            if (this.manager.Cliente.RegiaoCli == PadraoRegiaoCliente &&
                (int.Parse(this.manager.Pedido.TipoOperaPed) >= (int)PadraoTiposOperacaoPedido.PEDIDO_DE_VENDA_OUTROS &&
                    int.Parse(this.manager.Pedido.TipoOperaPed) <= (int)PadraoTiposOperacaoPedido.PEDIDO_DE_VENDA_PRODUTOS_DE_ALUGUEL_PATRIMONIO))
            {

                DescZFRC = Item.DescZFRCProd;

            }

            Item.PrecoItem = this.manager.Format.FormatMoneyTotal(double.Parse(Item.PrecoItem));

            double TotParcial;
            // Quantity times real value, scaled through convertToNumberPattern when a promotion
            // discount is present. Quantity 2 at 50 with no discount gives 100.
            if (double.Parse(Item.DescPromoItem) == 0)
                TotParcial = double.Parse(Item.QuantityItem) *
                                double.Parse(Item.ValorRealItem);
            else
                TotParcial = (double.Parse(Item.QuantityItem) *
                                double.Parse(Item.ValorRealItem)) * Item.DescPromoItem.convertToNumberPattern();

            Item.CustomItem = this.manager.Format.FormatQuantityTotal(this.manager.Pedido.GetCusto(
                this.manager.Pedido.CodCli,
                this.Item.ProdutoItem,
                this.manager.Format.FormatFilialID(this.manager.Pedido.CodFilial)));

            // Margin is 100 minus cost over unit price as a percentage. TotParcial 100 over
            // quantity 2 gives a unit price of 50, and a cost of 30 gives 100 − 60 = 40. The
            // margin is 0 when the total or the cost is not positive, which avoids dividing by
            // zero.
            double firstmargin = (TotParcial > 0 && double.Parse(Item.CustomItem) > 0 ?

                (100 - Math.Round((double.Parse(Item.CustomItem) / (TotParcial / double.Parse(Item.QuantityItem))) * 100, 2)).convertToNumberPattern()
                :

                0).convertToNumberPattern();

            Item.MargemRealItem = this.manager.Format.FormatQuantityTotal(firstmargin);

            // Totals of 10000 or more go through FormatPriceGrid and smaller ones through
            // FormatMoneyTotal, then both are parsed back to plain number text.
            if (TotParcial >= 10000)
                Item.TotalItem = double.Parse(this.manager.Format.FormatPriceGrid(TotParcial)).ToString();
            else
                Item.TotalItem = double.Parse(this.manager.Format.FormatMoneyTotal(TotParcial)).ToString();

            if (TotParcial == 0)
                Item.ValorItemPropostaItem = double.Parse("0").convertToNumberPattern();
            else
                Item.ValorItemPropostaItem = firstmargin;

            if (int.Parse(Item.PrecoAproveitado) == 0)
            {

                // On the default route the status starts as pending from above; the promotion
                // route releases the item, and any other route leaves it pending.
                switch (this.manager.ManagerPath.RouteDefaultProcess())
                {

                    case PadraoCaminhoPadrao:

                        switch (this.manager.Cliente.VenderCli)
                        {

                            case PadraoParamProdutoSemCusto + PadraoParamProdutoSemPreco:
                            case PadraoParamProdutoComCusto + PadraoParamProdutoSemPreco:

                                Item.StatusItem = this.manager.Item.VerifyMarginItem(Item);

                                break;

                            default:

                                // VenderCli is read by position, and the nested check reads its
                                // second character. A first character other than 0 leaves the
                                // status pending.
                                if (int.Parse(FieldVenderCli.HTMLDecode(this.manager.Cliente.VenderCli[0].ToString())) == 0)
                                {

                                    Item.StatusItem = this.manager.Item.VerifyMarginItem(Item);

                                    // When the margin verdict is not pending, or the second flag
                                    // equals PadraoMargemCliente, the price check decides the
                                    // status. Otherwise the item is released.
                                    if ((Item.StatusItem != PadraoItemPendente) ||
                                         (int.Parse(FieldVenderCli.HTMLDecode(this.manager.Cliente.VenderCli[1].ToString())) == int.Parse(PadraoMargemCliente)))
                                    {

                                        if (this.manager.Item.VerifyValuePriceItem(TotParcial, DescFat, DescZFRC, Item) == false)
                                        {

                                            Item.StatusItem = this.manager.Item.VerifyMarginItem(Item);

                                        }
                                        else
                                        {

                                            Item.StatusItem = PadraoItemPendente;
                                            int SindicateBarriers = 0;
                                            // Any barrier result other than the invalid and
                                            // not-fulfilled codes releases the item.
                                            SindicateBarriers = this.manager.PRecoEspecial.GetSindicatedBarriers(this.Item.ClienteItem, this.Item.ProdutoItem, this.Item.PedidoItem);
                                            if (SindicateBarriers != (int)StatusCondicoesItem.STATUS_CONDICAO_INVALIDA &&
                                                SindicateBarriers != (int)StatusCondicoesItem.STATUS_CONDICAO_NAO_CUMPRIDA)
                                                Item.StatusItem = PadraoItemLiberado;

                                        }

                                    }
                                    else
                                        Item.StatusItem = PadraoItemLiberado;

                                }

                                break;

                        }

                        break;

                    case PadraoCaminhoPromocao:

                        Item.StatusItem = PadraoItemLiberado;

                        break;

                    default:
                        break;

                }

            }
            else
                Item.StatusItem = PadraoItemLiberado;

            // With both client discount flags set to "SIM", the item is pending. With exactly one
            // set, it is pending only when the order's approval status is RE or RP, and the last
            // row read wins.
            if (manager.Cliente.DescCli == "SIM" && manager.Cliente.Desconto == "SIM")
                Item.StatusItem = PadraoItemPendente;
            else if (manager.Cliente.DescCli == "SIM" || manager.Cliente.Desconto == "SIM")
            {
                SqlDataReader statusPed = manager.Connection.SqlQueryReader(manager.CommandsRead.QueryConsultaSitAprovacaoPedido(
                PadraoTipoSitAprovaPedidoCodigo,
                "TABKEY4",
                "BR",
                manager.Pedido.PedNumber,
                manager.Pedido.CodFilial));
                string status = "";
                while (statusPed.Read())
                {
                    status = statusPed["TABKEY4"].ToString();
                }
                // The reader is closed before other commands run, because a connection without
                // MARS allows only one open reader.
                statusPed.Close();
                if (status == "RE" || status == "RP")
                    Item.StatusItem = PadraoItemPendente;
            }

            // Manager validation overrides every status decision above.
            if (m_GerenteValidado)
                Item.StatusItem = PadraoItemLiberado;

            // Brindes takes precedence over Troca when both are set.
            if (Item.Brindes == true)
                Item.Naturezaf = "3";
            else if (Item.Troca == true)
                Item.Naturezaf = "2";
            else
                Item.Naturezaf = "1";

            if (Convert.ToInt32(Item.Servico) == 1)
                Item.ProdServ = "1";
            else
                Item.ProdServ = "2";

            double TotalSusp = Math.Round(double.Parse(Item.TotalItem), 2);
            // ValorSST is the total minus the total reduced by 8%, each rounded to 2 decimals: a
            // total of 100 gives 100 − 92 = 8. "8" is parsed with the English culture.
            double TotalRecal = Math.Round(double.Parse(Item.TotalItem) - ((double.Parse(Item.TotalItem) * double.Parse("8", this.manager.Location.CultureEnglishInfo)) / 100), 2);

            Item.ValorSST = (TotalSusp - TotalRecal).ToString();

            string K7Itens = Item.UpdateAction();
            if (this.Item.ReadOnlyItem)
                K7Itens = K7Itens.Replace("##BROWSE-UPDATE##", PadraoParamItemNegativo);

            this.manager.ManagerLog.CreateLogAlt("\r\nInsert_Item SP_PedidosItens: " + K7Itens);

            // A positive result means the procedure succeeded. Otherwise OrdemItens is moved back
            // by one from the value set earlier.
            int InsertItem = this.manager.Connection.SqlProcedureQuery("SP_PedidosItens", K7Itens);

            if (InsertItem > 0)
            {

                this.manager.ManagerLog.CreateLogAlt("\r\nSP Item executada com sucesso\r\n");
                return true;

            }
            else
            {

                // Volta a ordem
                this.manager.Pedido.OrdemItens = (int.Parse(this.manager.Pedido.OrdemItens) - 1).ToString();
                this.manager.ManagerLog.CreateLogAlt("\r\nErro ao executar SP Item:\r\n");
                return false;

            }

        }

        /// <summary>
        /// These flags are only ever set to true here and are not reset, so they stay on Item for
        /// any later insert that uses the same object.
        /// </summary>
        public bool InsertItem(bool pTroca)
        {

            if (pTroca == true)
                Item.Troca = true;

            return this.InsertItem();

        }

        public bool InsertItem(bool pTroca, bool Brinde)
        {

            if (pTroca == true)
                Item.Troca = true;
            if (Brinde)
                Item.Brindes = true;

            return this.InsertItem();

        }

        /// <summary>
        /// The finally block clears the flag even when InsertItem throws.
        /// </summary>
        internal bool InsertItemGerenteValidado(bool gerenteValidado, bool pTroca)
        {
            m_GerenteValidado = gerenteValidado;
            try
            {
                return this.InsertItem(pTroca);
            }
            finally
            {
                m_GerenteValidado = false;
            }
        }

        /// <summary>
        /// The command is built directly on the shared connection with no transaction, so no
        /// transaction may be pending. The branch comes from the first two characters of
        /// WorkStationID and the order number from the cookie, not from manager.Pedido.
        /// </summary>
        public void CancelItem(int pItem)
        {

            SqlCommand cmdUpdateValue = new SqlCommand();

            cmdUpdateValue.Connection = this.manager.Connection.Connection;
            cmdUpdateValue.CommandText = PadraoComandoItemExclusao;
            cmdUpdateValue.CommandType = CommandType.StoredProcedure;

            cmdUpdateValue.Parameters.Add(manager.Parameter.AddParameterString("@CODFILIAL", this.manager.Connection.WorkStationID.Substring(0, 2)));
            cmdUpdateValue.Parameters.Add(manager.Parameter.AddParameterString("@TABELA", PadraoTabelaPedido));
            cmdUpdateValue.Parameters.Add(manager.Parameter.AddParameterString("@NROPEDIDO", manager.Cookie.GetValue(PadraoNumeroPedido)));
            cmdUpdateValue.Parameters.Add(manager.Parameter.AddParameterString("@ITEM", pItem.ToString()));

            cmdUpdateValue.ExecuteNonQuery();

        }

        public void CancelItemGrippon(int pItem)
        {

            this.manager.Connection.SqlExecute(
                this.manager.CommandsWrite.QueryCancelItem(
                    this.manager.Pedido.CodFilial,
                    this.manager.Pedido.PedNumber,
                    pItem
                )
            );

        }

        /// <summary>
        /// Removes the item given by manager.Pedido.SeqItem, so that value must be set first.
        /// </summary>
        public void RemoveItem()
        {

            this.manager.Connection.SqlExecute(
                this.manager.CommandsWrite.QueryRemoveItem(
                    this.manager.Pedido.CodFilial,
                    this.manager.Pedido.PedNumber,
                    this.manager.Pedido.SeqItem
                )
            );

        }

        public void UpdateItem(
            int pItem,
            double pQtde,
            double pPrice,
            double pDiscountItem
             )
        {

            this.manager.Connection.SqlExecute(
                this.manager.CommandsWrite.QueryUpdateItem(
                    this.manager.Pedido.CodFilial,
                    this.manager.Pedido.PedNumber,
                    pItem,
                    pQtde,
                    pPrice,
                    pDiscountItem
                )
            );

        }

        private bool ItemExist(bool boolTroca)
        {
            return this.ItemExist(boolTroca, false);
        }

        /// <summary>
        /// Looks for an item in the current order with the same product and price, with "P" for
        /// gift items and "N" otherwise. On a hit it copies the promotion data and the item number
        /// from the first row.
        /// </summary>
        private bool ItemExist(bool boolTroca, bool brinde)
        {

            DataTable dt =
                this.manager.Connection.SqlQuery(
                    this.manager.CommandsRead.QueryConsultaItemPromocao(
                        this.manager.Pedido.CodFilial,
                        this.manager.Pedido.Type,
                        this.manager.Pedido.PedNumber,
                        this.Item.ProdutoItem,
                        this.Item.PrecoItem,
                        PadraoValoresPedidos.PADRAO_VALOR_NULO_ZERO,
                        brinde == true ? "P" : "N"
                    )
                );

            if (dt != null && dt.Rows.Count > 0)
            {

                this.Item.ItensPromoItem = dt.Rows[0]["K7_ITENSPROMO"].ToString();
                this.Item.ItemAproveitado = dt.Rows[0]["K7_ITEM"].ToString();
                this.manager.Pedido.OrdemItens = dt.Rows[0]["K7_ITEM"].ToString();
                return true;

            }
            else
            {

                return false;

            }

        }

        /// <summary>
        /// Takes the larger of the next K7_ITEM and the next ZA_ITEM, padded to 4 digits. Maxima of
        /// "0007" and "0010" give "0008" and then "0011", so "0011" is returned. An order with no
        /// items gives "0001".
        /// </summary>
        public string GetNextItem()
        {

            string ItemRec = "0000";
            string Query = this.manager.CommandsRead.QueryRecuperaMaxItemPedido(
                    this.manager.Pedido.CodFilial,
                    this.manager.Pedido.PedNumber
                );

            DataTable dt = this.manager.Connection.SqlQuery(Query);

            // If the query returns several rows, the last row's value is the one kept.
            foreach (DataRow drImp in dt.Rows)
            {

                ItemRec = drImp["K7_ITEM"].ToString();

            }

            ItemRec = (double.Parse(ItemRec) + 1).ToString();

            ItemRec = ItemRec.PadLeft(4, '0');


            Query = this.manager.CommandsRead.QueryRecuperaMaxItemItenacc(
                    this.manager.Pedido.CodFilial,
                    this.manager.Pedido.PedNumber
                );

            dt = this.manager.Connection.SqlQuery(Query);

            foreach (DataRow drImp in dt.Rows)
            {

                string itenaccRec = drImp["ZA_ITEM"].ToString();
                itenaccRec = (double.Parse(itenaccRec) + 1).ToString();
                itenaccRec = itenaccRec.PadLeft(4, '0');

                if (double.Parse(itenaccRec) >= double.Parse(ItemRec))
                    ItemRec = itenaccRec;

            }

            return ItemRec;

        }

        #endregion

    }
}
