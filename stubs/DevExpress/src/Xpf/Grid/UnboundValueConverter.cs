// Part of the DevExpress stand-in: shows an unbound column's cell as its grid's CustomUnboundColumnData gives it.
using System;
using System.Globalization;
using System.Windows.Data;

namespace DevExpress.Xpf.Grid
{
	internal class UnboundValueConverter : IValueConverter
	{
		private readonly GridColumn fColumn;

		public UnboundValueConverter(GridColumn column)
		{
			fColumn = column;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return fColumn.Owner?.GetUnboundValue(fColumn, value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
