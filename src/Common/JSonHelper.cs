using System.Collections.Generic;
using System.Data;
using System.Web;
using Newtonsoft.Json;
using PelriTro.Data;

namespace PelriTro.Common
{
    /// <summary>
    /// The seller and store of a login, as the cookie keeps them.
    /// </summary>
    public class ConfiguracaoModel
    {
        [JsonProperty("codigo_vendedor")]
        public string IdVendedor { get; set; }

        [JsonProperty("vendedor")]
        public string NomeVendedor { get; set; }

        [JsonProperty("codigo_loja")]
        public string LojaId { get; set; }

        [JsonProperty("loja")]
        public string NomeLoja { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }

    public static class JSonHelper
    {
        /// <summary>
        /// Reads the login's row and maps it, through its JSON form, onto a ConfiguracaoModel; an
        /// unknown login gives an empty one.
        /// </summary>
        public static ConfiguracaoModel CookieGetConfig(string user)
        {
            Manager manager = new Manager(HttpContext.Current);
            DataTable dt = manager.GetDataTable(ManagerSql.GetStoredUser(user));
            manager.DataConnection.Close();

            List<ConfiguracaoModel> lista = JsonConvert.DeserializeObject<List<ConfiguracaoModel>>(JsonConvert.SerializeObject(dt));
            return lista.Count > 0 ? lista[0] : new ConfiguracaoModel();
        }
    }
}
