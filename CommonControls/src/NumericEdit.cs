using System.Windows;

namespace CommonControl
{
    /// <summary>
    /// Number box of the forms. It is the same control as CurrencyLibrary's NumericEdit (decimal?
    /// EditValue, limited decimals, formatted text when not focused); this name adds the
    /// dependency properties the forms bind (MaxDecimalCount, FormatValue) and the XAML Mask,
    /// a display format such as "n0" or "n2".
    /// </summary>
    public class NumericEdit : CurrencyLibrary.ControlsUI.NumericEdit
    {
        public static readonly DependencyProperty MaxDecimalCountProperty = DependencyProperty.Register("MaxDecimalCount", typeof(int), typeof(NumericEdit),
            new PropertyMetadata(2, (d, e) => ((CurrencyLibrary.ControlsUI.NumericEdit)d).MaxDecimalCount = (int)e.NewValue));

        public static readonly DependencyProperty FormatValueProperty = DependencyProperty.Register("FormatValue", typeof(string), typeof(NumericEdit),
            new PropertyMetadata(null, (d, e) => ((NumericEdit)d).OnFormatValueChanged((string)e.NewValue)));

        /// <summary>Kept only (set by the forms' XAML with MaxLength).</summary>
        public bool LimitValue { get; set; }

        public new int MaxDecimalCount
        {
            get { return (int)GetValue(MaxDecimalCountProperty); }
            set { SetValue(MaxDecimalCountProperty, value); }
        }

        public new string FormatValue
        {
            get { return (string)GetValue(FormatValueProperty); }
            set { SetValue(FormatValueProperty, value); }
        }

        public string Mask
        {
            get { return FormatValue; }
            set { FormatValue = value; }
        }

        private void OnFormatValueChanged(string format)
        {
            base.FormatValue = format;
            if (EditValue != null && !IsKeyboardFocusWithin)
            {
                Text = GetFormatedText();
            }
        }
    }
}
