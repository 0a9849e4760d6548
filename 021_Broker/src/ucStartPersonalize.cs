using System;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.DocCloud;
using BrokerDataClasses.DocSync;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace Broker
{
    /// <summary>
    /// Стартовая страница пользователя Портала (AppData.RemoteUser): страница ucStart и вкладка «Мои документы» —
    /// документы пользователя (DataSource.MyDocList); документ открывается двойным щелчком.
    /// </summary>
    public class ucStartPersonalize : ucStart
    {
        private readonly GridControl fMyGrid;

        public ucStartPersonalize(GridFilterStore filters)
            : base(filters)
        {
            fMyGrid = new GridControl { AutoGenerateColumns = AutoGenerateColumnsMode.None, View = new TableView { AllowEditing = false } };
            // The state column keeps its name: the data source rebuilds the other columns around "clmMyState".
            fMyGrid.Columns.Add(new GridColumn { Name = "clmMyState", FieldName = "State", Header = "Состояние", Width = 100 });
            fMyGrid.Columns.Add(new GridColumn { Name = "clmNumID", FieldName = "NumID", Header = "Номер", Width = 150 });
            fMyGrid.Columns.Add(new GridColumn { Name = "clmGTDDate", FieldName = "GTDDate", Header = "Дата", Width = 90 });
            fMyGrid.Columns.Add(new GridColumn { Name = "clmComment", FieldName = "Comment", Header = "Комментарий", Width = 200 });
            fMyGrid.Columns.Add(new GridColumn { Name = "clmCreateDate", FieldName = "CreateDate", Header = "Дата создания", Width = 100 });
            fMyGrid.MouseDoubleClick += MyGrid_MouseDoubleClick;
            dXTabControl1.Items.Add(new DXTabItem { Header = "Мои документы", Content = fMyGrid });
            Loaded += (s, e) => FillMyDocuments();
        }

        private async void FillMyDocuments()
        {
            if (DataSource == null)
                return;
            fMyGrid.ItemsSource = null;
            // The cloud headers are synced first, so the rows' states show newer cloud versions; without
            // the cloud the states come from the local database only.
            if (AppData.IsAuthorized)
            {
                try
                {
                    using (var scope = Bootstrap.Container.CreateScope())
                    {
                        await scope.Resolve<IDeclarationHeaderSyncService>().SyncHeaders();
                    }
                    DataSource.MyDocState = MyDocumentsState.Online;
                }
                catch (Exception ex) when (ex is InternetException || ex is ServiceUnavailableException)
                {
                    DataSource.MyDocState = MyDocumentsState.NoInternet;
                }
            }
            DataSource.FillMyDocDataList();
            fMyGrid.ItemsSource = DataSource.MyDocList;
        }

        private async void MyGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(fMyGrid.View.FocusedRow is DocData doc))
                return;
            try
            {
                await DataSource.OpenMyDocument(doc.ID);
            }
            catch (Exception ex)
            {
                CommonLib.SendErrorWindow.ShowError("Произошла ошибка", ex);
            }
        }
    }
}
