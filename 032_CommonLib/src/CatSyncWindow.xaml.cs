/*
 * Builds the sync summary text from the failure type. Null means success and shows the restart
 * notice; otherwise the enum name is shown in parentheses, for example "(NoInternet)". The history
 * list is read from CatSyncService when the window is built.
 */
using System.Windows;
using Cat.Desktop.SDK.Services;

namespace CommonLib
{
    /// <summary>
    /// Итог синхронизации справочников: ошибка (если была) и изменения по справочникам.
    /// </summary>
    public partial class CatSyncWindow : Window
    {
        public CatSyncWindow(UpdateFailureType? failureType)
        {
            InitializeComponent();
            StateText.Text = failureType == null
                ? "Справочники обновлены. Изменения вступят в силу после перезапуска программы."
                : "Справочники не обновлены (" + failureType.Value + ").";
            HistoryList.ItemsSource = CatSyncService.Ref().GetSyncHistory();
        }
    }
}
