/*
 * Shows a modal list of MDP documents read from SQL Server and lets the user open one, start a
 * copy from one, or move one to the trash. The constructor loads every matching row into DocList,
 * which the grid shows, and then applies the owner filter chosen by the radio buttons. After the
 * window closes, the caller reads DialogResult, SelectedDocument and IsCreateCopy to learn what
 * was chosen. Opening and deleting both ask DocLocker first and stop with a message naming the
 * holder when it refuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using BrokerDataClasses;
using Sector.Core;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace MDP
{
    /// <summary>
    /// Логика взаимодействия для OpenDocument.xaml
    /// </summary>
    public partial class OpenDocument : Window
    {
        // Список документов
        public BindingList<DocData> DocList;
        
        public OpenDocument()
        {
            InitializeComponent();
            // Создаем список документов
            DocList = new BindingList<DocData>();
            // Выставляем источник данных
            GTDListGrid.ItemsSource = DocList;
            // Заполняем список документов
            FillDocDataList();
            // Ставим панель фильтрации в автомат
            view.ShowFilterPanelMode = DevExpress.Xpf.Grid.ShowFilterPanelMode.ShowAlways;
            // Applies the current radio-button state to the grid once it has been filled.
            SetFilter();
        }      
   
        // Заполнить список документов
        private void FillDocDataList() 
        {
            // Clearing first means a repeated call reloads the list instead of appending
            // duplicates.
            DocList.Clear();
            // Takes only rows that are not deleted and whose doctypeid is 3, treating NULL as 3,
            // newest first. The left join keeps documents whose user row is missing, and their
            // User comes back as NULL.
            SqlCommand cmd = new SqlCommand("select " +
                "mdp.ID,mdp.Comment,mdp.CreateDate,mdp.UserID,u.Name as [User],mdp.NumID,mdp.TIRID,mdp.TIRSeries,mdp.CarrierName,mdp.DispatchCountryName,mdp.DestinationCountryName,mdp.TotalPackages,mdp.GoodsQuantity " +
                "from mdp left join users u on u.id=mdp.UserID where isnull(doctypeid,3)=3 and IsDeleted = 0 order by CreateDate Desc",MSSQLUtils.Connection);
            // Runs on the shared MSSQLUtils.Connection, which must already be open. The reader is
            // disposed when the block ends.
            using (SqlDataReader read = cmd.ExecuteReader())
            {
                while (read.Read())
                {
                    DocData dd = new DocData();
                    // Each nullable column is copied only when it is not DBNull, so NULL columns
                    // leave the DocData field at its default.
                    if(read["Comment"] != DBNull.Value) {dd.Comment = (string)read["Comment"];}
                    if(read["CreateDate"] != DBNull.Value) {dd.CreateDate = Convert.ToDateTime(read["CreateDate"]);}
                    if(read["User"] != DBNull.Value) {dd.User = (string)read["User"];}
                    if(read["UserID"] != DBNull.Value) {dd.UserID = (Guid)read["UserID"];}
                    if(read["NumID"] != DBNull.Value) {dd.NumID = (string)read["NumID"];}
                    // Columns land in differently named fields: dispatch country goes to
                    // forwarder, destination country to consignee, and TIR id, TIR series and
                    // carrier go to Reserve1, Reserve2 and Reserve3.
                    if (read["DispatchCountryName"] != DBNull.Value){dd.forwarder = (string)read["DispatchCountryName"];}
                    if(read["DestinationCountryName"] != DBNull.Value){dd.consignee = (string)read["DestinationCountryName"];}
                    // The cast needs an int column. The value is stored as text, so 12 packages
                    // becomes "12".
                    if (read["TotalPackages"] != DBNull.Value){dd.Reserve4 = ((int)(read["TotalPackages"])).ToString();}
                    if (read["GoodsQuantity"] != DBNull.Value){dd.CountGoody = (int)read["GoodsQuantity"];}
                    if (read["TIRID"] != DBNull.Value){dd.Reserve1 = (string)read["TIRID"];}
                    if (read["TIRSeries"] != DBNull.Value){dd.Reserve2 = (string)read["TIRSeries"];}
                    if (read["CarrierName"] != DBNull.Value) { dd.Reserve3 = (string)read["CarrierName"]; }
                    // ID is read with no DBNull check; it is the key later used for locking,
                    // trashing and removing the row.
                    dd.ID = (Guid)read["ID"];
                    DocList.Add(dd);
                }
            }
        }

        // Выбранный документ
        public DocData SelectedDocument
        {
            get
            {
                // Null when no row has focus or the focused row is not a DocData.
                return (this.GTDListGrid.GetFocusedRow() as DocData);
            } 
        }

        // Удаление документа
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            DocData sd = (this.GTDListGrid.GetFocusedRow() as DocData);
            if (sd == null) {return;}
            string LockedByUser;
            string LockedByComputer;
            // The lock check comes before the ownership check and the confirmation. On refusal,
            // the out values name the user and computer holding the document.
            if (!DocLocker.Delete(this.SelectedDocument.ID,DocumentType.MDP,out LockedByUser,out LockedByComputer))
            {
                MessageBox.Show("Удаление невозможно. Документ занят другим пользователем." + Environment.NewLine + "Пользователь: " + LockedByUser +"\r\nИмя компьютера: " + LockedByComputer,"Внимание!",MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }            

            // Удалять может только создатель
            if (!sd.UserID.Equals(AppData.UserID))
            {
                MessageBox.Show("Невозможно удалить декларацию созданную другим пользователем!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // спрашиваем перед удалением
            if (MessageBox.Show("Удалить выбранный документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // The row is also removed from DocList, so the grid updates without a reload.
                BrokerDataClasses.MDP.MDP.DeleteMDPToTrash(sd.ID);
                DocList.Remove(sd);
            }
        }

        // Открытие документа
        private void bOpen_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDocument != null)
            {
                // The lock is taken before the dialog closes, so the caller receives a document
                // already locked for this user.
                if (DocLocker.Open(this.SelectedDocument.ID, DocumentType.MDP, out string LockedByUser, out string LockedByComputer))
                {
                    IsCreateCopy = false;           //Устанавливается признак открытия документа для редактирования, чтобы при последующем сохранении не устанавливался НомерДекларации = Null
                    DialogResult = true;
                }
                else
                {
                    MessageBox.Show($"Открываемый документ занят другим пользователем.{Environment.NewLine}Пользователь: {LockedByUser}{Environment.NewLine}Имя компьютера: {LockedByComputer}","Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else 
            {   
                MessageBox.Show(this,"Выберите документ, который хотите открыть!", "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        // На документе двойной щелчок
        private void GTDListGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Reuses the Open path; bOpen_Click does not read its arguments.
            bOpen_Click(null, null);
        }

        // Изменился выбранный радиобаттон
        private void rbCurrentUser_Checked(object sender, RoutedEventArgs e)
        {SetFilter();}

        // Изменился выбранный радиобаттон
        private void rbAllUsers_Checked(object sender, RoutedEventArgs e)
        {SetFilter();}

        // Установить фильтр
        private void SetFilter()
        {

            // IsChecked is a bool?, so comparing with true treats null as unchecked.
            if (true == rbCurrentUser.IsChecked)
            {
                this.GTDListGrid.FilterString = @"IsOwner=true";
            }
            else
            {
                // An empty filter string shows every loaded row.
                this.GTDListGrid.FilterString = "";
            }
        }

        // Отмена
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {DialogResult = false;}
        /// <summary>
        /// False after Open and true after Create Copy; the caller reads it once DialogResult is
        /// true.
        /// </summary>
        public bool IsCreateCopy { get; set; }
        private void bCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            // Closes without a DocLocker call or a selection check, so SelectedDocument can be
            // null here.
            IsCreateCopy = true;
            DialogResult = true;
        }
    }
}
