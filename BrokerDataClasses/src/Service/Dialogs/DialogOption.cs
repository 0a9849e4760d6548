namespace BrokerDataClasses.Service.Dialogs
{
    /// <summary>
    /// Кнопка диалога выбора и значение, которое она возвращает.
    /// </summary>
    public class DialogOption<T>
    {
        public DialogOption(string label, T value, bool isDefault = false, bool isDestructive = false, DialogOptionEmphasis emphasis = DialogOptionEmphasis.Normal, bool isCancel = false, string hotkey = null, bool isThemed = false)
        {
            Label = label;
            Value = value;
            IsDefault = isDefault;
            IsDestructive = isDestructive;
            // Выделяется основная кнопка и кнопка в цветах темы; второстепенная - как обычная.
            Emphasis = emphasis == DialogOptionEmphasis.Primary || isThemed;
            IsCancel = isCancel;
            Hotkey = hotkey;
        }

        public string Label { get; }

        public T Value { get; }

        public bool IsDefault { get; }

        public bool IsDestructive { get; }

        public bool Emphasis { get; }

        public bool IsCancel { get; }

        public string Hotkey { get; }

        /// <summary>
        /// Кнопка отмены (Escape).
        /// </summary>
        public static DialogOption<T> Cancel(string label, T value, bool isDefault = false, DialogOptionEmphasis emphasis = DialogOptionEmphasis.Normal)
        {
            return new DialogOption<T>(label, value, isDefault, emphasis: emphasis, isCancel: true);
        }

        /// <summary>
        /// Кнопка опасного действия; не бывает кнопкой по умолчанию.
        /// </summary>
        public static DialogOption<T> Destructive(string label, T value)
        {
            return new DialogOption<T>(label, value, isDestructive: true);
        }
    }
}
