/*
 * Converts an integer, such as a collection count, to true when it is above zero and to false for
 * zero or less. Any other value returns Binding.DoNothing, which leaves the binding target
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Broker.Converters;

public class CollectionEmptyToBoolConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is int)
		{
			if ((int)value > 0)
			{
				return true;
			}
			return false;
		}
		return Binding.DoNothing;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
