namespace BrokerDataClasses.Service.Dialogs
{
    /// <summary>
    /// Кнопка диалога выбора и значение, которое она возвращает.
    /// </summary>
    public class DialogOption<T>
    {
        public DialogOption(string label, T value, bool isDefault = false, bool isDestructive = false, bool emphasis = false, bool isCancel = false, string hotkey = null)
        {
            Label = label;
            Value = value;
            IsDefault = isDefault;
            IsDestructive = isDestructive;
            Emphasis = emphasis;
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
        public static DialogOption<T> Cancel(string label, T value, bool isDefault = false)
        {
            return new DialogOption<T>(label, value, isDefault, isCancel: true);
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
