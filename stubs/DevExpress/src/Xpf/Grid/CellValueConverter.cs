// Part of the DevExpress stand-in: shows a cell value as its editor settings ask (NullValue as empty, dates as short dates).
using System;
using System.Globalization;
using System.Windows.Data;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
	internal class CellValueConverter : IValueConverter
	{
		private readonly BaseEditSettings fSettings;

		public CellValueConverter(BaseEditSettings settings)
		{
			fSettings = settings;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null || Equals(value, fSettings.NullValue))
			{
				return string.Empty;
			}
			if (fSettings is ComboBoxEditSettings)
			{
				return ((ComboBoxEditSettings)fSettings).GetDisplayValue(value);
			}
			if (value is DateTime && fSettings is DateEditSettings)
			{
				return ((DateTime)value).ToString("d", culture);
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = value as string;
			if (string.IsNullOrEmpty(text))
			{
				return fSettings.NullValue;
			}
			Type target = Nullable.GetUnderlyingType(targetType) ?? targetType;
			return target == typeof(string) ? text : System.Convert.ChangeType(text, target, culture);
		}
	}
}
