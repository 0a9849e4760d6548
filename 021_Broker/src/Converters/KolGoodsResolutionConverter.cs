using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Broker.Converters;

/// <summary>
/// Stand-in for box 31's KolGoodsDecimalCountConverter and KolGoodsFormatValueConverter (the quantity editor's
/// decimals and format by the declaration's resolution): the rule per resolution is not in the repository, so the
/// editor keeps its own defaults (two decimals typed, shown with the digits the value has) instead of taking the
/// resolution number itself as its decimal count and format.
/// </summary>
public class KolGoodsResolutionConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return DependencyProperty.UnsetValue;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
