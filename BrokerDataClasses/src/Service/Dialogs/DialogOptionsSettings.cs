/*
 * Icon and button layout for the settings overload of ShowOptions.
 */
namespace BrokerDataClasses.Service.Dialogs
{
    /// <summary>
    /// Значок и расположение кнопок диалога выбора.
    /// </summary>
    public class DialogOptionsSettings
    {
        public DialogIcon Icon { get; set; }

        public DialogLayoutOptions Layout { get; set; }

        public DialogOptionsSettings Clone()
        {
            DialogOptionsSettings copy = (DialogOptionsSettings)MemberwiseClone();
            // Layout is cloned separately so that changing the copy's layout leaves the original
            // untouched; a null Layout stays null.
            copy.Layout = Layout?.Clone();
            return copy;
        }
    }
}
