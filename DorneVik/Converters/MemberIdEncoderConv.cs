using Microsoft.Maui.Controls;
using System;
using System.Globalization;
using DorneVik.Helpers;

namespace DorneVik.Converters
{
    /// <summary>
    /// Binds a numeric member id such as "TA123" and shows the letter-coded form "TABCD".
    /// </summary>
    class MemberIdEncoderConv : IValueConverter
    {
        #region Interface Methods  
        /// <summary>  
        /// Converts a numeric member id into its letter-coded form.  
        /// </summary>  
        /// <param name="value">A memberid string</param>  
        /// <param name="targetType"></param>  
        /// <param name="parameter"></param>  
        /// <param name="culture"></param>  
        /// <returns>Encoded memberid</returns>  
        public object Convert(object value, Type targetType,object parameter, CultureInfo culture)
        {
            // Only non-empty strings are encoded; any other value, including non-string ids, is
            // shown unchanged.
            if (value != null && !string.IsNullOrEmpty(value as string))
            {
                return MemberIdEncoderDecoder.MemberIdToString(value as string);
            }
            else
                return value;
        }

        public object ConvertBack(object value, Type targetType,object parameter,CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
