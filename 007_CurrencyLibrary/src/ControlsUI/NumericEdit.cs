/*
 * A text box for entering an optional decimal, exposed as the bindable EditValue property. Typed
 * and pasted input is filtered as it arrives: digits with a cap on decimal places, a leading
 * minus, and one decimal separator converted to the current culture's. While the box has focus it
 * shows the raw value. On losing focus, or on each change if the default trigger is
 * PropertyChanged, the text is parsed into EditValue and redisplayed with group separators or
 * FormatValue. Changes to EditValue pass through DataSourceChanged, which chooses raw or formatted
 * text by focus in the same way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Data;

namespace CurrencyLibrary.ControlsUI
{
    public class NumericEdit : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty EditValueProperty;
        private string formatValue;

        static NumericEdit()
        {

            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            // Handlers read this trigger to decide when the text is parsed back into EditValue.
            metadata.DefaultUpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            metadata.BindsTwoWayByDefault = true;

            EditValueProperty = DependencyProperty.Register("EditValue", typeof(decimal?), typeof(NumericEdit), metadata);
        }

        /// <summary>
        /// Reads the default trigger from the metadata for this instance's type, which a derived
        /// type may override. TextChanged and LostFocus both call it.
        /// </summary>
        private System.Windows.Data.UpdateSourceTrigger GetUpdateSourceTrigger()
        {
            return (NumericEdit.EditValueProperty.GetMetadata(this as DependencyObject) as FrameworkPropertyMetadata).DefaultUpdateSourceTrigger;
        }


        /// <summary>
        /// Runs on every EditValue change, whether it comes from a binding or from UpdateToSource.
        /// A focused box gets the plain ToString text, so the user edits unformatted digits.
        /// Otherwise the formatted text is shown.
        /// </summary>
        static private void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            NumericEdit ne = (NumericEdit)sender;

            if (Keyboard.FocusedElement == ne)
            {
                if (e.NewValue == null)
                {
                    ne.Text = null;
                }
                else
                {
                    ne.Text = e.NewValue.ToString();
                }
            }
            else
            {
                ne.Text = ne.GetFormatedText();
            }
        }

        public decimal? EditValue
        {
            get
            {
                return (decimal?)GetValue(EditValueProperty);
            }
            set
            {
                SetValue(EditValueProperty, (object)value);
            }
        }

        /// <summary>
        /// Digits allowed after the decimal separator while typing.
        /// </summary>
        private int fMaxDecimalCount = 2;
        /// <summary>
        /// When false, no decimal separator can be typed.
        /// </summary>
        private bool fIsDecimal = true;

        public NumericEdit()
        {
            this.MaxLength = 24;
            // Pasted text doesn't arrive through OnTextInput, so it is checked in this handler.
            DataObject.AddPastingHandler(this, new DataObjectPastingEventHandler(OnPaste));
            this.LostFocus += new RoutedEventHandler(NumericEdit_LostFocus);
            this.TextChanged += new TextChangedEventHandler(NumericEdit_TextChanged);
        }



        private void NumericEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (GetUpdateSourceTrigger() == UpdateSourceTrigger.PropertyChanged)
            {
                UpdateToSource();
            }

        }

        /// <summary>
        /// Parses the text first, then replaces it with the formatted value; a null value leaves
        /// the box empty.
        /// </summary>
        private void NumericEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            if (GetUpdateSourceTrigger() == UpdateSourceTrigger.LostFocus)
            {
                UpdateToSource();
            }

            if (EditValue != null)
            {
                this.Text = GetFormatedText();

            }
            else
            {
                this.Text = null;
            }
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Pasting clears the existing text; content that is not a number is refused.
            string pasted = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            decimal pastedValue;
            // NumberStyles.Number accepts a sign, group separators and a decimal point in the
            // current culture's format.
            if (pasted == null || !decimal.TryParse(pasted, NumberStyles.Number, CultureInfo.CurrentCulture, out pastedValue))
                e.CancelCommand();
            else
                Text = "";
        }

        public int MaxDecimalCount
        {
            get { return fMaxDecimalCount; }
            set { fMaxDecimalCount = value; }
        }

        public bool IsDecimal
        {
            get { return fIsDecimal; }
            set { this.fIsDecimal = value; }
        }

        /// <summary>
        /// Space is marked handled at the preview stage, which keeps it out of the text. Base is
        /// not called for any key.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Space:
                    e.Handled = true;
                    break;
            }
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {

            NumberFormatInfo NFI = CultureInfo.CurrentCulture.NumberFormat;

            String loSeparator = NFI.NumberDecimalSeparator;
            String lcInput = e.Text;

            // A digit after the separator is refused once MaxDecimalCount decimals exist and the
            // caret is past the separator. Example: in "12.34" with the default 2, p=2 and the
            // length 5 ≥ 2+1+2, so a digit at caret 5 is refused while one at caret 1 is accepted.
            if (Char.IsDigit(e.Text[0]))
            {
                String lcText = this.Text;
                int p = lcText.IndexOf(loSeparator);

                // if separator isn't found search for . and ,
                if (p == -1)
                    p = lcText.IndexOf('.');
                if (p == -1)
                    p = lcText.IndexOf(',');

                // If decimal is found we can only add MaxDecimalCount digits
                if (p > -1 && lcText.Length >=
                            p + 1 + this.MaxDecimalCount &&
                            this.CaretIndex > p)
                {
                    e.Handled = true;
                }

            }
            else if (lcInput.Equals("-"))
            {
                // A minus is accepted only into an empty box or when it replaces the whole text,
                // so it can only be the first character.
                if (Text != null && Text.Length > 0 && Text != this.SelectedText)
                    e.Handled = true;
            }
            else if (lcInput.Equals(loSeparator) ||
                lcInput.Equals(".") ||
                lcInput.Equals(","))
            {
                // if input isn't loSeparator post separator
                // This always replaces the incoming , or . key with the current culture format setting
                if (!lcInput.Equals(loSeparator))
                {


                    // The foreign separator is swallowed, and the culture separator is fed back as
                    // new text input. That input re-enters this method and passes the
                    // single-separator check on its own.
                    InputManager.Current.ProcessInput(new TextCompositionEventArgs(e.Device,
                        new TextComposition(InputManager.Current,
                            Keyboard.FocusedElement,
                            loSeparator))
                    { RoutedEvent = TextInputEvent });

                    e.Handled = true;
                }

                // check single entry of decimal separator
                if (this.IsDecimal)
                {
                    String currentText = this.Text;
                    int p = currentText.IndexOf(loSeparator);

                    // if separator isn't found search for . and ,
                    if (p == -1)
                        p = currentText.IndexOf('.');
                    if (p == -1)
                        p = currentText.IndexOf(',');

                    if (p > -1)
                        e.Handled = true;
                }
                else
                {
                    // With IsDecimal false every separator is refused, so only whole numbers can
                    // be typed.
                    e.Handled = true;
                }

            }
            else
            {
                // Letters and other symbols are dropped.
                e.Handled = true;
            }



            // Only input left unhandled reaches the TextBox and gets inserted.
            if (e.Handled == false)
                base.OnTextInput(e);
        }


        // Select entire text when focused
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Zero shows as empty text, so typing starts from a blank box. UpdateToSource keeps
            // the value at zero if the box is left empty.
            if (EditValue != null && EditValue != 0m)
            {
                this.Text = EditValue.Value.ToString();
            }
            else
            {
                this.Text = null;
            }

            base.OnGotFocus(e);
            // Selecting after the base call means the first keystroke replaces the shown value.
            this.SelectAll();
        }


        /// <summary>
        /// A .NET format specifier such as "N2", applied by GetFormatedText in place of the
        /// automatic decimal count.
        /// </summary>
        public string FormatValue
        {
            get { return this.formatValue; }
            set
            {
                if (this.formatValue == value)
                    return;

                this.formatValue = value;
            }
        }

        /// <summary>
        /// Without FormatValue, the number keeps the decimal places its ToString shows and gains
        /// group separators. Example: 1234.50m prints "1234.50", where the separator sits at index
        /// 4 of 7 characters, so "N2" gives "1,234.50" under an en-US culture. A whole number uses
        /// "N0".
        /// </summary>
        protected string GetFormatedText()
        {
            if (this.EditValue != null)
            {
                if (this.formatValue == null)
                {
                    string decS = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    string Number = EditValue.Value.ToString();

                    int p = Number.IndexOf(decS);
                    if (p == -1)
                        p = Number.IndexOf('.');
                    if (p == -1)
                        p = Number.IndexOf(',');

                    if (p == -1)
                        return EditValue.Value.ToString("N0");

                    return EditValue.Value.ToString("N" + (Number.Length - p - 1).ToString());



                }
                else
                {
                    return String.Format("{0:" + this.formatValue + "}", EditValue.Value);
                }
            }
            return null;
        }

        private void UpdateToSource()
        {

            // OneWay bindings are left alone, because a local SetValue would replace the binding
            // instead of updating its source.
            BindingExpression evBinding = this.GetBindingExpression(NumericEdit.EditValueProperty);

            if (evBinding != null && evBinding.ParentBinding != null && evBinding.ParentBinding.Mode == BindingMode.OneWay) { return; }

            // Partial entries such as a lone "-" or a separator clear the value instead of failing
            // conversion; a zero, which focus shows as empty text, stays zero.
            if (String.IsNullOrEmpty(Text) ||
                Text.Trim() == "" ||
                Text.Trim() == "." ||
                Text.Trim() == "," ||
                Text.Trim() == "-")
            {
                SetValue(NumericEdit.EditValueProperty, EditValue == 0m ? EditValue : null);

            }
            else
            {
                // Parsed with the current culture. Setting the value fires DataSourceChanged,
                // which rewrites the text, and a two-way binding passes the value on to its
                // source.
                SetValue(NumericEdit.EditValueProperty, Convert.ToDecimal(Text));
            }
        }
    }
}
