/*
 * Turns a bound value into tooltip text for one-way bindings. Strings pass through; other objects
 * are searched up to two levels deep for a text-like property, with ToString as the fallback.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace BaseDict
{
	public class TrimmedTextToolTipConverter : IValueConverter
	{
		/// <summary>
		/// Checked in this order; the first non-null property that is not the object itself is
		/// followed, and later ones are skipped.
		/// </summary>
		private static readonly string[] TextProperties = new string[5] { "Content", "TrimmedTextToolTipContent", "DisplayText", "EditValue", "Text" };

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Extract(value, 0);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		private static string Extract(object value, int depth)
		{
			if (value == null)
			{
				return string.Empty;
			}

			if (value is string result)
			{
				return result;
			}

			// Example: a control whose Content is an object with a string Text goes from depth 0
			// to 1 and returns that text. At depth 2, ToString is used instead.
			if (depth < 2)
			{
				string[] textProperties = TextProperties;
				foreach (string name in textProperties)
				{
					PropertyInfo property = value.GetType().GetProperty(name);
					if (property == null)
					{
						continue;
					}

					object value2 = property.GetValue(value, null);
					if (value2 != null && value2 != value)
					{
						result = Extract(value2, depth + 1);
						return result;
					}
				}
			}

			return value.ToString();
		}
	}
}
