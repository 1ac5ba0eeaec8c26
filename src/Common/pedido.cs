/*
 * Runs one open sales order. OpenOrder inserts a header under the next number, item calls go
 * through a shared ItemPed after a stock check, and CloseOrder, CancelOrder or
 * TransformaPedidoEmPreVenda finish the order. m_PedNumber is the shared state: OpenedPed tests
 * it, every query is keyed on it plus CodFilial, and CleanOrder empties it along with its cookie
 * copy. Stock follows status: closing passes -1 to MovimentaEstoque, while cancelling or reopening
 * a closed ("F") order passes 1.
 */
using System;
using System.Web;
using PelriTro.Produtos;
using PelriTro.Data;
using PelriTro.Pedidos;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Data;
using PelriTro.CRMBonus;

namespace PelriTro.Common
{
    public class Pedido
    {
        Manager manager;
        /// <summary>
        /// Six-digit, zero-padded order number; empty while no order is open.
        /// </summary>
        string m_PedNumber;
        /// <summary>
        /// Seller code, set by GetLastVend or IdSaler; OpenOrder falls back to the terminal's
        /// seller when it is empty.
        /// </summary>
        string m_IdSaler;
        int m_PesquisaEstoqueLoja;
        private ItemPed m_ItemPed;
        /// <summary>
        /// Count of items already in the order, kept as text. ReOpenOrder sets it to the next item
        /// number minus one, so a next item of "4" gives "3".
        /// </summary>
        private string m_OrdemItens = "0";
        private string m_CodCli = "";
        /// <summary>
        /// Operation code, taken from the terminal on open or from the part after the underscore on
        /// reopen.
        /// </summary>
        private string m_TipoOperaPed = "";
        /// <summary>
        /// Order type, "V" until ReOpenOrder takes the part before the underscore.
        /// </summary>
        private string m_Type = "V";
        private string m_SeqItem;
        /// <summary>
        /// Set only by the public OpenOrder overloads; CleanOrder clears it together with
        /// m_Impresso.
        /// </summary>
        private string m_Boleta;
        private bool m_Impresso;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pedido(Manager pManager)
        {
            manager = pManager;
            // One ItemPed serves every item call, and each call sets its Item before acting.
            m_ItemPed = new ItemPed(pManager);
            m_PedNumber = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetNextPedNumber()
        {
            // The first cell is padded to six digits, so 42 becomes "000042" and a longer value is
            // kept whole. The query must return a row.
            return manager.GetDataTable(ManagerSql.GetNextPedido, new ArrayList { CodFilial }).Rows[0][0].ToString().PadLeft(6, '0');
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetLastVend()
        {
            // False when the store has no last seller or it is empty; m_IdSaler is only replaced
            // when a row exists.
            DataTable dt = manager.GetDataTable(ManagerSql.GetUltimoVendedor, new ArrayList { CodFilial });
            if (dt.Rows.Count == 0)
                return false;
            m_IdSaler = dt.Rows[0][0].ToString();
            return m_IdSaler != "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidaData(int fatorDia)
        {
            // A negative fatorDia means a date before today, such as -1 for yesterday. It is
            // refused only when BLOQUEIA_PEDIDO_RETROATIVO is exactly "S".
            return fatorDia >= 0 || manager.Terminal.GetSQLParam("BLOQUEIA_PEDIDO_RETROATIVO") != "S";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenOrder(string pBoleta, DateTime? data = null)
        {
            m_Boleta = pBoleta;
            return OpenOrder(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenOrder2(string pBoleta, bool impresso)
        {
            m_Boleta = pBoleta;
            m_Impresso = impresso;
            return OpenOrder2();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OpenOrder(DateTime? data = null)
        {
            DateTime dataPedido = data ?? DateTime.Now;
            // Only whole days count, so any time earlier today still gives 0.
            if (!ValidaData((dataPedido.Date - DateTime.Today).Days))
                return false;
            // With no client chosen, the consumer lookup is tried. It also replaces
            // Manager.Cliente, which the following lines read.
            if (manager.Cliente.GetColumn("A1_COD") == "" && !manager.FindConsumer())
                return false;
            if (string.IsNullOrEmpty(m_IdSaler))
                m_IdSaler = manager.Terminal.CodVendedor;

            m_PedNumber = GetNextPedNumber();
            m_CodCli = manager.Cliente.GetColumn("A1_COD") + manager.Cliente.GetColumn("A1_LOJA");
            m_TipoOperaPed = manager.Terminal.CodOperacao;
            // Exactly one inserted row counts as success; anything else empties the number so
            // OpenedPed stays false.
            if (manager.RunNonQuery(ManagerSql.InsertPedido, new ArrayList { CodFilial, m_PedNumber, dataPedido,
                manager.Cliente.GetColumn("A1_COD"), manager.Cliente.GetColumn("A1_LOJA"), manager.Cliente.GetColumn("A1_NOME"),
                m_IdSaler, m_Type, m_TipoOperaPed, m_Boleta, m_Impresso ? 1 : 0, DefaultPayment() }) != 1)
            {
                m_PedNumber = "";
                return false;
            }
            m_OrdemItens = "0";
            // The number is also kept in a cookie under ItemPed.PadraoNumeroPedido, which
            // CleanOrder writes empty.
            manager.Cookie.SetValue(ItemPed.PadraoNumeroPedido, m_PedNumber);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OpenOrder2()
        {
            // The result is not checked. If no last seller is found, m_IdSaler keeps its value,
            // and OpenOrder takes the terminal seller when it is empty.
            GetLastVend();
            return OpenOrder((DateTime?)null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetParamBloqueiaReabertura()
        {
            // Reopening is blocked unless the parameter is exactly "N", so an empty or other value
            // blocks it.
            return manager.Terminal.GetSQLParam("BLOQUEIA_REABERTURA") != "N";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReOpenOrder(LastOrder pOrder, bool cancelarPedido)
        {
            if (GetParamBloqueiaReabertura())
                return;
            // With cancelarPedido set, an order already open here is cancelled before pOrder
            // overwrites its state.
            if (cancelarPedido && OpenedPed)
                CancelOrder();

            // Operation must join type and operation with an underscore; "V_01" gives type "V" and
            // operation "01", and a value without an underscore makes operacao[1] throw.
            string[] operacao = pOrder.Operation.Split('_');
            m_PedNumber = pOrder.PedNumber;
            m_CodCli = pOrder.PedCodCli;
            m_Type = operacao[0];
            m_TipoOperaPed = operacao[1];
            m_IdSaler = pOrder.SalerId;
            DataTable dt = manager.GetDataTable(ManagerSql.GetPedido, new ArrayList { CodFilial, m_PedNumber });
            // A closed order already took its stock out, so the stock is put back before the
            // status returns to "A"; CloseOrder takes it out again.
            if (dt.Rows.Count > 0 && dt.Rows[0]["ZB1_STATUS"].ToString() == "F")
                PositivaEstoque(m_PedNumber);
            // The order's own client is loaded only when none is chosen, so an existing choice is
            // kept.
            if (dt.Rows.Count > 0 && manager.Cliente.GetColumn("A1_COD") == "")
                manager.Cliente = new Cliente(manager.GetDataTable(ManagerSql.GetClienteLoja, new ArrayList { dt.Rows[0]["ZB1_CLIENTE"], dt.Rows[0]["ZB1_LOJA"] }));
            manager.RunNonQuery(ManagerSql.UpdateStatusPedido, new ArrayList { CodFilial, m_PedNumber, "A" });
            // int.Parse requires GetNextItem to return a number.
            m_OrdemItens = (int.Parse(m_ItemPed.GetNextItem()) - 1).ToString();
            manager.Cookie.SetValue(ItemPed.PadraoNumeroPedido, m_PedNumber);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableControl GetItens()
        {
            return GetItens(m_PedNumber);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableControl GetItens(string orderNumber)
        {
            return new TableControl(manager.GetDataTable(ManagerSql.GetItensPedido, new ArrayList { CodFilial, orderNumber }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CancelOrder()
        {
            if (!OpenedPed)
                return false;
            // The manager argument is null here, unlike in the two-argument overload. Local state
            // is cleared whether or not a row changed.
            bool cancelado = manager.RunNonQuery(ManagerSql.CancelaPedido, new ArrayList { CodFilial, m_PedNumber, null }) > 0;
            CleanOrder();
            return cancelado;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetPedQtty()
        {
            return GetItens().RecCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CancelOrder(string pPedNumber, string gerente)
        {
            // The status is read before cancelling because the stock return depends on whether the
            // order was closed. A missing order, or a cancel that changes no row, returns false
            // without touching stock.
            DataTable dt = manager.GetDataTable(ManagerSql.GetPedido, new ArrayList { CodFilial, pPedNumber });
            if (dt.Rows.Count == 0 || manager.RunNonQuery(ManagerSql.CancelaPedido, new ArrayList { CodFilial, pPedNumber, gerente }) <= 0)
                return false;
            if (dt.Rows[0]["ZB1_STATUS"].ToString() == "F")
                PositivaEstoque(pPedNumber);
            // Only the order held here is forgotten; cancelling another order leaves the open one
            // as it was.
            if (pPedNumber == m_PedNumber)
            {
                CleanOrder();
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTotOrder()
        {
            UpdateTotOrder(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTotOrder(bool zak)
        {
            // A fresh TotPed reads the totals from the database, and both discount amounts are
            // stored as one sum.
            TotPed tot = new TotPed(manager);
            tot.SetTotPed(zak);
            manager.RunNonQuery(ManagerSql.UpdateTotPedido, new ArrayList { CodFilial, m_PedNumber, tot.QtdeTotal, tot.ValorTotal,
                tot.QtdeTroca, tot.ValorTroca, tot.ValorDescForma + tot.ValorDescOper });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CloseOrder(bool zak)
        {
            if (!OpenedPed)
                return false;
            // resultado is cleared first so an ERR left by an earlier call does not block this
            // close. validPedidoEstoque sets ERR again, with code "11", if any line is short.
            manager.resultado = "";
            validPedidoEstoque(m_PedNumber, true, true);
            if (manager.resultado == "ERR")
                return false;

            // The steps run in this order because each uses m_PedNumber, which CleanOrder empties
            // last. Stock leaves through the -1 movement after the status becomes F.
            UpdateTotOrder(zak);
            manager.RunNonQuery(ManagerSql.UpdateStatusPedido, new ArrayList { CodFilial, m_PedNumber, "F" });
            manager.RunNonQuery(ManagerSql.MovimentaEstoque, new ArrayList { CodFilial, m_PedNumber, -1 });
            CleanOrder();
            return true;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CloseOrder()
        {
            return CloseOrder(false);

        }

        public HttpContext Context
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { manager = new Manager(value); }
        }

        public string PedNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_PedNumber; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_PedNumber = value; }
        }

        public string PedPositiveNumber
        {
            // Parses and negates the number, so "000123" gives "-123"; an empty number makes
            // Int32.Parse throw FormatException.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (Int32.Parse(PedNumber)*-1).ToString(); }
        }

        public bool OpenedPed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return !string.IsNullOrEmpty(m_PedNumber) && m_PedNumber.TrimStart('0') != ""; }
        }

        public string IdSaler
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_IdSaler; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_IdSaler = value;
            }
        }

        public int PesquisaEstoqueLoja
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_PesquisaEstoqueLoja; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_PesquisaEstoqueLoja = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenOrderSaler()
        {
            // Opens only when a seller is already set, so OpenOrder's terminal fallback is not
            // reached from here.
            return !string.IsNullOrEmpty(m_IdSaler) && OpenOrder((DateTime?)null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DefaultPayment()
        {
            return manager.Terminal.GetSQLParam("CONDICAO_PAGAMENTO_PADRAO");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanOrder()
        {
            // Clears the number, item count, cookie, boleta and printed flag. Seller, type,
            // operation and Manager.Cliente carry over into the next order.
            m_PedNumber = "";
            m_OrdemItens = "0";
            m_CodCli = "";
            manager.Cookie.SetValue(ItemPed.PadraoNumeroPedido, "");
            m_Boleta = null;
            m_Impresso = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertItem(Item pItem, bool pTroca)
        {
            return InsertItem(pItem, pTroca, false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertItem(Item pItem, bool pTroca, bool Brinde)
        {
            m_ItemPed.Item = pItem;
            // The item is set on the shared ItemPed first because validEstoque reads it from
            // there. Exchanges skip the stock check.
            if (!pTroca && !validEstoque(double.Parse(pItem.QuantityItem), false))
                return false;
            return m_ItemPed.InsertItem(pTroca, Brinde);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveItem(Item pItem)
        {
            // Keeps the removed item's sequence, which SeqItem exposes.
            m_SeqItem = pItem.ItemItem;
            m_ItemPed.RemoveItem();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateItem(string pItem, double pQtde, double pPrice, double pDiscountItem)
        {
            m_ItemPed.Item = GetProd(pItem);
            // The item is reloaded from its order row. If that row is missing, nothing is updated
            // and no error is set. The current order number is passed as the order to exclude from
            // the reserved count.
            if (m_ItemPed.Item != null && validEstoque(pQtde, true))
                m_ItemPed.UpdateItem(int.Parse(pItem), pQtde, pPrice, pDiscountItem);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void validPedidoEstoque(string pedNumber, bool checkStockInOrders, bool ExcludeCurrentOrder)
        {
            // Checking is on unless BLOQUEIA_ESTOQUE is exactly "N". Every line is checked without
            // stopping, so one short line sets ERR and later lines that pass do not clear it.
            if (manager.Terminal.GetSQLParam("BLOQUEIA_ESTOQUE") == "N")
                return;
            foreach (DataRow dr in GetItens(pedNumber).DataTable.Rows)
            {
                // Exchange lines (natureza 2) take no stock and are skipped.
                if (dr["K7_NATUREZA"].ToString() == "2")
                    continue;
                double disponivel = QtdeEstoqueLoja(CodFilial, dr["K7_PRODUTO"].ToString(), dr["K7_COR"].ToString(), dr["K7_TAM"].ToString());
                if (checkStockInOrders)
                    disponivel -= Reservado(dr["K7_PRODUTO"], dr["K7_COR"], dr["K7_TAM"], ExcludeCurrentOrder ? pedNumber : "");
                if (Fatores.StrToDouble(dr["K7_QUANT"]) > disponivel)
                {
                    manager.resultado = "ERR";
                    manager.mensagemErro = "11";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validEstoque(double Qtde, bool ExcludeCurrentOrder)
        {
            if (manager.Terminal.GetSQLParam("BLOQUEIA_ESTOQUE") == "N")
                return true;
            Item item = m_ItemPed.Item;
            // Available stock is store stock minus reserved. With stock 5 and 3 reserved, 2
            // remain: a quantity of 2 passes, while 3 sets ERR with code "11" and returns false.
            double disponivel = QtdeEstoqueLoja(CodFilial, item.Produto, item.CorProduto, item.TamProduto) -
                Reservado(item.Produto, item.CorProduto, item.TamProduto, ExcludeCurrentOrder ? m_PedNumber : "");
            if (Qtde <= disponivel)
                return true;
            manager.resultado = "ERR";
            manager.mensagemErro = "11";
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validEstoque(int Qtde, bool ExcludeCurrentOrder, bool integraNaLoja)
        {
            // With integraNaLoja false the check is skipped; validEstoqueVila always passes true.
            return !integraNaLoja || validEstoque(Qtde, ExcludeCurrentOrder);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelItem(string pItem)
        {
            // int.Parse throws when the item number is not numeric.
            m_ItemPed.CancelItem(int.Parse(pItem));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelItemBeldavo(string pItem)
        {
            m_ItemPed.CancelItemGrippon(int.Parse(pItem));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Item GetProd(string orderItem)
        {
            DataTable dt = manager.GetDataTable(ManagerSql.GetItemPedido, new ArrayList { CodFilial, m_PedNumber, orderItem });
            if (dt.Rows.Count == 0)
                return null;
            Item item = new Item(manager);
            item.Produto = dt.Rows[0]["K7_PRODUTO"].ToString();
            item.CorProduto = dt.Rows[0]["K7_COR"].ToString();
            item.TamProduto = dt.Rows[0]["K7_TAM"].ToString();
            item.ItemItem = dt.Rows[0]["K7_ITEM"].ToString();
            item.QuantityItem = dt.Rows[0]["K7_QUANT"].ToString();
            item.PrecoItem = dt.Rows[0]["K7_PRCVEN"].ToString();
            return item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertItemVila(Item pItem, bool pTroca)
        {
            m_ItemPed.Item = pItem;
            // The quantity is truncated for the stock check, so "2.9" is checked as 2 while the
            // item keeps its own text; parsing follows the current culture.
            if (!pTroca && !validEstoqueVila((int)double.Parse(pItem.QuantityItem), false))
                return false;
            return m_ItemPed.InsertItem(pTroca);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateItemVila(string pItem, int pQtde, double pPrice, double pDiscountItem)
        {
            m_ItemPed.Item = GetProd(pItem);
            if (m_ItemPed.Item != null && validEstoqueVila(pQtde, true))
                m_ItemPed.UpdateItem(int.Parse(pItem), pQtde, pPrice, pDiscountItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validEstoqueVila(int Qtde, bool ExcludeCurrentOrder)
        {
            return validEstoque(Qtde, ExcludeCurrentOrder, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int QtdeEstoqueLoja(string nomeLoja, string produto, string corProduto, string tamProduto)
        {
            // Stock is truncated to a whole number, so 4.5 gives 4. The query must return a row.
            return (int)Fatores.StrToDouble(manager.GetDataTable(ManagerSql.GetEstoque,
                new ArrayList { nomeLoja, produto, corProduto, tamProduto }).Rows[0][0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime RetornaDataPedido(string Pedido)
        {
            DataTable dt = manager.GetDataTable(ManagerSql.GetDataPedido, new ArrayList { Pedido });
            // With no row, null is passed on, and the result is whatever mySafeConvDataSql returns
            // for it.
            return Fatores.mySafeConvDataSql(dt.Rows.Count > 0 ? dt.Rows[0][0] : null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime RetornaDataPedido()
        {
            return RetornaDataPedido(m_PedNumber);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string TransformaPedidoEmPreVenda()
        {
            if (!OpenedPed)
                return null;
            UpdateTotOrder();
            // Totals are refreshed before the pre-sale record is written, and the order state is
            // cleared afterwards, so the returned number is what the caller keeps. Null means no
            // order was open.
            string numero = GetNextSequencialPreVenda();
            manager.RunNonQuery(ManagerSql.InsertPreVenda, new ArrayList { CodFilial, m_PedNumber, numero });
            CleanOrder();
            return numero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string TransformaPedidoEmPreVendaDravaDor()
        {
            return TransformaPedidoEmPreVenda();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PositivaEstoque(string PedNumber)
        {
            // A movement of 1 returns stock; CloseOrder passes -1.
            manager.RunNonQuery(ManagerSql.MovimentaEstoque, new ArrayList { CodFilial, PedNumber, 1 });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string TransformaPedidoEmPreVenda2()
        {
            return TransformaPedidoEmPreVenda();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetNextSequencialPreVenda()
        {
            // Padded to six digits like order numbers; the query must return a row.
            return manager.GetDataTable(ManagerSql.GetNextPreVenda).Rows[0][0].ToString().PadLeft(6, '0');
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertItemGerenteValidado(Item pItem, bool gerenteValidado, bool pTroca)
        {
            m_ItemPed.Item = pItem;
            return m_ItemPed.InsertItemGerenteValidado(gerenteValidado, pTroca);
        }

        /// <summary>
        /// The cost of a product, read by Item's cost lookup from the cost price table.
        /// </summary>
        public double GetCusto(string codCli, string produto, string filial)
        {
            Item item = new Item(manager);
            item.ClearItem();
            item.Produto = produto;
            item.CorProduto = manager.CoresErr;
            item.GetCustoProd();
            return item.CustoProduto;
        }

        private double Reservado(object produto, object cor, object tam, string excluir)
        {
            // The first cell of the reserved-quantity query is read, so the query must return a
            // row.
            return Fatores.StrToDouble(manager.GetDataTable(ManagerSql.GetReservado,
                new ArrayList { CodFilial, produto, cor, tam, excluir }).Rows[0][0]);
        }

        public DocTransClass GetDocTransClassReadOnly(bool pMontaDoc)
        {
            DocTransClass doc = new DocTransClass();
            if (pMontaDoc)
            {
                // The number comes from manager.Pedido, the instance the Manager holds, and FILIAL
                // from this instance's store code. With pMontaDoc false an empty document is
                // returned.
                doc.PEDIDO = manager.Pedido.PedNumber;
                doc.FILIAL = CodFilial;
            }
            return doc;
        }

        public string Primeironumerodisponivel
        {
            // Runs the next-number query on every read.
            get { return GetNextPedNumber(); }
        }

        public string CodFilial
        {
            // The store code is the first two characters of WorkStationID, so "01CX3" gives "01";
            // a shorter value makes Substring throw.
            get { return manager.Connection.WorkStationID.Substring(0, 2); }
        }

        public string OrdemItens
        {
            get { return m_OrdemItens; }
            set { m_OrdemItens = value; }
        }

        public string CodCli
        {
            get { return m_CodCli; }
        }

        public string TipoOperaPed
        {
            get { return m_TipoOperaPed; }
        }

        public string Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public string SeqItem
        {
            get { return m_SeqItem; }
        }
    }
}
