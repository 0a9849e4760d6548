/*
 * Turns a comment string into a WPF Visibility, so an element bound to an empty comment is hidden
 * and one bound to any real text is shown.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Broker
{
    [ValueConversion(typeof(Visibility), typeof(String))]
    public class CommentVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, or text made only of whitespace such as "  ", collapses the element so it
            // takes no layout space; any other string makes it visible.
            if(value == null || ((string)value).Trim().Length == 0)
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new System.NotImplementedException();
        }

    }
}
