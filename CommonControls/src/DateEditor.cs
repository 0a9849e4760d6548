using System;
using System.Windows;
using DevExpress.Xpf.Editors;

namespace CommonControl
{
    /// <summary>
    /// Date box of the forms: a DateEdit that reads dates typed as dd.MM.yyyy (or with no dots),
    /// shows them the same way, and with a time mask ("00:00", EditMask "HH:mm") edits the time.
    /// SelectedDate mirrors EditValue for bindings that use it.
    /// </summary>
    public class DateEditor : DateEdit
    {
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(DateEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DateEditor)d).OnSelectedDateChanged((DateTime?)e.NewValue)));

        public string EditMask { get; set; }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        protected override string DisplayFormat
        {
            get { return Utils.DateFormatOf(EditMask ?? Mask); }
        }

        protected override DateTime? ParseText(string text)
        {
            return Utils.ParseDate(text, DisplayFormat);
        }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            DateTime? date = newValue is DateTime && !Equals(newValue, NullValue) ? (DateTime?)newValue : null;
            if (SelectedDate != date)
            {
                SelectedDate = date;
            }
            base.OnEditValueChanged(oldValue, newValue);
        }

        private void OnSelectedDateChanged(DateTime? date)
        {
            object value = date.HasValue ? (object)date.Value : NullValue;
            if (!Equals(EditValue, value))
            {
                EditValue = value;
            }
        }
    }
}
