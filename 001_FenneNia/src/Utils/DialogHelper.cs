/*
 * Names the wizard pages and the Init, Back and Next hooks each page implements.
 */
using System.Windows.Controls;

namespace FenneNia.Utils
{
    public enum DialogsEnum
    {
        Welcome,
        Progress,
        Exit,
        Error
    }

    public interface IDialogBase
    {
        void InitDialog();

        void BackDialog();

        void NextDialog();
    }
}
