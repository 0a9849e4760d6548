using System;
using System.Globalization;
using System.Windows.Data;

namespace Broker.Converters;

/// <summary>
/// Inverts a bool both ways (the "No" box of a yes/no pair); other values pass unchanged.
/// </summary>
public class NotConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is bool)
		{
			return !(bool)value;
		}
		return value;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return Convert(value, targetType, parameter, culture);
	}
}
