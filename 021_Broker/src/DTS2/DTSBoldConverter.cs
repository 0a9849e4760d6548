/*
 * Chooses the font weight for a DevExpress grid cell from three bound values: a row number, the
 * column's visible index and the GoodsCustomsCostType held in the column's Tag. The row's
 * MethodNumberCode selects which visible indexes are shown DemiBold, and code "6" follows its
 * BaseMethodNumberCode instead. Row 0 is also bold, and every other case is Normal. ProvideValue
 * returns the converter itself, so XAML can use it directly as a markup extension, and conversion
 * back is not supported.
 */
using System;
using DevExpress.Xpf.Grid;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using System.Windows;
using BrokerDataClasses.DTS2;

namespace Broker.DTS2
{
	public class DTSBoldConverter : MarkupExtension, IMultiValueConverter
	{
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}

		#region IMultiValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// If any of the three bound values is still unset, none of the rules apply and the
			// result is Normal.
			if ((values[0] != DependencyProperty.UnsetValue) && (values[1] != DependencyProperty.UnsetValue) && (values[2] != DependencyProperty.UnsetValue))
			{
				int rowNumber = (int)values[0];
				int visibleIndex = (int)values[1];

				GridColumn column = values[2] as GridColumn;
				// The Tag must hold a GoodsCustomsCostType or be null, because this explicit cast
				// throws for any other type.
				GoodsCustomsCostType rowData = column != null ? (GoodsCustomsCostType)column.Tag : null;

				if (rowData != null)
				{
					// For example, a row with MethodNumberCode "6" and BaseMethodNumberCode "3"
					// matches here, so visible index 14 is bold and index 5 is not.
					if ((rowData.MethodNumberCode == "2") || (rowData.MethodNumberCode == "3") || ((rowData.MethodNumberCode == "6") && ((rowData.BaseMethodNumberCode == "2") || (rowData.BaseMethodNumberCode == "3"))))
					{
						switch (visibleIndex)
						{
							case 7:
							case 14:
							case 18:
							case 19:
							case 20:
								return FontWeights.DemiBold;
						}
					}

					if ((rowData.MethodNumberCode == "4") || ((rowData.MethodNumberCode == "6") && (rowData.BaseMethodNumberCode == "4")))
					{
						switch (visibleIndex)
						{
							case 5:
							case 7:
							case 8:
							case 9:
								return FontWeights.DemiBold;
						}
					}

					if ((rowData.MethodNumberCode == "5") || ((rowData.MethodNumberCode == "6") && (rowData.BaseMethodNumberCode == "5")))
					{
						if ((visibleIndex == 13) || (visibleIndex == 14) || (visibleIndex == 15))
						{
							return FontWeights.DemiBold;
						}
					}

					if ((rowData.MethodNumberCode == "1") || ((rowData.MethodNumberCode == "6") && (rowData.BaseMethodNumberCode == "1")))
					{
						switch (visibleIndex)
						{
							case 3:
							case 16:
							case 20:
							case 21:
							case 22:
							case 23:
								return FontWeights.DemiBold;
						}
					}
				}

				// This is reached when there is no row data or no index rule matched, so row 0 is
				// bold whatever its column.
				if (rowNumber == 0)
				{
					return FontWeights.DemiBold;
				}
			}

			return FontWeights.Normal;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
