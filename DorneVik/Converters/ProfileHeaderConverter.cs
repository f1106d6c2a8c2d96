/*
 * Joins five bound values into a single comma-separated profile header line, with the second value
 * marked in years.
 */
using Microsoft.Maui.Controls;
using System;
using System.Globalization;

namespace DorneVik.Converters
{
	public class ProfileHeaderConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null || values.Length == 0)
			{
				return string.Empty;
			}
			// Only the first five values are read. For example, 30 as the second value shows as
			// "30 Yrs", and the result ends with a space.
			return string.Format("{0}, {1} Yrs, {2}, {3}, {4} ", values[0], values[1], values[2], values[3], values[4]);
		}
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
