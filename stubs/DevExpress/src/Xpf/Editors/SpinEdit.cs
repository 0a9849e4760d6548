// Stand-in for DevExpress.Xpf.Editors.SpinEdit: a text editor holding a number (Value is EditValue as decimal).
using System;
using System.Globalization;

namespace DevExpress.Xpf.Editors
{
	public class SpinEdit : TextEdit
	{
		/// <summary>Whether fractions are allowed (kept; the stand-in does not spin).</summary>
		public bool IsFloatValue { get; set; } = true;

		/// <summary>The number shown; 0 while the editor is empty or holds no number.</summary>
		public decimal Value
		{
			get
			{
				object value = EditValue;
				if (value == null)
				{
					return 0m;
				}
				return decimal.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), NumberStyles.Number, CultureInfo.CurrentCulture, out decimal number) ? number : 0m;
			}
			set { EditValue = value; }
		}
	}
}
