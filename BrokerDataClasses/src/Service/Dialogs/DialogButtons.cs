/*
 * Button sets that IDialogService.ShowMessage can show.
 */
namespace BrokerDataClasses.Service.Dialogs
{
    public enum DialogButtons
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }
}
