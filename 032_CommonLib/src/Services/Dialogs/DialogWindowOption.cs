/*
 * Immutable description of one dialog button, with every value fixed by the constructor.
 * DialogWindow uses Label as the button text and Value as the result. It uses IsDefault and
 * IsCancel for the button's role and Emphasis to make the text bold.
 */
namespace CommonLib.Services.Dialogs
{
    /// <summary>
    /// Кнопка окна выбора: надпись, возвращаемое значение и её роль.
    /// </summary>
    public sealed class DialogWindowOption
    {
        public DialogWindowOption(string label, object value, bool isDefault, bool isDestructive, bool emphasis, bool isCancel, string hotkey)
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

        public object Value { get; }

        public bool IsDefault { get; }

        public bool IsDestructive { get; }

        public bool Emphasis { get; }

        public bool IsCancel { get; }

        public string Hotkey { get; }
    }
}
