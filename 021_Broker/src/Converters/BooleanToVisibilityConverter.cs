using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Broker.Converters;

/// <summary>
/// Shows a flag as a visibility: true gives True (Visible by default), false gives False (Collapsed by default).
/// </summary>
public class BooleanToVisibilityConverter : IValueConverter
{
	public Visibility True { get; set; } = Visibility.Visible;

	public Visibility False { get; set; } = Visibility.Collapsed;

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return value is bool flag && flag ? True : False;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return value is Visibility visibility && visibility == True;
	}
}
