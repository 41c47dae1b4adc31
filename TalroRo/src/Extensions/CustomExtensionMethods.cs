using System;
using System.Globalization;

namespace TalroRo.Extensions
{
    public static class CustomExtensionMethods
    {
        /// <summary>
        /// Safely converts a string to decimal number.
        /// CultureInfo.InvariantCulture is default culture for conversion.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>null on conversion error</returns>
        public static decimal? SafeConvertToDecimal(this String value)
        {
            // Null, empty and whitespace-only input all return null without trying to parse.
            if(String.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            try
            {
                // InvariantCulture makes '.' the decimal separator whatever the device's culture.
                // Any parse or overflow exception is caught below and returns null.
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return null;
            }
        }
    }
}
