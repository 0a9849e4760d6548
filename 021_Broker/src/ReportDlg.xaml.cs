/*
 * Runs reports for the user. The user picks a report, a date range, a set of users and a selection
 * mode, runs the report into a DataTable shown in a grid, and then exports the rows the grid shows
 * to Excel or writes a 1C file. Assigning Report clears any previous result and rebuilds the
 * selection list and the 1C button layout. bSelect_Click passes this window to the report as its
 * progress sink before calling Select, so the progress-bar methods below run while the selection
 * is in progress. After a selection, documents the report skipped can be saved to an Excel list.
 * Bindings are created in the constructor after InitializeComponent. They tie the date editors and
 * the report combo two-way to this window's properties, and the user field one-way to fUsers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Data;
using System.Windows.Threading;
using ClosedXML.Excel;
using System.Threading;
using BrokerDataClasses;
using BrokerDataClasses.Reports;
using Microsoft.Win32;
using System.IO;
using static BrokerDataClasses.EnumHelper;
using BrokerDataClasses.Reports.Auxiliary;
using CommonLib.Services;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для ReportDlg.xaml
    /// </summary>
    public partial class ReportDlg : Window, Core.IProgress
    {
        #region ProgressBar

        /// <summary>
        /// Created only by BeginProgressBar. SetTitel, DoProgressBar and EndProgressBar check for
        /// null, so a report that calls them before BeginProgressBar is ignored rather than
        /// failing.
        /// </summary>
        private CommonLib.ProgressWindow progressWin;

        public void BeginProgressBar(string title)
        {
            // The window caption is fixed. The title argument becomes the window's text line, not
            // its caption.
            this.progressWin = new CommonLib.ProgressWindow(display_numbers: false, caption: "Формирование отчета");
            this.progressWin.CloseInterval = TimeSpan.FromMinutes(30);
            this.progressWin.Show();
            this.progressWin.SetText(title);
            // Lets the new window render before the report continues its work on the UI thread.
            this.DoEvents();
        }

        public void SetTitel(string text)
        {
            if (this.progressWin != null)
            {
                this.progressWin.SetText(text);
            }
        }

        public void DoProgressBar(double percentage)
        {
            if (this.progressWin == null)
                return;
            this.progressWin.SetValue(percentage);
            this.DoEvents();
        }

        public void EndProgressBar()
        {
            if (this.progressWin == null)
                return;
            this.progressWin.Close();
            this.DoEvents();
        }

        /// <summary>
        /// Invoking an empty delegate synchronously at Background priority makes the dispatcher
        /// first handle queued work of higher priority, such as layout, rendering and input.
        /// Without it, progress updates made during a long synchronous report would not appear
        /// until the report finished.
        /// </summary>
        private void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                                  new ThreadStart(delegate { }));
        }
        #endregion

        /// <summary>
        /// The users the report is filtered by, passed to Select as the string from GetUserString.
        /// It is edited only through a copy in eUsers_DefaultButtonClick and overwritten only when
        /// that dialog returns true.
        /// </summary>
        private readonly ReportUserList fUsers;
        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Result of the last Select. It is null before any selection and after the report changes.
        /// b1C_Click uses it as proof that a selection produced rows.
        /// </summary>
        private DataTable fData;

        private ReportInfo fReport;
        public ReportInfo Report
        {
            get { return fReport; }
            set
            {
                // Skips the reset when the same report is assigned again, so a binding that writes
                // back the current value does not wipe the grid.
                if (fReport != value)
                {
                    fReport = value;

                    // Drops the previous report's rows and columns. It also unbinds the record
                    // counter, which bSelect_Click bound to the grid's VisibleRowCount, so the
                    // counter shows 0 until the next selection.
                    fData = null;
                    grid.ItemsSource = null;
                    grid.Columns.Clear();
                    BindingOperations.ClearBinding(txtRecordCount, TextBlock.TextProperty);
                    txtRecordCount.Text = "0";

                    if (fReport is null)
                    {
                        b1C.Visibility = Visibility.Hidden;
                        // The selection combo and its header keep a right margin of 173 when the
                        // 1C button is hidden. When the button is visible, the margin shrinks to
                        // 123, which places them 50 units further right.
                        cbReportDTSelection.Margin = new Thickness(0, 0, 173, 23);
                        tbReportDTSelectionHeader.Margin = new Thickness(0, 0, 173, 43);
                    }
                    else 
                    {
                        b1C.Visibility = fReport.Show1CButton ? Visibility.Visible : Visibility.Hidden;
                        cbReportDTSelection.Margin = fReport.Show1CButton ? new Thickness(0, 0, 123, 23) : new Thickness(0, 0, 173, 23);
                        tbReportDTSelectionHeader.Margin = fReport.Show1CButton ? new Thickness(0, 0, 123, 43) : new Thickness(0, 0, 173, 43);

                        // The Transit report offers its own selection values; every other report
                        // shares ReportDTSelectionEnum. Preselecting the first item means
                        // bSelect_Click finds a selected value whenever the list is not empty.
                        var enumList = fReport.ID == ReportID.Transit
                                            ? EnumHelper.GetEnumValuesWithDisplayNames(typeof(ReportTransitSelectionEnum))
                                            : EnumHelper.GetEnumValuesWithDisplayNames(typeof(BrokerDataClasses.Reports.ReportDTSelectionEnum));
                        cbReportDTSelection.ItemsSource = enumList;
                        cbReportDTSelection.SelectedItem = enumList.FirstOrDefault();
                    } 
                
                }
            }
        }
        /// <summary>
        /// BeginDate defaults to the first day of the current month and EndDate to today; on the
        /// 17th of a month, for example, the range runs from the 1st to the 17th. Report is
        /// assigned only after InitializeComponent because its setter touches grid, b1C and the
        /// combo boxes.
        /// </summary>
        public ReportDlg()
        {
            fUsers = new ReportUserList();
            BeginDate = DateTime.Today;
            BeginDate = new DateTime(BeginDate.Year, BeginDate.Month, 1);
            EndDate = DateTime.Today;
            InitializeComponent();
            if (AppData.ReportList.Count > 0)
                Report = AppData.ReportList[0];
            Binding b;

            b = new Binding("BeginDate");
            b.Source = this;
            b.Mode = BindingMode.TwoWay;
            eBeginDate.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, b);
            
            b = new Binding("EndDate");
            b.Source = this;
            b.Mode = BindingMode.TwoWay;
            eEndDate.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, b);

            b = new Binding("Report");
            b.Source = this;
            b.Mode = BindingMode.TwoWay;
            eReport.ItemsSource = AppData.ReportList;
            eReport.SetBinding(DevExpress.Xpf.Editors.ComboBoxEdit.EditValueProperty, b);
            

            // One-way, because the user field only displays the list. Changes go through the
            // dialog opened by its button.
            b = new Binding("StringValue");
            b.Source = fUsers;
            b.Mode = BindingMode.OneWay;
            eUsers.SetBinding(DevExpress.Xpf.Editors.ButtonEdit.EditValueProperty, b);
        }

        private void bSelect_Click(object sender, RoutedEventArgs e)
        {
            if (Report is null)
            {
                MessageBox.Show(this, "Выберите отчет.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                eReport.Focus();
                return;
            }

            // Reports of this kind first ask for their party source. Cancelling that dialog
            // returns before the grid is cleared, so the previous result stays visible.
            if (Report is ITETT1Report itett1Report) 
            {
                var partyDialog = new ForeignGoodsParametersWindow(itett1Report.PartySource) { Owner = this };
                var r1 = partyDialog.ShowDialog();
                if (r1 != true)
                    return;

                itett1Report.PartySource = partyDialog.PartySource;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                grid.ItemsSource = null;
                grid.Columns.Clear();
                // Routes the report's progress calls to this window's progress bar.
                Report.Progress = this;
             

                if (cbReportDTSelection.SelectedItem is EnumValueItem eutr)
                {
                    Report.ReportDTSelection = (int)eutr.Value;

                    // The metric name joins the lower-cased report ID and selection value, in the
                    // form "auxiliary_programs_report_" + id + "_" + value.
                    Metrics.Inc("auxiliary_programs_report_" + Report.ID.ToString().ToLower() + "_" + eutr.Value.ToString().ToLower());
                }

                fData = Report.Select(BeginDate, EndDate, fUsers.GetUserString());
                if (fData != null)
                {
                    // Adds one grid column per DataTable column. FieldName ties the column to the
                    // data, and Header comes from the column caption.
                    for (int i = 0; i < fData.Columns.Count; i++)
                    {
                        var clmn = new DevExpress.Xpf.Grid.GridColumn
                        {
                            FieldName = fData.Columns[i].ColumnName,
                            Header = fData.Columns[i].Caption,
                            Width = 150,
                            AutoFilterCondition = DevExpress.Xpf.Grid.AutoFilterCondition.Contains
                        };
                        grid.Columns.Add(clmn);
                    }
                    grid.ItemsSource = fData;
                    // The counter follows VisibleRowCount, so it shows the number of rows left
                    // after the user filters the grid.
                    txtRecordCount.SetBinding(TextBlock.TextProperty,
                                              new Binding("VisibleRowCount")
                                              {
                                                  Source = grid, Mode = BindingMode.OneWay
                                              });
                }
            }
            finally
            {
                // Restores the cursor even if Select throws. The exception still propagates, so
                // ShowSkippedDocuments is not reached in that case.
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            // Reads SkippedDocuments from the report after Select has run.
            ShowSkippedDocuments(Report.SkippedDocuments);
        }

        /// <summary>
        /// Does nothing when there are no skipped IDs. Otherwise it offers a choice: "Список ДТ"
        /// yields true, and "Закрыть" yields false and ends the method.
        /// </summary>
        private void ShowSkippedDocuments(ReportSkippedDocuments skipped)
        {
            if (skipped is null || skipped.DocumentIds.Count == 0)
                return;

            var dialogService = BrokerDataClasses.Bootstrap.Container.Resolve<BrokerDataClasses.Service.Dialogs.IDialogService>();
            var userResult = dialogService.ShowOptions(
                    "Внимание!",
                    skipped.Message,
                    new BrokerDataClasses.Service.Dialogs.DialogOptionsSettings
                    {
                        Icon = BrokerDataClasses.Service.Dialogs.DialogIcon.Warning,
                        Layout = new BrokerDataClasses.Service.Dialogs.DialogLayoutOptions
                        {
                            PrimaryPlacement = BrokerDataClasses.Service.Dialogs.PrimaryPlacement.Left,
                            CancelOnRight = true,
                        },
                    },
                    new BrokerDataClasses.Service.Dialogs.DialogOption<bool>("Список ДТ", true, isThemed: true),
                    BrokerDataClasses.Service.Dialogs.DialogOption<bool>.Cancel("Закрыть", false, emphasis: BrokerDataClasses.Service.Dialogs.DialogOptionEmphasis.Secondary)
                );

            if (userResult == false)
                return;

            SaveFileDialog save = new SaveFileDialog()
            {
                Filter = "*.xlsx|*.xlsx",
                FileName = "ДТ без данных декларанта в гр. 54.xlsx",
            };
            if (save.ShowDialog(this) != true) 
                return;

            Mouse.OverrideCursor = Cursors.Wait; 
            try
            {
                // Deletes an existing file first, so the export writes a fresh workbook instead of
                // meeting an old one.
                if (File.Exists(save.FileName))
                    File.Delete(save.FileName);

                DocCatalogExcelExport.Save(save.FileName, skipped.DocumentIds);
            }
            catch (Exception e) 
            {
                // On failure the error is shown and the method returns before trying to open the
                // file. The finally block resets the cursor again, which does no harm.
                Mouse.OverrideCursor = Cursors.Arrow;
                MessageBox.Show(this, $"Ошибка: {e.Message}", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            { 
                Mouse.OverrideCursor = Cursors.Arrow;
            }

            try
            {
                // Opens the file with the shell's associated application. If that fails, only a
                // message is shown and the saved file remains.
                Process.Start(new ProcessStartInfo(save.FileName));
            }
            catch 
            {
                MessageBox.Show(this, $"Файл типа \"Электронная таблица Excel\" успешно сформирован, но не удается его открыть. Попробуйте открыть его в ручную \n\n Файл - {save.FileName}", "Внимание", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Exports only the rows the grid currently shows after filtering, taken from
        /// GetFilteredDataTable. A missing result or an empty result stops with a message.
        /// </summary>
        private void bExport_Click(object sender, RoutedEventArgs e)
        {
            if (Report is null)
            {
                MessageBox.Show(this, "Выберите отчет.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                eReport.Focus();
                return;
            }
            var dt = GetFilteredDataTable();
            if (dt is null || dt.Rows.Count == 0)
            {
                MessageBox.Show(this, "Нет данных для отчета или применен некорректный фильтр. Сделайте выборку или отредактируйте фильтр.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                bSelect.Focus();
                return;
            }
            SaveFileDialog save = new SaveFileDialog()
            {
                Filter = "*.xlsx|*.xlsx"
            };
            var r = save.ShowDialog();

            if (r is true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                string s;
                try
                {
                    if (File.Exists(save.FileName))
                        File.Delete(save.FileName);
                    // SaveToFile returns the path it wrote. A null or empty path skips the success
                    // message and the attempt to open the file.
                    s = Report.SaveToFile(save.FileName, dt);
                }
                finally 
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
                    
                if (!String.IsNullOrEmpty(s))
                {
                    MessageBox.Show(this, "Отчет успешно сформирован!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    try
                    {
                      Process.Start(new ProcessStartInfo(s));
                    }
                    catch
                    {
                        MessageBox.Show($"Файл типа \"Электронная таблица Excel\" успешно сформирован, но не удается его открыть. Попробуйте открыть его в ручную \n\n Файл - {s}", "Внимание", MessageBoxButton.OK);
                    }
                }
                    
                // Runs after every confirmed save dialog, whether or not the export produced a
                // path.
                GC.Collect();
            }
        }

        private void bExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void bReportInfo_Click(object sender, RoutedEventArgs e)
        {
            if (Report is null) 
                return;
            ReportInfoDlg dlg = new ReportInfoDlg(Report);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Requires a selection with rows. SaveTo1C receives only the file name, so the grid filter
        /// does not limit what it writes. The dialog suggests the report's File1CName as the file
        /// name.
        /// </summary>
        private void b1C_Click(object sender, RoutedEventArgs e)
        {
            if (Report is null)
            {
                MessageBox.Show(this, "Выберите отчет.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                eReport.Focus();
                return;
            }
            if (fData is null || fData.Rows.Count == 0)
            {
                MessageBox.Show(this, "Нет данных для отчета. Сделайте сначала выборку.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                bSelect.Focus();
                return;
            }
            SaveFileDialog save = new SaveFileDialog();
            save.FileName = Report.File1CName;
            save.Filter = "*.rp1c|*.rp1c";
            var r = save.ShowDialog();

            if (r is true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    if (File.Exists(save.FileName))
                        File.Delete(save.FileName);
                     Report.SaveTo1C(save.FileName);
                }
                finally 
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
                    
                    
                // Shown whenever SaveTo1C returns without throwing.
                MessageBox.Show(this, "Отчет успешно сформирован!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// The dialog edits a copy, so Cancel leaves fUsers untouched. Only a true result copies
        /// the edited list back with Assign.
        /// </summary>
        private void eUsers_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            ReportUserList list = new ReportUserList();
            list.Assign(fUsers);
            ReportUsersWindow frm = new ReportUsersWindow(list);
            frm.Owner = this;

            var r = frm.ShowDialog();
            if (r is true)
                fUsers.Assign(frm.UserList);
        }

        /// <summary>
        /// Builds a table with the source schema (Clone copies structure, not rows) and imports
        /// each visible row in display order. For example, with 100 rows and a filter that leaves
        /// 3, the result holds those 3. It returns null when the grid holds no DataTable or shows
        /// no rows. Negative row handles are not data rows and are skipped.
        /// </summary>
        private DataTable GetFilteredDataTable()
        {
            var sourceTable = grid.ItemsSource as DataTable;
            if (sourceTable == null)
                return null;
            int rCount = grid.VisibleRowCount;
            if (rCount == 0)
                return null;

            var filtTable = sourceTable.Clone();
            for (int i = 0; i < rCount; i++)
            {
                int r = grid.GetRowHandleByVisibleIndex(i);
                if (r >= 0)
                {
                    var row = grid.GetRow(r) as DataRowView;
                    if (row != null)
                        filtTable.ImportRow(row.Row);
                }
            }
            return filtTable;
        }

    }
}
