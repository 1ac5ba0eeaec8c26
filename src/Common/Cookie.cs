/*
 * Reads and writes the application cookie. The static pair stores the user as the cookie's unkeyed
 * value together with seller and store subkeys, and reads that unkeyed value back. An instance
 * wraps one request context for reading and writing single keys.
 */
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
        private HttpContext m_Context;

        public Cookie(HttpContext pContext)
        {
            m_Context = pContext;
        }

        /// <summary>
        /// Builds a new cookie that replaces any earlier one on the response. The user goes in as
        /// the unkeyed value, null seller or store fields become "", and Email is copied as it is.
        /// </summary>
        public static void SetCookie(string pUser, HttpContext pContext)
        {
            HttpCookie myCookie = new HttpCookie("PelriTro");
            ConfiguracaoModel conf = JSonHelper.CookieGetConfig(pUser);
            myCookie.Value = pUser;
            myCookie["IdVendedor"] = (conf.IdVendedor != null) ? conf.IdVendedor : "";
            myCookie["Vendedor"] = (conf.NomeVendedor != null) ? conf.NomeVendedor : "";
            myCookie["LojaId"] = (conf.LojaId != null) ? conf.LojaId : "";
            myCookie["Loja"] = (conf.NomeLoja != null) ? conf.NomeLoja : "";
            myCookie["Email"] = conf.Email;

            pContext.Response.SetCookie(myCookie);
        }

        public static string GetCookie(HttpContext pContext)
        {
            // Values[null] is the unkeyed part set from pUser in SetCookie, so subkeys stay out of
            // the result; a missing cookie gives "".
            string s = pContext.Request.Cookies["PelriTro"] != null ?
                       pContext.Request.Cookies["PelriTro"].Values[null] : "";
            return s;
        }

        /// <summary>
        /// A value kept in the PelriTro cookie; "" when there is none.
        /// </summary>
        public string GetValue(string pKey)
        {
            HttpCookie cookie = m_Context.Request.Cookies["PelriTro"];
            return cookie != null && cookie[pKey] != null ? cookie[pKey] : "";
        }

        /// <summary>
        /// Keeps a value in the PelriTro cookie, for this request and the ones after it.
        /// </summary>
        public void SetValue(string pKey, string pValue)
        {
            HttpCookie cookie = m_Context.Request.Cookies["PelriTro"];
            if (cookie == null)
            {
                cookie = new HttpCookie("PelriTro");
                m_Context.Request.Cookies.Add(cookie);
            }
            cookie[pKey] = pValue;
            m_Context.Response.SetCookie(cookie);
        }
    }
}
