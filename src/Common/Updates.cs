using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Web;
using PelriTro.Data;

namespace PelriTro.Common
{
    /// <summary>
    /// Applies the database updates shipped in the Updates folder next to the application's
    /// binaries: each file N.sql whose number is above the VERSAO_SQL parameter, in order.
    /// </summary>
    public class Updates
    {
        public bool AtualizaSQL()
        {
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updates");
            if (!Directory.Exists(pasta))
                return false;

            Manager manager = new Manager(HttpContext.Current);
            int versao = (int)Fatores.StrToDouble(manager.GetValue(ManagerSql.GetSqlParamns, "VERSAO_SQL", "val_param"));
            bool atualizou = false;
            int numero = 0;
            foreach (string arquivo in Directory.GetFiles(pasta, "*.sql")
                .Where(f => int.TryParse(Path.GetFileNameWithoutExtension(f), out numero) && numero > versao)
                .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))))
            {
                manager.RunNonQuery(File.ReadAllText(arquivo));
                manager.RunNonQuery(ManagerSql.UpdateParam, new ArrayList { "VERSAO_SQL", Path.GetFileNameWithoutExtension(arquivo) });
                atualizou = true;
            }
            manager.DataConnection.Close();
            return atualizou;
        }
    }
}
