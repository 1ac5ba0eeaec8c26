/*
 * Runs one command-line job against a Manager as a web page would. It first builds an HttpContext
 * with an in-process session, then makes it HttpContext.Current, so that code building its own
 * Manager from the current context finds the same one. The first argument picks the job. "filiais"
 * prints each branch. "pedido" looks up a barcode, opens an order, adds one item with the store's
 * default colour and size, and closes the order. "licenca" asks for a licence update for a store.
 * The exit code is 0 on success, 1 when the product or order is refused, and 2 for usage.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using PelriTro.Common;
using PelriTro.Filiais;
using PelriTro.Produtos;

namespace PelriTro.Example
{
    /// <summary>
    /// Plays a page's part: sets up the web context, builds the Manager against the running
    /// stand-ins and runs the job named on the command line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The request and session objects below are built with no web host, so the
            // application's physical path and its virtual root "/" are set in the AppDomain's data
            // first.
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext context = new HttpContext(new HttpRequest("default.aspx", "http://localhost/default.aspx", ""),
                new HttpResponse(Console.Out));
            // The session is new, times out after 20 minutes and uses cookies and in-process
            // state; Manager.Session reads it through the context.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("example", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // JSonHelper.CookieGetConfig and Updates.AtualizaSQL create their own Manager from
            // HttpContext.Current, so it must be set before they can run.
            HttpContext.Current = context;
            Manager manager = new Manager(context);

            // With no argument the switch receives "", which falls through to the usage text and
            // exit code 2.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "filiais":
                    foreach (Filial filial in new Filiais.Filiais(manager).ListFiliais())
                        Console.WriteLine(filial.CodFilial + " " + filial.Nome + " (" + filial.Uf + ")");
                    return 0;
                case "pedido":
                    Item item = new Item(manager);
                    // The length check comes first, so the barcode lookup never runs with too few
                    // arguments and args[2] is known to exist below.
                    if (args.Length < 3 || !item.GetProdBipado(args[1]))
                    {
                        Console.WriteLine("produto não encontrado");
                        return 1;
                    }
                    // The store parameters COR_PADRAO and TAMANHO_PADRAO give the colour and size
                    // used for the item.
                    item.CorProduto = manager.CoresErr;
                    item.TamProduto = manager.TamsErr;
                    item.GetPrecoProd();
                    item.PrecoItem = "0";
                    item.QuantityItem = args[2];
                    // Because of &&, the item is only inserted into an order that opened, and a
                    // failed open or insert skips CloseOrder.
                    bool ok = manager.Pedido.OpenOrder("") && manager.Pedido.InsertItem(item, false);
                    // The number is read before CloseOrder runs; the item listing below looks the
                    // order up by it.
                    string numero = manager.Pedido.PedNumber;
                    if (!ok || !manager.Pedido.CloseOrder())
                    {
                        Console.WriteLine("pedido recusado: " + manager.mensagemErro);
                        return 1;
                    }
                    Data.TableControl itens = manager.Pedido.GetItens(numero);
                    for (int i = 0; i < itens.RecCount; i++)
                        Console.WriteLine("pedido " + numero + " item " + itens.GetColumn("K7_ITEM", i) + ": " + itens.GetColumn("K7_PRODUTO", i) +
                            " x " + itens.GetColumn("K7_QUANT", i) + " = " + itens.GetColumn("K7_VALOR", i) + " (" + itens.GetColumn("K7_STATUS", i) + ")");
                    return 0;
                case "licenca":
                    // With no store argument, "01" is used. A null reply prints the refusal, but
                    // the exit code is still 0.
                    Console.WriteLine(manager.AutomaticUpdateLicense(args.Length > 1 ? args[1] : "01") ?? "licença recusada");
                    return 0;
                default:
                    Console.WriteLine("uso: Example.exe filiais | pedido <código de barras> <quantidade> | licenca <loja>");
                    return 2;
            }
        }
    }
}
