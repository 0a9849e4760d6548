/*
 * Value converter that picks a row background from a CurrencyInfo rate status: pink for outdated
 * rates and yellow for manually entered ones. Anything else, including null or non-CurrencyInfo
 * input, gets white. ConvertBack throws, so it only works in one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace CommonLib
{
    public class CurrencyInfoToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Brushes.White;
            // The exact type comparison means an instance of a class derived from CurrencyInfo
            // also falls back to white.
            if (value.GetType() != typeof (BrokerDataClasses.CurrencyInfo))
                return Brushes.White;

            switch (((BrokerDataClasses.CurrencyInfo) value).Status)
            {
                case BrokerDataClasses.CurrencyInfo.RateType.MAIN:
                    return Brushes.White;
                case BrokerDataClasses.CurrencyInfo.RateType.OUTDATED:
                    return Brushes.Pink;
                case BrokerDataClasses.CurrencyInfo.RateType.Manual:
                    return Brushes.Yellow;
                default:
                    return Brushes.White;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
