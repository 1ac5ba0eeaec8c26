using System;
using System.IO;

namespace PelriTro.Common
{
    /// <summary>
    /// Appends the order items' trace to PelriTro.log, next to the application's binaries.
    /// </summary>
    public class ManagerLog
    {
        public void CreateLogAlt(string pTexto)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PelriTro.log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + pTexto + Environment.NewLine);
        }
    }

    /// <summary>
    /// Which route the order items take: the promotion route when the store's parameter
    /// PROCESSO_PROMOCAO is "S", else the default one.
    /// </summary>
    public class ManagerPath
    {
        private Manager manager;

        public ManagerPath(Manager pManager)
        {
            manager = pManager;
        }

        public int RouteDefaultProcess()
        {
            return manager.Terminal.GetSQLParam("PROCESSO_PROMOCAO") == "S"
                ? PelriTro.Pedidos.ItemPed.PadraoCaminhoPromocao
                : PelriTro.Pedidos.ItemPed.PadraoCaminhoPadrao;
        }
    }
}
