/*
 * Value converter that turns a bound DateTime into its short date text for display. ConvertBack
 * throws, so it suits only one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonLib
{
    public class CurrencyDateToShortStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or not a DateTime. ToShortDateString
            // formats with the current thread culture, not the culture argument.
            return ((DateTime) value).ToShortDateString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
