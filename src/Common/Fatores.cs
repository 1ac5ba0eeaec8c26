/*
 * Rounding and lenient conversions for prices and payments. The converters return 0, or
 * DateTime.MinValue for dates, when input is missing or unparseable, instead of throwing. nRound
 * rounds midpoints away from zero, while the two NumberPattern extensions use Math.Round's default
 * rounding.
 */
using System;
using System.Globalization;

namespace PelriTro.Common
{
    /// <summary>
    /// Numeric factors and safe conversions used by prices and payments.
    /// </summary>
    public static class Fatores
    {
        public enum RoundStyle
        {
            Best,
            Currency
        }

        public static double nRound(double value, RoundStyle style)
        {
            // Currency keeps 2 decimals and Best keeps 4; a midpoint goes away from zero, so 0.125
            // becomes 0.13.
            return Math.Round(value, style == RoundStyle.Currency ? 2 : 4, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The factor left after a financial discount of value out of pBase (10 of 100 gives 0.9).
        /// </summary>
        public static double DescFinanceiro(double value, int pBase)
        {
            // Both operands are doubles, so a pBase of 0 gives infinity or NaN instead of an
            // exception.
            return (pBase - value) / pBase;
        }

        public static double StrToDouble(object value)
        {
            double result;
            if (value == null || value == DBNull.Value)
                return 0;
            // Numbers and other convertibles are converted with the invariant culture, while
            // strings are parsed in the current culture, so "1,5" reads as 1.5 under a
            // comma-decimal culture.
            if (value is IConvertible && !(value is string))
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out result) ? result : 0;
        }

        public static string formataNumeros(int number, int digits)
        {
            // Pads only; 7 with 3 digits gives "007", and 1234 with 2 digits stays "1234".
            return number.ToString().PadLeft(digits, '0');
        }

        public static int mySafeInt32(object value)
        {
            int result;
            return value != null && int.TryParse(value.ToString(), out result) ? result : 0;
        }

        public static DateTime mySafeConvDataSql(object value)
        {
            if (value is DateTime)
                return (DateTime)value;
            DateTime result;
            return value != null && DateTime.TryParse(value.ToString(), out result) ? result : DateTime.MinValue;
        }
    }

    public static class NumberPattern
    {
        public static double convertToNumberPattern(this string value)
        {
            // Math.Round without a mode rounds midpoints to even, so 0.125 gives 0.12 here but
            // 0.13 through nRound.
            return Math.Round(Fatores.StrToDouble(value), 2);
        }

        public static double convertToNumberPattern(this double value)
        {
            return Math.Round(value, 2);
        }
    }
}
