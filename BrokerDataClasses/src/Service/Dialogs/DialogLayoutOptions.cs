/*
 * Button placement for the options dialog, copied by Clone.
 */
namespace BrokerDataClasses.Service.Dialogs
{
    /// <summary>
    /// Расположение кнопок диалога выбора.
    /// </summary>
    public class DialogLayoutOptions
    {
        public PrimaryPlacement PrimaryPlacement { get; set; }

        public bool CancelOnRight { get; set; }

        /// <summary>
        /// Both properties are value types, so a memberwise copy shares nothing with the original.
        /// </summary>
        public DialogLayoutOptions Clone()
        {
            return (DialogLayoutOptions)MemberwiseClone();
        }
    }
}
