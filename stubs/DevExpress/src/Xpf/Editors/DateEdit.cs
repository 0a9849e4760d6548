// Stand-in for DevExpress.Xpf.Editors.DateEdit: a text editor whose EditValue is a DateTime (or
// NullValue when empty); the typed text is read as a date, and the date is shown as text.
using System;
using System.Globalization;
using System.Windows;

namespace DevExpress.Xpf.Editors
{
	public class DateEdit : TextEdit
	{
		static DateEdit()
		{
			EditValueProperty.OverrideMetadata(typeof(DateEdit), new FrameworkPropertyMetadata(null, null, (d, v) => ((DateEdit)d).CoerceEditValue(v)));
		}

		public DateEdit()
		{
			LostKeyboardFocus += (s, e) => ShowValue();
		}

		/// <summary>The value that stands for "no date" (null unless set).</summary>
		public object NullValue { get; set; }

		/// <summary>Kept only; an empty box gives NullValue anyway.</summary>
		public bool AllowNullInput { get; set; }

		/// <summary>Kept only; no error icon is drawn.</summary>
		public bool ShowValidationErrors { get; set; }

		public string Mask { get; set; }

		/// <summary>The stand-in has no calendar popup.</summary>
		public bool IsPopupOpen
		{
			get { return false; }
		}

		/// <summary>The stand-in keeps the date in EditValue: a binding to DateTime binds EditValue.</summary>
		public static readonly DependencyProperty DateTimeProperty = EditValueProperty;

		public DateTime DateTime
		{
			get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
			set { EditValue = value; }
		}

		/// <summary>The .NET format the date is shown in.</summary>
		protected virtual string DisplayFormat
		{
			get { return "dd.MM.yyyy"; }
		}

		/// <summary>Reads text as a date; null when it is empty or not a date.</summary>
		protected virtual DateTime? ParseText(string text)
		{
			DateTime d;
			if (!string.IsNullOrWhiteSpace(text) && DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
			{
				return d;
			}
			return null;
		}

		private object CoerceEditValue(object value)
		{
			string text = value as string;
			if (text == null)
			{
				return value;
			}
			DateTime? d = ParseText(text);
			if (d.HasValue)
			{
				return d.Value;
			}
			return NullValue;
		}

		protected override void OnEditValueChanged(object oldValue, object newValue)
		{
			if (!IsKeyboardFocusWithin)
			{
				ShowValue();
			}
		}

		private void ShowValue()
		{
			object value = EditValue;
			string text = value is DateTime && !Equals(value, NullValue) ? ((DateTime)value).ToString(DisplayFormat, CultureInfo.InvariantCulture) : string.Empty;
			if (Text != text)
			{
				Text = text;
			}
		}
	}
}
