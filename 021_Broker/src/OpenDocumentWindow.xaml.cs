/*
 * Lists declarations (GTD rows with DocTypeID 2 that are not marked deleted) in a DevExpress grid
 * and lets the user open, copy, delete or export one. The caller reads the result through
 * DialogResult, IsCreateCopy and SelectedDocument. The constructor loads DocList from the
 * database, restores the grid layout, reads any saved date range from the registry, sets the date
 * edits and then applies the owner filter and the date filter. SetFilter always ends by calling
 * SetDateFilters, because assigning FilterString replaces the whole criteria, date range included.
 * The grid layout is saved when the window closes. The context-menu delete removes the declaration
 * through the cloud service when the user is authorized, then marks it deleted locally and reloads
 * the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.DocCloud.Services;
using Core;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using Sector.Core;

namespace Broker
{
    public partial class OpenDocumentWindow : Window
    {
        /// <summary>
        /// Holds the grid's latest FilterCriteria, copied on every FilterChanged, so
        /// ReloadDocuments can put the filter back after it rebinds the grid.
        /// </summary>
        GridFilterStore filter;
        /// <summary>
        /// When true the window is in a picking mode: the copy button is hidden, the open button
        /// gets another caption, and bOpen_Click succeeds without taking a document lock.
        /// </summary>
        private bool showOnlyOpen;
        /// <summary>
        /// Start and end dates read from the registry by the constructor. This stays null unless
        /// the stored value splits into exactly two dates that both parse. ResetDateEdits prefers
        /// this pair over dates taken from the list.
        /// </summary>
        private DateTime[] dateTimes_filter_winreg;
        private bool isloaded;
        /// <summary>
        /// The grid's ItemsSource. FillDocDataList clears and refills this same instance, so rows
        /// added or removed here show in the grid.
        /// </summary>
        public BindingList<DocData> DocList;

        /// <summary>
        /// DocList is filled before ResetDateEdits runs, because without a saved registry range the
        /// date edits take their defaults from the loaded rows.
        /// </summary>
        public OpenDocumentWindow(bool _showOnlyOpen = false)
        {
            showOnlyOpen = _showOnlyOpen;
            filter = new GridFilterStore();
            InitializeComponent();

            if (_showOnlyOpen)
            {
                bCreateCopy.Visibility = Visibility.Hidden;
                bOpen.Content = "Добавить товары из ДТ";
            }
            // Columns are configured before the list is bound and filled.
            GTDDataShow.SetupDocumentsCatalogGridColumnsStatic(GTDListGrid);
            DocList = new BindingList<DocData>();
            GTDListGrid.ItemsSource = DocList;
            FillDocDataList();
            view.ShowFilterPanelMode = ShowFilterPanelMode.Never;

            // The value has the form "start;end". When it is missing the default empty string is
            // returned and parsing is skipped.
            var dateStr = (string)
                Registry.GetValue(@"HKEY_CURRENT_USER\Software\Sector\D-Sector TS\StartPageState\", "DateFilters", "");
            if (!string.IsNullOrEmpty(dateStr))
            {
                var arrayOfDates = dateStr.Split(new[] {';'});
                if (arrayOfDates.Length == 2)
                {
                    dateTimes_filter_winreg = new DateTime[2];
                    // If either part fails to parse, both are discarded, so a half-valid pair is
                    // never used.
                    try
                    {
                        dateTimes_filter_winreg[0] = DateTime.Parse(arrayOfDates[0]);
                        dateTimes_filter_winreg[1] = DateTime.Parse(arrayOfDates[1]);
                    }
                    catch (FormatException)
                    {
                        dateTimes_filter_winreg = null;
                    }
                }
            }

            Closing += OpenDocumentWindow_Closing;

            // ResetDateEdits has to run before SetFilter, since SetFilter ends in SetDateFilters,
            // which reads both date edits.
            ResetGridState();
            ResetDateEdits();
            SetFilter();
        }

        private void SaveGridState()
        {
            // Uses the same key name that ResetGridState passes to GridLayoutManager.GetData.
            GridHelper.SaveLayout("Broker.GTDDataShow", GTDListGrid);
        }

        /// <summary>
        /// The handler unsubscribes itself after saving, so this subscription saves the layout only
        /// once.
        /// </summary>
        private void OpenDocumentWindow_Closing(object sender, CancelEventArgs e)
        {
            SaveGridState();
            Closing -= OpenDocumentWindow_Closing;
        }

        /// <summary>
        /// Gives every unnamed column the name "clm" plus its field name, so the GTDDate column
        /// becomes clmGTDDate. Columns that already have a name keep it. ResetGridState calls this
        /// before it restores a layout.
        /// </summary>
        private void SetGridColumnNames()
        { 
            foreach (var column in GTDListGrid.Columns.Where(column => string.IsNullOrEmpty(column.Name)))
            {
                column.Name = $"clm{column.FieldName}";
            }
        }

        /// <summary>
        /// A layout from GridLayoutManager is restored directly. If none exists, the method falls
        /// back to a registry value in a Root/column XML form and applies it by hand. That registry
        /// value is deleted before it is parsed, so it is read at most once whatever the parse
        /// outcome.
        /// </summary>
        public void ResetGridState()
        {
            SetGridColumnNames();
            var xml = GridLayoutManager.GetData("Broker.GTDDataShow");
            bool isFromRegistry = false;
            if (xml == null)
            {
                xml = (string) Registry.GetValue(
                    @"HKEY_CURRENT_USER\Software\Sector\D-Sector TS\StartPageState\", "Broker.GTDDataShow",
                    "");
                isFromRegistry = true;
                // DeleteValue throws when the value does not exist. The empty catch ignores that
                // and any error opening the key.
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(
                        @"Software\Sector\D-Sector TS\StartPageState\",
                        true))
                    {
                        if (key != null)
                            key.DeleteValue("Broker.GTDDataShow");
                    }
                }
                catch
                {
                }
            }

            if (!string.IsNullOrEmpty(xml))
            {
                if (!isFromRegistry)
                    GridHelper.RestoreLayout(xml, GTDListGrid);
                else
                {
                    System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                    xDoc.LoadXml(xml);
                    if (xDoc.HasChildNodes)
                    {
                        // Matching on local-name() finds the Root element whatever namespace it
                        // carries.
                        System.Xml.XmlNode rootNode = xDoc.SelectSingleNode("/*[local-name()='Root']");
                        if (rootNode != null)
                        {
                            if (rootNode.Attributes != null)
                            {
                                var searchVis = rootNode.Attributes["SearchVisible"];
                                if (searchVis?.Value == @"true")
                                {
                                    GTDListGrid.View.ShowSearchPanel(false);
                                }
                            }

                            // Each child node is matched to a grid column by FieldName. Only the
                            // first matching column is updated, and break stops the inner search.
                            // Nodes that match no column are skipped.
                            for (int i = 0; i < rootNode.ChildNodes.Count; i++)
                            {
                                for (int j = 0; j < GTDListGrid.Columns.Count; j++)
                                {
                                    if (GTDListGrid.Columns[j].FieldName == rootNode.ChildNodes[i].Attributes["FieldName"].Value)
                                    {
                                        double v;
                                        // The width is parsed with the application's
                                        // FormatInfo.NumberFormat rather than the current culture.
                                        // A width that does not parse leaves the column's width
                                        // unchanged.
                                        if (double.TryParse(rootNode.ChildNodes[i].Attributes["Width"].Value,
                                            System.Globalization.NumberStyles.Float, FormatInfo.NumberFormat, out v))
                                        {
                                            GTDListGrid.Columns[j].Width = v;
                                        }

                                        DevExpress.Data.ColumnSortOrder cso;
                                        // The parse ignores case, so "ascending" sets
                                        // ColumnSortOrder.Ascending. An unknown value leaves the
                                        // sort order unchanged.
                                        if (Enum.TryParse(rootNode.ChildNodes[i].Attributes["SortOrder"].Value, true, out cso))
                                        {
                                            GTDListGrid.Columns[j].SortOrder = cso;
                                        }

                                        var visibleAttr = rootNode.ChildNodes[i].Attributes["Visible"];
                                        // A value of "0" hides the column and any other value
                                        // shows it. A missing attribute leaves visibility as it
                                        // is.
                                        if (visibleAttr != null )
                                            GTDListGrid.Columns[j].Visible = visibleAttr.Value == "0" ? false : true;

                                        var visibleIdxAttr = rootNode.ChildNodes[i].Attributes["VisibleIndex"];
                                        int idx;
                                        if (visibleIdxAttr != null && int.TryParse(visibleIdxAttr.Value, out idx))
                                        {
                                            GTDListGrid.Columns[j].VisibleIndex = idx;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void GTDListGrid_FilterChanged(object sender, RoutedEventArgs e)
        {
            // Keeps the stored copy in step with every change, including the changes SetFilter and
            // SetDateFilters make.
            filter.Filter = GTDListGrid.FilterCriteria;
        }

        /// <summary>
        /// The whole list is rebuilt from a single query. The left join keeps declarations that
        /// have no matching user, with User left unset, and rows arrive sorted by NumID in
        /// descending order. Reserve5 becomes a comma-separated list of related documents, always
        /// in the order KDT, DTS, guarantee calculation. For example, with KDTExists and PGCExists
        /// true and DTSExists false it is "КДТ, Расчет обеспечения".
        /// </summary>
        private void FillDocDataList()
        {
            DocList.Clear();
            string cmd =
                @"select gtd.ID,gtd.NumID,VTO_sign,gtd.Comment,gtd.CreateDate,gtd.reportdate,gtd.Direction, 
gtd.[Proc],gtd.forwarder,gtd.consignee,gtd.CountGoody,gtd.GTDDate,gtd.KeyNum,gtd.Num, 
gtd.DopInfo,gtd.UserID,u.Name as [User], gtd.[Status], gtd.[GoodDescription], gtd.[TotalCustomsCost], gtd.[TotalWeightNetto], gtd.[TotalWeightBrutto], gtd.g37, 
G9_str, G7_str, IIN, gtd.[ContainersDescription], DTSExists, KDTExists, PGCExists, OwnerBIN, IsCloudOnly, gtd.Resolution
                from gtd left join users u on u.id=gtd.UserID
                where gtd.DocTypeID = 2 and IsDeleted = 0
                order by NumID Desc";
            SqlCommand cm = new SqlCommand(cmd, MSSQLUtils.Connection);
            using (SqlDataReader dr = cm.ExecuteReader())
                while (dr.Read())
                {
                    // These three flags, and Status and ID further down, are cast without a DBNull
                    // check. Every row must therefore have non-null values in those columns, or
                    // the cast throws InvalidCastException.
                    var dtsIsExists = (bool) dr["DTSExists"];
                    var kdtIsExists = (bool) dr["KDTExists"];
                    var pgcIsExists = (bool) dr["PGCExists"];
                    DocData data = new DocData();
                    if (kdtIsExists)
                    {
                        data.Reserve5 = "КДТ";
                    }
                    if (dtsIsExists)
                    {
                        if (string.IsNullOrEmpty(data.Reserve5))
                        {
                            data.Reserve5 = "ДТС";
                        }
                        else
                        {
                            data.Reserve5 += ", ДТС";
                        }
                    }

                    if (pgcIsExists)
                    {
                        if (string.IsNullOrEmpty(data.Reserve5))
                        {
                            data.Reserve5 = "Расчет обеспечения";
                        }
                        else
                        {
                            data.Reserve5 += ", Расчет обеспечения";
                        }
                    }

                    if (dr["Comment"] != DBNull.Value)
                    {
                        data.Comment = (string) dr["Comment"];
                    }
                    if (dr["CreateDate"] != DBNull.Value)
                    {
                        data.CreateDate = Convert.ToDateTime(dr["CreateDate"]);
                    }
                    if (dr["ReportDate"] != DBNull.Value)
                    {
                        data.ReportDate = Convert.ToDateTime(dr["ReportDate"]);
                    }
                    if (dr["NumID"] != DBNull.Value)
                    {
                        data.NumID = (string) dr["NumID"];
                    }
                    if (dr["Direction"] != DBNull.Value)
                    {
                        data.Direction = (string) dr["Direction"];
                    }
                    if (dr["Proc"] != DBNull.Value)
                    {
                        data.Proc = (string) dr["Proc"];
                    }
                    if (dr["forwarder"] != DBNull.Value)
                    {
                        data.forwarder = (string) dr["forwarder"];
                    }
                    if (dr["consignee"] != DBNull.Value)
                    {
                        data.consignee = (string) dr["consignee"];
                    }
                    if (dr["CountGoody"] != DBNull.Value)
                    {
                        data.CountGoody = Convert.ToInt32(dr["CountGoody"]);
                    }
                    if (dr["GTDDate"] != DBNull.Value)
                    {
                        data.GTDDate = Convert.ToDateTime(dr["GTDDate"]);
                    }
                    if (dr["KeyNum"] != DBNull.Value)
                    {
                        data.KeyNum = (string) dr["KeyNum"];
                    }
                    if (dr["Num"] != DBNull.Value)
                    {
                        data.Num = (string) dr["Num"];
                    }
                    if (dr["User"] != DBNull.Value)
                    {
                        data.User = (string) dr["User"];
                    }
                    if (dr["DopInfo"] != DBNull.Value)
                    {
                        data.DopInfo = (string)dr["DopInfo"];
                    }
                    if (dr["UserID"] != DBNull.Value)
                    {
                        data.UserID= (Guid)dr["UserID"];
                    }
                    if (dr["GoodDescription"] != DBNull.Value)
                    {
                        data.GoodDescription = (string)dr["GoodDescription"];
                    }
                    if (dr["TotalCustomsCost"] != DBNull.Value)
                    {
                        data.TotalCustomsCost = ((decimal) dr["TotalCustomsCost"]).Normalize();
                    }
                    if (dr["TotalWeightNetto"] != DBNull.Value)
                    {
                        data.TotalWeightNetto = ((decimal) dr["TotalWeightNetto"]).Normalize();
                    }
                    if (dr["TotalWeightBrutto"] != DBNull.Value)
                    {
                        data.TotalWeightBrutto = ((decimal) dr["TotalWeightBrutto"]).Normalize();
                    }
                    if (dr["VTO_sign"] != DBNull.Value)
                    {
                        data.IsVTO = (bool) dr["VTO_sign"];
                    }
                    if (dr["G9_str"] != DBNull.Value)
                    {
                        // Line breaks become spaces, so the G9 text shows on one line in the grid.
                        data.G9_STR = ((string) dr["G9_str"])?.Replace("\n", " ")?.Replace("\r", " ") ?? "";
                    }
                    if (dr["G7_str"] != DBNull.Value)
                    {
                        data.G7_STR = (string) dr["G7_str"];
                    }
                    data.Status = (int) dr["Status"];
                    data.ID = (Guid) dr["ID"];
                    if (dr["g37"] != DBNull.Value)
                    {
                        data.g37 = (string)dr["g37"];
                    }
                    if (dr["IIN"] != DBNull.Value)
                    {
                        data.IIN = (string)dr["IIN"];
                    }

                    if (dr["ContainersDescription"] != DBNull.Value)
                    {
                        data.ContainersDescription = (string)dr["ContainersDescription"];
                    }

                    if (dr["OwnerBIN"] != DBNull.Value)
                    {
                        data.OwnerBIN = (string)dr["OwnerBIN"];
                    }

                    if (dr["IsCloudOnly"] != DBNull.Value)
                    {
                        data.IsCloudOnly = (bool)dr["IsCloudOnly"];
                    }

                    if (dr["Resolution"] != DBNull.Value)
                    {
                        // The unbox succeeds only when the stored value's type is the enum's
                        // underlying type.
                        data.Resolution = (DtResolution) dr["Resolution"];
                    }

                    DocList.Add(data);
                }
        }

        /// <summary>
        /// The focused grid row as DocData, or null when no row is focused. Callers read it after
        /// the dialog returns true.
        /// </summary>
        public DocData SelectedDocument => GTDListGrid.GetFocusedRow() as DocData;

        /// <summary>
        /// The checks run in this order: the DocLocker.Delete lock, ownership by the current user,
        /// Status 2, then user confirmation. The lock attempt is made before any of the refusals.
        /// On OK the row goes to the trash, and removing it from DocList removes it from the grid.
        /// </summary>
        void bDelete_Click(object sender, RoutedEventArgs e)
        {
            DocData data = GTDListGrid.GetFocusedRow() as DocData;
            if (data != null)
            {
                string userName, computerName;
                if (!DocLocker.Delete(SelectedDocument.ID, DocumentType.GTD, out userName, out computerName))
                {
                    MessageBox.Show(
                        $"Удаление невозможно. Документ занят другим пользователем.\r\nПользователь: {userName}\r\nИмя компьютера: {computerName}",
                        "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (!data.UserID.Equals(AppData.UserID))
                {
                    MessageBox.Show("Невозможно удалить декларацию созданную другим пользователем!", "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Status 2 is the state the message describes as a declaration with an assigned
                // number. Such declarations can't be deleted.
                if (data.Status == 2)
                {
                    MessageBox.Show("Невозможно удалить декларацию с присвоенным номером декларации!", "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                MessageBoxResult result = MessageBox.Show("Удалить выбранный документ?", "Внимание!",
                    MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                {
                    BrokerDataClasses.GTD.DeleteToTrash(data.ID);
                    DocList.Remove(data);
                }
            }

        }

        /// <summary>
        /// In normal mode the method succeeds only after DocLocker.Open takes the lock, and
        /// otherwise it shows who holds the document. In picking mode it returns true without a
        /// lock, even if no row is focused.
        /// </summary>
        void bOpen_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDocument != null && !showOnlyOpen)
            {
                string userName, computerName;
                if (DocLocker.Open(SelectedDocument.ID, DocumentType.GTD, out userName, out computerName))
                {
                    IsCreateCopy = false;
                    DialogResult = true;
                }
                else
                {
                    MessageBox.Show(
                        $"Открываемый документ занят другим пользователем.\r\nПользователь: {userName}\r\nИмя компьютера: {computerName}",
                        "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else if (showOnlyOpen)
            {
                IsCreateCopy = false;
                DialogResult = true;
            }
            else
                MessageBox.Show(this, "Выберите документ, который хотите открыть!", "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Information);
        }

        void GTDListGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click takes the same path as the Open button, including the lock check.
            bOpen_Click(null, null);
        }

        private void rbCurrentUser_Checked(object sender, RoutedEventArgs e)
        {
            SetFilter();
        }

        private void rbAllUsers_Checked(object sender, RoutedEventArgs e)
        {
            SetFilter();
        }

        /// <summary>
        /// For an authorized user, "current user" shows own documents whose OwnerBIN equals the
        /// active key's BIN or is unset. "All users" shows documents that are not cloud-only and
        /// are either not owned or owned under a different, non-null BIN. Without authorization the
        /// filter is just own documents, or no filter at all.
        /// </summary>
        void SetFilter()
        {
            if (AppData.IsAuthorized)
            {
                if (rbCurrentUser.IsChecked == true)
                    GTDListGrid.FilterString = "IsOwner=true AND (OwnerBIN='" + AppData.ActiveKey.Profile.BIN +
                                               "' OR OwnerBIN IS NULL)";
                else
                    GTDListGrid.FilterString = "IsCloudOnly=false AND (IsOwner=false OR (IsOwner=true AND OwnerBIN<>'" +
                                               AppData.ActiveKey.Profile.BIN + "' AND OwnerBIN IS NOT NULL))";
            }
            else
            {
                if (rbCurrentUser.IsChecked == true)
                    GTDListGrid.FilterString = "IsOwner=true";
                else
                    GTDListGrid.FilterString = "";
            }

            // The assignment above replaced the whole criteria, so the date range has to be added
            // back.
            SetDateFilters();
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Read by the caller after DialogResult is true. The copy button sets it to true and the
        /// open paths set it to false.
        /// </summary>
        public bool IsCreateCopy { get; set; }


        private void bCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDocument == null)
            {
                MessageBox.Show(this, "Выберите документ, для которого нужно создать копию.", "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            IsCreateCopy = true;
            DialogResult = true;
        }

        /// <summary>
        /// Open and copy are enabled only while a row is focused. The event args are not used,
        /// which lets mousedown_click pass null.
        /// </summary>
        private void GTDListView_FCC(object sender, FocusedRowChangedEventArgs e)
        {
            if (SelectedDocument != null)
            {
                 Showbtn();
            }
            else
                Hidebtn();
        }

        private void Hidebtn()
        {
            // The null checks cover calls that happen before the XAML buttons exist.
            if (bCreateCopy != null) bCreateCopy.IsEnabled = false;
            if (bOpen != null) bOpen.IsEnabled = false;
        }

        private void Showbtn()
        {
            if (bCreateCopy != null) bCreateCopy.IsEnabled = true;
            if (bOpen != null) bOpen.IsEnabled = true;
        }

        private void mousedown_click(object sender, MouseButtonEventArgs e)
        {
            GTDListView_FCC(sender, null);
        }

        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // DocList holds only declarations, the kind menuDelete_Click deletes, so the delete
            // item is shown whenever the list exists.
            if (DocList != null)
                menuDelete.Visibility = Visibility.Visible;
            else
                menuDelete.Visibility = Visibility.Hidden;
        }

        private void menuSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            bSaveToFile_Click(null, null);
        }

        private void bSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            // The focused row's NumID becomes the suggested file name.
            if (GTDListGrid.View.FocusedRow != null)
            {
                SaveToFile(((DocData) GTDListGrid.View.FocusedRow).ID, ((DocData) GTDListGrid.View.FocusedRow).NumID);
            }
        }

        /// <summary>
        /// Builds an .xd3 file. Its Root element carries the document type, today's date as
        /// dd.MM.yyyy, Version 4 and FileType 2, and wraps the declaration's XmlProperties plus a
        /// RelationsDocuments block. That block holds the newest non-deleted DTS, KTS and KDT
        /// attached to this declaration. Nothing happens if the save dialog is cancelled.
        /// </summary>
        public void SaveToFile(Guid id, string file)
        {
            SaveFileDialog sf = new SaveFileDialog {Filter = @"*.xd3|*.xd3", FileName = file};
            if (sf.ShowDialog() == true)
            {
                // get xml file
                SqlCommand getXmlCmd = new SqlCommand
                {
                    Connection = AppData.Connection,
                    CommandText = @"select [XmlProperties] from GTD where [ID] = @ID"
                };
                getXmlCmd.Parameters.AddWithValue("ID", id);                
                // The "as string" cast yields null when no row is found or the value is DBNull,
                // and a null interpolates as empty text in the result.
                string gtdXml = getXmlCmd.ExecuteScalar() as string;
                
                getXmlCmd = new SqlCommand();
                getXmlCmd.Connection = MSSQLUtils.Connection;
                string dts = null;
                getXmlCmd.CommandText =
                    @"select XMLProperties from DTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc";                
                getXmlCmd.Parameters.AddWithValue("Owner", (int) DocumentType.GTD);
                getXmlCmd.Parameters.AddWithValue("OwnerID", id);                
                // Ordering by CreateDate descending and reading only the first row picks the
                // newest related DTS. The KDT and KTS queries below follow the same pattern.
                using (var sqlDataReader = getXmlCmd.ExecuteReader())
                {
                    if (sqlDataReader.HasRows)
                    {
                        while (sqlDataReader.Read())
                        {
                            dts = sqlDataReader["XMLProperties"] as string;
                            break;
                        }
                    }
                }
                
                getXmlCmd = new SqlCommand();
                getXmlCmd.Connection = MSSQLUtils.Connection;
                string kdt = null;
                getXmlCmd.CommandText =
                    @"select XMLProperties from KDT where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc";                
                getXmlCmd.Parameters.AddWithValue("Owner", (int) DocumentType.GTD);
                getXmlCmd.Parameters.AddWithValue("OwnerID", id);                
                using (var sqlDataReader = getXmlCmd.ExecuteReader())
                {
                    if (sqlDataReader.HasRows)
                    {
                        while (sqlDataReader.Read())
                        {
                            kdt = sqlDataReader["XMLProperties"] as string;
                            break;
                        }
                    }
                }
                
                getXmlCmd = new SqlCommand();
                getXmlCmd.Connection = MSSQLUtils.Connection;
                string kts = null;
                getXmlCmd.CommandText =
                    @"select XMLProperties from KTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc";                
                getXmlCmd.Parameters.AddWithValue("Owner", (int) DocumentType.GTD);
                getXmlCmd.Parameters.AddWithValue("OwnerID", id);                
                using (var sqlDataReader = getXmlCmd.ExecuteReader())
                {
                    if (sqlDataReader.HasRows)
                    {
                        while (sqlDataReader.Read())
                        {
                            kts = sqlDataReader["XMLProperties"] as string;
                            break;
                        }
                    }
                }

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Sections are written in the order DTS, KTS, KDT, and absent ones are omitted.
                // With only a KDT the block is "<RelationsDocuments>", a KDT element wrapping its
                // XML, then "</RelationsDocuments>". With none it is an empty RelationsDocuments
                // element.
                sb.Append("<RelationsDocuments>\r\n");
                if (dts != null)
                {
                    sb.Append("<DTS>\r\n");
                    sb.Append(dts);
                    sb.Append("\r\n</DTS>\r\n");
                }

                if (kts != null)
                {
                    sb.Append("<KTS>\r\n");
                    sb.Append(kts);
                    sb.Append("\r\n</KTS>\r\n");
                }

                if (kdt != null)
                {
                    sb.Append("<KDT>\r\n");
                    sb.Append(kdt);
                    sb.Append("\r\n</KDT>\r\n");
                }
                sb.Append("</RelationsDocuments>");

                // The date is formatted with the application's FormatInfo.DateTimeFormat, not the
                // current culture.
                string result =
                    $"<Root DocumentType=\"{(int) DocumentType.GTD}\" Date=\"{DateTime.Today.ToString("dd.MM.yyyy", FormatInfo.DateTimeFormat)}\" Version=\"4\" FileType=\"2\">\r\n{gtdXml}\r\n{sb.ToString()}\r\n</Root>";
              
                FileUtils.WriteXD3(sf.FileName, result);
            }
        }

        /// <summary>
        /// Declarations with Status 2 are refused, and the user must answer Yes. When authorized,
        /// the cloud deletion runs first. If it throws, a warning is shown and the method returns
        /// before the local delete. After that the row is marked deleted locally and the whole list
        /// is reloaded rather than removed in place.
        /// </summary>
        private async void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            if (GTDListGrid.View.FocusedRow != null && DocList != null)
            {
                if (((DocData) GTDListGrid.View.FocusedRow).Status == 2)
                {
                    MessageBox.Show("Невозможно удалить декларацию с присвоенным номером декларации!", "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (MessageBox.Show("Вы действительно хотите удалить выбранный документ?", "Внимание!",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (AppData.IsAuthorized)
                    {
                        try
                        {
                            using (var scope = Bootstrap.Container.CreateScope())
                            {
                                var cloudService = scope.Resolve<ICloudService>();
                                await cloudService.DeleteDeclaration(((DocData) GTDListGrid.View.FocusedRow).ID);
                            }
                        }
                        catch
                        {
                            MessageBox.Show("Произошла ошибка при попытке удалить документ", "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }

                    Delete(((DocData) GTDListGrid.View.FocusedRow).ID);
                    ReloadDocuments();
                }
            }
        }

        public void Delete(Guid id)
        {
            SqlCommand cm = new SqlCommand();
            cm.Connection = AppData.Connection;
            cm.CommandText = "update [GTD] set [IsDeleted]=1 where [ID]=@ID ";
            cm.CommandText += "delete from [LastDocuments] where [id] =@id";
            cm.Parameters.AddWithValue("@ID", id);
            cm.ExecuteNonQuery();
        }

        /// <summary>
        /// The wait cursor is reset in the finally block even if loading throws. The grid is
        /// detached while DocList is cleared and refilled, so it sees the list only once it is
        /// complete. The last criteria recorded by FilterChanged is then put back.
        /// </summary>
        public void ReloadDocuments()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                GTDListGrid.ItemsSource = null;
                new DataShowBase();
                FillDocDataList();
                GTDListGrid.ItemsSource = DocList;
                if (filter != null)
                {
                    GTDListGrid.FilterCriteria = filter.Filter;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void DateEdit_EndDate_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            SetDateFilters();
        }

        private void SetDateFilters()
        {
            // Removing the existing GTDDate column filter first keeps repeated calls from stacking
            // date ranges.
            GTDListGrid.ClearColumnFilter("GTDDate");
            // The range is inclusive at both ends and is ANDed onto the current criteria. For
            // example, "IsOwner=true" becomes IsOwner=true AND GTDDate<=end AND GTDDate>=start.
            GTDListGrid.FilterCriteria = GTDListGrid.FilterCriteria &
                                        (new BinaryOperator("GTDDate", DateEdit_EndDate.DateTime,
                                             BinaryOperatorType.LessOrEqual)
                                         & new BinaryOperator("GTDDate", DateEdit_StrartDate.DateTime,
                                             BinaryOperatorType.GreaterOrEqual));
        }
        
        private void HyperlinkResetDates_OnClick(object sender, RoutedEventArgs e)
        {
            // Forcing the reset skips the registry pair and recomputes the range from the list, or
            // from today.
            ResetDateEdits(true);
        }

        /// <summary>
        /// The first source that applies sets the dates: the registry pair (unless forced), then
        /// the list's earliest and latest GTDDate, then today for both.
        /// </summary>
        private void ResetDateEdits(bool force_reset=false)
        {
            if (!force_reset && dateTimes_filter_winreg?.Length == 2)
            {
                DateEdit_StrartDate.EditValue = dateTimes_filter_winreg[0];
                DateEdit_EndDate.EditValue = dateTimes_filter_winreg[1];
                return;
            }
            
            if (DocList?.Any() == true)
            {
                // GTDDate is nullable here. Min and Max skip nulls, so if every row has a null
                // date, today is used instead.
                var minDate = DocList?.Min(s => s.GTDDate);
                var maxDate = DocList?.Max(s => s.GTDDate);
                // The end date is never earlier than today. If the latest declaration date is
                // before today, the end becomes today. A null maxDate compares false here and then
                // falls back to today below.
                if (maxDate < DateTime.Today)
                    maxDate = DateTime.Today;
                DateEdit_EndDate.EditValue = maxDate ?? DateTime.Today;
                DateEdit_StrartDate.EditValue = minDate ?? DateTime.Today;
                return;
            }

            DateEdit_EndDate.EditValue = DateTime.Today;
            DateEdit_StrartDate.EditValue = DateTime.Today;
        }

        private void UcStart_OnLoaded(object sender, RoutedEventArgs e)
        {
            isloaded = true;
        }
    }
}
