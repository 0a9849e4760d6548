/*
 * Answer returned by ShowMessage for the button the user chose.
 */
namespace BrokerDataClasses.Service.Dialogs
{
    public enum DialogResult
    {
        None,
        Ok,
        Cancel,
        Yes,
        No
    }
}
