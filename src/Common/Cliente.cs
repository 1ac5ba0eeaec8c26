/*
 * Wraps a client's row in typed properties. The string properties return a column as text, and the
 * five discount properties convert their columns to numbers through Fatores.StrToDouble. Only the
 * campaign is held in a field instead of a column, so it starts empty and is set by callers.
 */
using System.Data;
using PelriTro.Data;

namespace PelriTro.Common
{
    /// <summary>
    /// The client that FindClient or FindConsumer found (a row of SA1), with the typed members the
    /// order items read.
    /// </summary>
    public class Cliente : TableControl
    {
        /// <summary>
        /// The only member not read from the row; it stays "" until set, whatever row is loaded.
        /// </summary>
        private string m_CampanhaCli = "";

        public Cliente()
        {
        }

        /// <summary>
        /// Loads the client from a table given by the caller, such as one produced by FindClient or
        /// FindConsumer.
        /// </summary>
        public Cliente(DataTable pTable) : base(pTable)
        {
        }

        public string CampanhaCli
        {
            get { return m_CampanhaCli; }
            set { m_CampanhaCli = value; }
        }

        public string TipoCliente
        {
            get { return GetColumn("A1_TIPO"); }
        }

        public double Desc2Cli1
        {
            // StrToDouble turns a null, DBNull or unparseable A1_DESC1 into 0, so a missing
            // discount reads as none.
            get { return Fatores.StrToDouble(GetColumn("A1_DESC1")); }
        }

        public double Desc2Cli2
        {
            get { return Fatores.StrToDouble(GetColumn("A1_DESC2")); }
        }

        public double Desc2Cli3
        {
            get { return Fatores.StrToDouble(GetColumn("A1_DESC3")); }
        }

        public double Desc2Cli4
        {
            get { return Fatores.StrToDouble(GetColumn("A1_DESC4")); }
        }

        public double Desc2Cli5
        {
            get { return Fatores.StrToDouble(GetColumn("A1_DESC5")); }
        }

        public string RegiaoCli
        {
            get { return GetColumn("A1_REGIAO"); }
        }

        public string VenderCli
        {
            get { return GetColumn("A1_VENDER"); }
        }

        public string DescCli
        {
            get { return GetColumn("A1_DESCCLI"); }
        }

        public string Desconto
        {
            get { return GetColumn("A1_DESCONTO"); }
        }
    }
}
