using PelriTro.Data;
using PelriTro.Produtos;
using System.Web;
using System.Runtime.CompilerServices;

namespace PelriTro.Common
{
    public class TotPed
    {
        /// <summary>
        /// The Manager is replaced when Context is set. These totals are not reset when that
        /// happens.
        /// </summary>
        Manager manager;
        private double m_QtdeTotal;
        private double m_ValorTotal;
        private double m_QtdeTroca;
        private double m_ValorTroca;
        private double m_PercForma;
        private double m_ValorDescForma;
        private double m_ValorDescOper;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TotPed(Manager pManager)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void buscaDesconto()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTotPed()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTotPed(bool beldavo)
        {
        }

        public double QtdeTotal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        public double ValorTotal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {  }
        }

        public double PercForma
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        public double ValorDescForma
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        public double PercOper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        public double ValorDescOper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        public double QtdeTroca
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        public double ValorTroca
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        /// <summary>
        /// Read-only and derived rather than stored, so it has no setter to keep in step with the
        /// other totals.
        /// </summary>
        public double ValorTotLiq
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
        }

        public HttpContext Context
        {
            // Each assignment replaces the held Manager with a new one built from the given
            // context. Setting it twice leaves only the second Manager.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { manager = new Manager(value); }
        }
    }
}
