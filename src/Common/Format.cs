using System.Globalization;

namespace PelriTro.Common
{
    /// <summary>
    /// How amounts, quantities and branch codes are shown and stored by the order items.
    /// </summary>
    public class Format
    {
        public string FormatMoneyTotal(double pValor)
        {
            return pValor.ToString("0.00");
        }

        public string FormatQuantityTotal(double pValor)
        {
            return pValor.ToString("0.000");
        }

        public string FormatPriceGrid(double pValor)
        {
            return pValor.ToString("#,##0.00");
        }

        public string FormatFilialID(string pCodFilial)
        {
            return pCodFilial.PadLeft(2, '0');
        }
    }

    public class Location
    {
        public CultureInfo CultureEnglishInfo
        {
            get { return CultureInfo.GetCultureInfo("en-US"); }
        }
    }
}
