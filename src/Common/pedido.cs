using System;
using System.Web;
using PelriTro.Produtos;
using PelriTro.Data;
using PelriTro.Pedidos;
using System.Runtime.CompilerServices;

namespace PelriTro.Common
{
    public class Pedido
    {
        Manager manager;
        string m_PedNumber;
        string m_IdSaler;
        int m_PesquisaEstoqueLoja;
        private ItemPed p_ItemPed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pedido(Manager pManager)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNextPed()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetLastVend()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidaData(int fatorDia)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenOrder(string pBoleta, DateTime? data = null)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenOrder2(string pBoleta, bool impresso)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OpenOrder(DateTime? data = null)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OpenOrder2()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetParamBloqueiaReabertura()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReOpenOrder(LastOrder pOrder, bool cancelarPedido)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableControl GetItens()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableControl GetItens(string orderNumber)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CancelOrder()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetPedQtty()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CancelOrder(string pPedNumber, string gerente)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTotOrder()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateTotOrder(bool zak)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CloseOrder(bool zak)
        {
            return false;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CloseOrder()
        {
            return false;

        }

        public HttpContext Context
        {
            // Each assignment builds a new Manager from the given context and replaces the one
            // held before. Nothing from the earlier Manager carries over.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { manager = new Manager(value); }
        }

        /// <summary>
        /// Plain stored value. PedPositiveNumber reads it, so it must hold a whole number before
        /// that property is read.
        /// </summary>
        public string PedNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_PedNumber; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_PedNumber = value; }
        }

        /// <summary>
        /// Derived from PedNumber on each read; it stores nothing of its own.
        /// </summary>
        public string PedPositiveNumber
        {
            // Parses PedNumber and flips its sign, so "-15" gives "15" and "15" gives "-15".
            // Int32.Parse throws if PedNumber is null, empty or not a whole number. In the default
            // unchecked context, Int32.MinValue negates to itself and stays negative.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (Int32.Parse(PedNumber)*-1).ToString(); }
        }

        public bool OpenedPed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false ; }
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
            return false ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DefaultPayment()
        {

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanOrder()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertItem(Item pItem, bool pTroca)
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertItem(Item pItem, bool pTroca, bool Brinde)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveItem(Item pItem)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateItem(string pItem, double pQtde, double pPrice, double pDiscountItem)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void validPedidoEstoque(string pedNumber, bool checkStockInOrders, bool ExcludeCurrentOrder)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validEstoque(double Qtde, bool ExcludeCurrentOrder)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validEstoque(int Qtde, bool ExcludeCurrentOrder, bool integraNaLoja)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelItem(string pItem)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelItemBeldavo(string pItem)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Item GetProd(string orderItem)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertItemVila(Item pItem, bool pTroca)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateItemVila(string pItem, int pQtde, double pPrice, double pDiscountItem)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validEstoqueVila(int Qtde, bool ExcludeCurrentOrder)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int QtdeEstoqueLoja(string nomeLoja, string produto, string corProduto, string tamProduto)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime RetornaDataPedido(string Pedido)
        {
            return new DateTime();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime RetornaDataPedido()
        {
            return new DateTime();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string TransformaPedidoEmPreVenda()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string TransformaPedidoEmPreVendaDravaDor()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PositivaEstoque(string PedNumber)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string TransformaPedidoEmPreVenda2()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetNextSequencialPreVenda()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InsertItemGerenteValidado(Item pItem, bool gerenteValidado, bool pTroca)
        {
            return false;
        }
    }
}
