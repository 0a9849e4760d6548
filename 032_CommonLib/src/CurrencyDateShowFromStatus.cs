/*
 * Value converter that ignores its input and always returns Visible, so any element bound through
 * it stays shown. ConvertBack throws, which makes it usable only one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CommonLib
{
    public class CurrencyDateShowFromStatus : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
