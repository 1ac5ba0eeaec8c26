using PelriTro.Data;
using System.Web.Security;
using System.Web;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using System.Net;

namespace PelriTro.Common
{
    public class Cookie
    {
        public static void SetCookie(string pUser, HttpContext pContext)
        {
            HttpCookie myCookie = new HttpCookie("PelriTro");
            ConfiguracaoModel conf = JSonHelper.CookieGetConfig(pUser);
            myCookie.Value = pUser;
            myCookie["IdVendedor"] = (conf.IdVendedor != null) ? conf.IdVendedor.ToString() : "";
            myCookie["Vendedor"] = (conf.NomeVendedor != null) ? conf.NomeVendedor.ToString() : "";
            myCookie["LojaId"] = (conf.LojaId != null) ? conf.LojaId.ToString() : "";
            myCookie["Loja"] = (conf.NomeLoja != null) ? conf.NomeLoja.ToString() : "";
            myCookie["Email"] = conf.Email;

            pContext.Response.SetCookie(myCookie);
        }

        public static string GetCookie(HttpContext pContext)
        {
            string s = pContext.Request.Cookies["PelriTro"] != null ?
                       pContext.Request.Cookies["PelriTro"].Value : "";
            return s;
        }
    }
}
