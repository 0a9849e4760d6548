/*
 * Icon for dialogs; ShowCustomInfoMessage defaults to Warning.
 */
namespace BrokerDataClasses.Service.Dialogs
{
    public enum DialogIcon
    {
        None,
        Information,
        Warning,
        Error,
        Question,
        Success
    }
}
