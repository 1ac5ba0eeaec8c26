using Microsoft.VisualBasic;
using Newtonsoft.Json;

using System.Web;
using System.Runtime.CompilerServices;

namespace PelriTro.Common
{
    public class GoFlashValidation
    {
        Manager manager;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GoFlashValidation(Manager manager)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetToken(Manager manager)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetContrato(Manager manager)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSaldo(string token, string CPF)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string EstornoCreditoCliente(string token, string Pedido)
        {
                return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SetResgate(string token, string CPF, string Pedido, string Valor, string ValorVenda)
        {
                return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ClienteFidelidade GetCliente(string codigocliente)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SendCliente(ClienteFidelidade cliente)
        {
            return null;
        }
    }
}
