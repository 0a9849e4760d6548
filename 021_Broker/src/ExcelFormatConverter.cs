/*
 * Supplies two WPF multi-value converters that can be used directly as XAML markup extensions,
 * because ProvideValue returns the converter instance itself. The foreground converter returns
 * black whatever its inputs are. The background converter returns light grey (240,240,240) when
 * its first bound value is zero and white otherwise. Both converters are one-way, so ConvertBack
 * throws NotSupportedException.
 */
namespace Broker {
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Markup;
	using System.Windows.Media;

	/// <summary>
	///  Цвет шрифта
	/// </summary>
	public class ExcelForegroundConverter : MarkupExtension, IMultiValueConverter {

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
			return Brushes.Black;
		}
		
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}

	/// <summary>
	///  Цвет фона
	/// </summary>
	public class ExcelBackgroundConverter : MarkupExtension, IMultiValueConverter {

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

			// White is returned whenever any of the first three bindings has not resolved yet
			// (UnsetValue). Once they resolve, the first two values must be boxed ints, or the
			// casts throw.
			if ((values[0] != DependencyProperty.UnsetValue) && ((values[1] != DependencyProperty.UnsetValue) && (values[2] != DependencyProperty.UnsetValue))) {
				int num1 = (int)values[0];
				int num2 = (int)values[1];
				string s = values[2] as string;

				if (num1 == 0) {
					return ((Brush)new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 240,240,240)));
				}
				return ((Brush)Brushes.White);
			}
			return ((Brush)Brushes.White);
		}
		
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
