/*
 * Acts as the start page for one kind of document: it shows a recent-documents list, a catalog
 * grid and a templates grid for the DataShowBase assigned to DataSource, and passes button and
 * menu actions on to that data source. Assigning DataSource starts everything: it restores a saved
 * date range from the registry, picks the date column to filter on, sets up bindings and calls the
 * tab handler to load the selected list. The visible catalog rows come from three things together:
 * the shared GridFilterStore given to the constructor, the owner radio buttons and the two date
 * edits. SetDateFilters rebuilds the date part of that filter and, once the control has loaded,
 * saves the range back. Grid layouts are restored and saved through GridHelper and
 * GridLayoutManager, and an older XML layout kept in the registry is read once, converted and
 * removed. For declaration data sources the control can also export chosen or visible documents as
 * files into two subfolders of a chosen folder.
 */
using BrokerDataClasses;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using CommonLib.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using Microsoft.Win32;

namespace Broker
{
	/// <summary>
	/// Логика взаимодействия для ucStart.xaml
	/// </summary>
	public partial class ucStart : UserControl, IDocStart
	{
        #region Данные
        /// <summary>
        /// Backing field for DataSource. Handlers such as bNewGTD_Click call through it without a
        /// check, so DataSource must be assigned before the user can act on the page.
        /// </summary>
        DataShowBase fDataSource;
        /// <summary>
        /// The setter does its work in a fixed order: restore the date range, choose the date
        /// column, bind the lists and captions, then load the current tab. The tab load uses
        /// fDateFilterName and dateTimes_filter_winreg, so those two must be set first.
        /// </summary>
        public BrokerDataClasses.DataShowBase DataSource
        {
            get
            {
                return fDataSource;
            }
            set
            {
                fDataSource = value;
                if(fDataSource != null)
                {
                    // The registry value name is "DateFilters" plus the data source's full type
                    // name, so each document type keeps its own date range. IsNullOrEmpty covers
                    // both a missing key (null) and a missing value (the "" default).
                    string typename = DataSource.GetType().FullName;
                    string date_jsonboard = (string) Registry.GetValue(@"HKEY_CURRENT_USER\Software\Sector\D-Sector TS\StartPageState\",
                            "DateFilters" + typename, "");
                    if (!string.IsNullOrEmpty(date_jsonboard))
                    {
                        // The expected form is "start;end", as written with the short "d" date
                        // format by SetDateFilters and ResetDateEdits. Any other number of parts
                        // leaves dateTimes_filter_winreg as it was.
                        string[] array = date_jsonboard.Split(';');

                        if (array.Length == 2)
                        {
                            dateTimes_filter_winreg = new DateTime[2];
                            // If either half fails to parse, the whole pair is dropped, so
                            // ResetDateEdits works out the range from the data instead.
                            // DateTime.Parse uses the current culture, which is the same culture
                            // the "d" format used when the value was written.
                            try
                            {
                                dateTimes_filter_winreg[0] = DateTime.Parse(array[0]);
                                dateTimes_filter_winreg[1] = DateTime.Parse(array[1]);
                            }
                            catch (FormatException)
                            {
                                dateTimes_filter_winreg = null;
                            }
                        }
                    }
                }
                // Chooses which DocData date property the date filter and ResetDateEdits use.
                // GTDDataShow uses GTDDate, the four listed types use CreateDate, and any other
                // type keeps the current value, which starts as "GTDDate".
                // TransportDecl.TransDataShow is matched by its type-name string rather than by
                // type.
                if (value is GTDDataShow)
                    fDateFilterName = "GTDDate";
                else if (value is Broker.ExpresDT.ExpresDTInfo || value is Broker.StatementDT.StatementDTDataShow || value is Broker.Statement.StatementDataShow || value.GetType().FullName == "TransportDecl.TransDataShow")
                    fDateFilterName = "CreateDate";
                // The recent list is bound first and then refilled through the data source.
                listBox1.ItemsSource = fDataSource.LastDocList;
                fDataSource.FillLastDocDataList();
                // Two-way binding, so the caption on the page and the data source's Caption stay
                // in step.
                Binding binding = new Binding();
                binding.Source = fDataSource;
                binding.Path = new PropertyPath("Caption");
                binding.Mode = BindingMode.TwoWay;
                textBlock1.SetBinding(TextBlock.TextProperty, binding);

                binding = new Binding();
                binding.Source = fDataSource;
                binding.Path = new PropertyPath("CaptionNewVEDGTD");
                NewDTFromVed_text.SetBinding(TextBlock.TextProperty, binding);
                // The visibility of the "new from VED" button is set once here, not bound. A later
                // change to CaptionNewVEDGTD updates the button text but does not show or hide the
                // button.
                if (!string.IsNullOrEmpty(fDataSource.CaptionNewVEDGTD))
                    NewDTFromVed.Visibility = Visibility.Visible;
                else
                    NewDTFromVed.Visibility = Visibility.Collapsed;

                Version.Text = AppData.VERSION;
                binding = new Binding();
                binding.Source = fDataSource;
                binding.Path = new PropertyPath("CaptionNewDoc");
                bNewGTD.SetBinding(Button.ContentProperty, binding);
                // The second new-document button gets a binding only when CaptionNewDoc2 is
                // non-empty when the data source is assigned. Otherwise the button is collapsed.
                if (!string.IsNullOrEmpty(fDataSource.CaptionNewDoc2))
                {
                    binding = new Binding();
                    binding.Source = fDataSource;
                    binding.Path = new PropertyPath("CaptionNewDoc2");
                    bNewGTD2.SetBinding(Button.ContentProperty, binding);
                }
                else
                    bNewGTD2.Visibility = Visibility.Collapsed;

                // Calls the tab-selection handler directly to load the list for whichever tab is
                // already selected. The handler does not read its arguments, so null is passed for
                // both.
                dXTabControl1_SelectionChanged(null, null);

                // The menu item for setting the document number is offered only for declaration
                // data sources.
                menuSetNum.Visibility = value is GTDDataShow ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion Данные

        /// <summary>
        /// Filter store passed in by the owner. The double-click handler copies the grid's filter
        /// into it, and ReloadDocuments and ResetGridState copy it back. That lets the filter
        /// survive when the page is rebuilt. ReloadDocuments allows it to be null, but
        /// ResetGridState reads filters.Filter with no check.
        /// </summary>
        GridFilterStore filters;

        /// <summary>
        /// Name of the DocData date field that SetDateFilters filters on and ResetDateEdits takes
        /// its range from. It is always "GTDDate" or "CreateDate".
        /// </summary>
        string fDateFilterName = "GTDDate";
        public ucStart(GridFilterStore x)
		{
            filters = x;

            InitializeComponent();
            // The built-in filter panel is hidden. The radio buttons and date edits set the filter
            // instead.
            GTDListView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
        }

        /// <summary>
        /// Tab index 0 is the document catalog and index 1 is the templates tab. The tab-selection
        /// handler uses the same indexes.
        /// </summary>
        public bool IsCatalogTabOpened
        {
            get
            {
                return dXTabControl1.SelectedIndex == 0;
            }
        }
        public bool IsTemplatesTabOpened
        {
            get
            {
                return dXTabControl1.SelectedIndex == 1;
            }
        }

        /// <summary>
        /// Gives callers direct access to the catalog grid, its view and the templates grid, for
        /// example so they can add columns or read the selection.
        /// </summary>
        public GridControl GridDocuments
        {
            get { return GTDListGrid; }
        }

        public TableViewEx ViewDocuments
        {
            get
            {
                return GTDListView;
            }
        }

        public GridControl GridTemplates
        {
            get { return gridTemplates; }
        }

        private void dXTabControl1_SelectionChanging(object sender, TabControlSelectionChangingEventArgs e)
        {
        }

        private void dXTabControl1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Date range restored from the registry by the DataSource setter. It is null when no range
        /// is stored or the stored text does not parse, and ResetDateEdits then works out the range
        /// from the loaded documents.
        /// </summary>
        private System.DateTime[] dateTimes_filter_winreg;

        /// <summary>
        /// Sets the header text and width of the g54_header column. The width defaults to 95 when
        /// not given.
        /// </summary>
        public void SetHeader(string h, int w = 95)
        {
            g54_header.Header = h;
            g54_header.Width = w;
        }

        /// <summary>
        /// Only the value 1 has an effect: it hides six catalog columns and the whole templates
        /// tab. Any other value changes nothing.
        /// </summary>
        public void HideColums(byte i = 0)
        {
            if (i == 1)
            {
                econsignee.Visible = false;
                edocs.Visible = false;
                eg5.Visible = false;
                ega.Visible = false;
                eproc.Visible = false;
                clmKeyNum.Visible = false;
                tabTemplates.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Replaces the columns of both grids with a fixed set and renames the catalog tab, radio
        /// buttons and open button. Each column gets an explicit Name, so SetGridColumnNames leaves
        /// these names unchanged.
        /// </summary>
        public void SetStatementMode()
        {
            GTDListGrid.Columns.Clear();
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmNumber", FieldName = "Num", Header = "Номер", Width = 100 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmCreateDate", FieldName = "CreateDate", Header = "Дата создания", Width = 100 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmComment", FieldName = "Comment", Header = "Комментарий", Width = 200 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmProc", FieldName = "Proc", Header = "Процедура", Width = 200 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmForwarder", FieldName = "forwarder", Header = "Отправитель", Width = 200 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmConsignee", FieldName = "consignee", Header = "Получатель", Width = 200 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmCountGoody", FieldName = "CountGoody", Header = "Кол-во товаров", Width = 200 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmUser", FieldName = "User", Header = "Пользователь", Width = 100 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmDocumentType", FieldName = "StatementDocumentTypeStr", Header = "Тип документа", Width = 120 });

            gridTemplates.Columns.Clear();
            gridTemplates.Columns.Add(new GridColumn { Name = "clmNumber", FieldName = "Num", Header = "Номер", Width = 100 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmCreateDate", FieldName = "CreateDate", Header = "Дата создания", Width = 100 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmComment", FieldName = "Comment", Header = "Комментарий", Width = 200 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmProc", FieldName = "Proc", Header = "Процедура", Width = 200 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmForwarder", FieldName = "forwarder", Header = "Отправитель", Width = 200 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmConsignee", FieldName = "consignee", Header = "Получатель", Width = 200 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmCountGoody", FieldName = "CountGoody", Header = "Кол-во товаров", Width = 200 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmUser", FieldName = "User", Header = "Пользователь", Width = 100 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmDocumentType", FieldName = "StatementDocumentTypeStr", Header = "Тип документа", Width = 120 });


            tabDocs.Header = "Каталог документов";
            rbAllUsers.Content = "Документы всех пользователей (только чтение)";
            rbAllTemplates.Content = "Документы всех пользователей (только чтение)";
            bOpenSelectedDocument.Content = "Открыть сохраненный";
        }

        /// <summary>
        /// Same as SetStatementMode, except the catalog grid gets an extra NumID column first and
        /// neither grid gets the document-type column.
        /// </summary>
        public void SetStatementDTMode()
        {
            GTDListGrid.Columns.Clear();
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmNumID", FieldName = "NumID", Header = "Номер", Width = 100 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmNumber", FieldName = "Num", Header = "Номер (гр. А)", Width = 100 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmCreateDate", FieldName = "CreateDate", Header = "Дата создания", Width = 100 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmComment", FieldName = "Comment", Header = "Комментарий", Width = 200 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmProc", FieldName = "Proc", Header = "Процедура", Width = 200 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmForwarder", FieldName = "forwarder", Header = "Отправитель", Width = 200 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmConsignee", FieldName = "consignee", Header = "Получатель", Width = 200 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmCountGoody", FieldName = "CountGoody", Header = "Кол-во товаров", Width = 200 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmUser", FieldName = "User", Header = "Пользователь", Width = 100 });

            gridTemplates.Columns.Clear();
            gridTemplates.Columns.Add(new GridColumn { Name = "clmNumber", FieldName = "Num", Header = "Номер", Width = 100 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmCreateDate", FieldName = "CreateDate", Header = "Дата создания", Width = 100 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmComment", FieldName = "Comment", Header = "Комментарий", Width = 200 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmProc", FieldName = "Proc", Header = "Процедура", Width = 200 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmForwarder", FieldName = "forwarder", Header = "Отправитель", Width = 200 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmConsignee", FieldName = "consignee", Header = "Получатель", Width = 200 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmCountGoody", FieldName = "CountGoody", Header = "Кол-во товаров", Width = 200 });
            gridTemplates.Columns.Add(new GridColumn { Name = "clmUser", FieldName = "User", Header = "Пользователь", Width = 100 });

            tabDocs.Header = "Каталог документов";
            rbAllUsers.Content = "Документы всех пользователей (только чтение)";
            rbAllTemplates.Content = "Документы всех пользователей (только чтение)";
            bOpenSelectedDocument.Content = "Открыть сохраненный";
        }

        /// <summary>
        /// Adds two columns after the columns already present instead of replacing the set.
        /// </summary>
        public void SetTransitMode()
        {
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmTransitResolution", FieldName = "TransitResolutionStr", Header = "Решение", Width = 100 });
            GTDListGrid.Columns.Add(new GridColumn { Name = "clmTransitMovementFeature", FieldName = "TransitMovementFeature", Header = "Особенность перемещения", Width = 150 });
        }

        /// <summary>
        /// Runs synchronously even though it returns a Task, and hands back an already completed
        /// task. ItemsSource is cleared before FillDocDataList runs, so the grid does not show the
        /// list while it is being rebuilt. The finally block resets the wait cursor even if the
        /// refill throws.
        /// </summary>
        public Task ReloadDocuments()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                GTDListGrid.ItemsSource = null;
                fDataSource.FillDocDataList();
                GTDListGrid.ItemsSource = fDataSource.DocList;
                // When a store exists, its filter replaces the grid's criteria, and SetDateFilters
                // then ANDs the date bounds onto that filter.
                if (filters != null)
                {
                    GTDListGrid.FilterCriteria = filters.Filter;
                    SetDateFilters();
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Marked async but awaits nothing, so it runs to the end on the calling thread. Tab 0
        /// refills the documents and resets the date edits. Tab 1 refills the templates. The early
        /// return when no data source is set still goes through finally, so the cursor is reset.
        /// </summary>
        private async void dXTabControl1_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (fDataSource == null)
                    return;
                if (dXTabControl1.SelectedIndex == 0 && GTDListGrid != null)
                {
                    if (fDataSource != null)
                    {
                        GTDListGrid.ItemsSource = null;
                        fDataSource.FillDocDataList();
                    }
                    GTDListGrid.ItemsSource = fDataSource.DocList;
                    // Done after the list is filled, because ResetDateEdits may take its date span
                    // from the newly loaded DocList.
                    ResetDateEdits();

                    return;
                }
                if (dXTabControl1.SelectedIndex == 1 && gridTemplates != null)
                {
                    if (fDataSource != null)
                    {
                        gridTemplates.ItemsSource = null;
                        fDataSource.FillTemplateList();
                    }
                    gridTemplates.ItemsSource = fDataSource.TemplateList;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// The current filter is saved into the shared store first, so it can be applied again if
        /// opening the document rebuilds the page. Opening happens only when the hit test lands on
        /// a row or row cell. A double-click on a header, for example, opens nothing.
        /// </summary>
        private void GTDListGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            filters.Filter = GTDListGrid.FilterCriteria;

            TableViewHitInfo hitInfo = GTDListView.CalcHitInfo(e.OriginalSource as DependencyObject);
            if (hitInfo != null)
                if (hitInfo.HitTest == TableViewHitTest.RowCell || hitInfo.HitTest == TableViewHitTest.Row)
                    if (GTDListGrid.View.FocusedRow != null)
                    {
                        fDataSource.OpenDoc(((DocData)GTDListGrid.View.FocusedRow).ID);
                    }

        }
        private void bNewGTD_Click(object sender, RoutedEventArgs e)
        {
            fDataSource.NewDoc();
        }

        /// <summary>
        /// Opens the selected recent document on mouse-up. Because the item stays selected,
        /// clicking it again opens it again.
        /// </summary>
        private void listBox1_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (listBox1.SelectedItem != null)
            {
                fDataSource.OpenDoc(((LastDocData)listBox1.SelectedItem).ID);
            }
        }

        private void bNewGTD2_Click(object sender, RoutedEventArgs e)
        {
            fDataSource.NewDoc2();
        }

        private void NewDTFromVed_Click(object sender, RoutedEventArgs e)
        {
            fDataSource.NewDocFromVED();
        }

        /// <summary>
        /// The usage counter goes up only when the radio button has focus, so a change made by code
        /// without focusing the button is not counted. The filter is reapplied in every case.
        /// </summary>
        private void rbCurrentUser_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as RadioButton)?.IsFocused == true)
            {
                Metrics.Inc("dtlist_declaration_list_filter_current_changed");
            }
            SetFilter();
        }

        private void rbAllUsers_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as RadioButton)?.IsFocused == true)
            {
                Metrics.Inc("dtlist_declaration_list_filter_all_changed");
            }
            SetFilter();
        }
        /// <summary>
        /// "Current user" shows only rows whose IsOwner is true. "All users" clears the filter
        /// string. Assigning FilterString replaces the grid's whole filter, including any date
        /// bounds added by SetDateFilters, until those are applied again.
        /// </summary>
        private void SetFilter()
        {
            GTDListGrid.FilterString = rbCurrentUser.IsChecked == true ? "IsOwner=true" : "";
        }

        /// <summary>
        /// Marked async but awaits nothing. It opens the focused catalog row, if there is one.
        /// </summary>
        private async void bOpenSelectedDocument_Click(object sender, RoutedEventArgs e)
        {
            if (GTDListGrid.View.FocusedRow != null)
            {
                fDataSource.OpenDoc(((DocData)GTDListGrid.View.FocusedRow).ID);
            }
        }

        private void bCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            if (GTDListGrid.View.FocusedRow != null)
            {
                fDataSource.CreateCopy(((DocData)GTDListGrid.View.FocusedRow).ID);
            }
        }

        /// <summary>
        /// The usage counter goes up before the document is created from the focused template.
        /// </summary>
        private void bCreateFromTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (gridTemplates.View.FocusedRow != null)
            {
                Metrics.Inc("dt_created_from_template");
                fDataSource.CreateFromTemplate(((DocData)gridTemplates.View.FocusedRow).ID);
            }
        }

        private void bEditTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (gridTemplates.View.FocusedRow != null)
            {
                fDataSource.OpenDoc(((DocData)gridTemplates.View.FocusedRow).ID);
            }
        }

        private void bDeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (gridTemplates.View.FocusedRow != null)
            {
                fDataSource.DeleteTemplate(((DocData)gridTemplates.View.FocusedRow).ID);
            }
        }
        /// <summary>
        /// Uses the same owner rule as SetFilter, but on the templates grid with its own pair of
        /// radio buttons.
        /// </summary>
        void SetTemplateFilter()
        {
            gridTemplates.FilterString = rbMyTemplates.IsChecked == true ? "IsOwner=true" : "";
        }
        private void rbAllTemplates_Checked(object sender, RoutedEventArgs e)
        {
            SetTemplateFilter();
        }

        private void rbMyTemplates_Checked(object sender, RoutedEventArgs e)
        {
            SetTemplateFilter();
        }

        /// <summary>
        /// Passes both the ID and the NumID of the focused row to the data source's save routine.
        /// </summary>
        private void bSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            if (GTDListGrid.View.FocusedRow != null)
            {
                fDataSource.SaveToFile(((DocData)GTDListGrid.View.FocusedRow).ID, ((DocData)GTDListGrid.View.FocusedRow).NumID);
            }
        }

        /// <summary>
        /// The menu item reuses the button handler, which ignores its arguments.
        /// </summary>
        private void menuSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            bSaveToFile_Click(null, null);
        }

        #region Сохранение состояния
        /// <summary>
        /// Applies a saved layout to a grid. The new format is handed to GridHelper.RestoreLayout.
        /// The old format is XML with a Root element whose children describe columns by their
        /// FieldName attribute. Example: a child with FieldName="Num" Width="120"
        /// SortOrder="Ascending" Visible="1" VisibleIndex="0" makes the Num column 120 wide, sorted
        /// ascending, visible and first. A SearchVisible="true" attribute on Root opens the search
        /// panel.
        /// </summary>
        private void ResetGridState(GridControl grid, string xml, bool isOldFormat)
        {
            if (!isOldFormat)
            {
                GridHelper.RestoreLayout(xml, grid);
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            if (doc.HasChildNodes)
            {
                // local-name() matches the Root element whatever namespace it is in.
                XmlNode n = doc.SelectSingleNode("/*[local-name()='Root']");
                if (n != null)
                {
                    if (n.Attributes != null)
                    {
                        XmlAttribute attr = n.Attributes["SearchVisible"];
                        if (attr?.Value == "true")
                            grid.View.ShowSearchPanel(false);
                    }
                    // Each stored child is matched against every column. The inner loop stops at
                    // the first column with the same FieldName, so only that column takes the
                    // stored values.
                    for (int i = 0; i < n.ChildNodes.Count; i++)
                        for (int j = 0; j < grid.Columns.Count; j++)
                        {
                            if (grid.Columns[j].FieldName != n.ChildNodes[i].Attributes["FieldName"].Value)
                                continue;
                            // The width is parsed with the application's number format, and a
                            // failed parse leaves the width unchanged. The sort order name is
                            // matched ignoring case.
                            if (double.TryParse(n.ChildNodes[i].Attributes["Width"].Value,
                                System.Globalization.NumberStyles.Float, Core.FormatInfo.NumberFormat, out var width))
                                grid.Columns[j].Width = width;
                            if (Enum.TryParse(n.ChildNodes[i].Attributes["SortOrder"].Value, true, out ColumnSortOrder sortOrder))
                                grid.Columns[j].SortOrder = sortOrder;
                            // Visible="0" hides the column and any other value shows it. If the
                            // attribute is absent, visibility is left unchanged.
                            XmlAttribute visibility = n.ChildNodes[i].Attributes["Visible"];
                            if (visibility != null)
                                grid.Columns[j].Visible = visibility.Value != "0";
                            XmlAttribute visibilityIndex = n.ChildNodes[i].Attributes["VisibleIndex"];
                            // A missing or non-numeric VisibleIndex still keeps the width, sort
                            // and visibility already applied. Only the position is left unchanged.
                            if (visibilityIndex == null || !int.TryParse(visibilityIndex.Value, out var visibilityIndexValue))
                                break;
                            grid.Columns[j].VisibleIndex = visibilityIndexValue;
                            break;
                        }
                }
            }

            // After an old-format layout is applied it is saved again through SaveGridState in the
            // current format, so the registry fallback is needed only once.
            SaveGridState();
        }

        /// <summary>
        /// Stores the catalog grid layout under the data source's full type name. Once
        /// ResetGridColumns_click has set IsReseting, saving is skipped, so the layout removed
        /// there is not written back before the page reopens.
        /// </summary>
        public void SaveGridState()
        {
            if (IsReseting)
                return;
            var typename = DataSource.GetType().FullName;
            GridHelper.SaveLayout(typename, GTDListGrid);
        }

        /// <summary>
        /// Gives every unnamed catalog column the name "clm" plus its field name, so every column
        /// has a name before a layout is restored. For example, field "Num" becomes "clmNum".
        /// Columns that already have a name keep it.
        /// </summary>
        private void SetGridColumnNames()
        {
            foreach (var column in GTDListGrid.Columns.Where(column => string.IsNullOrEmpty(column.Name)))
                column.Name = "clm" + column.FieldName;
        }

        /// <summary>
        /// The restore steps run in this order: name the columns, load the layout, apply the stored
        /// filter, add the date bounds, then focus the first row. The filter must come before
        /// SetDateFilters, which ANDs its bounds onto the grid's current criteria.
        /// </summary>
        public void ResetGridState()
        {
            SetGridColumnNames();
            var typename = DataSource.GetType().FullName;
            string jsonboard = GridLayoutManager.GetData(typename);
            bool isOldFormat = false;
            // A null from GridLayoutManager means no layout is stored in the current format. The
            // old registry value is then used, marked as the old format, and deleted.
            if (jsonboard == null)
            {
                jsonboard = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Sector\D-Sector TS\StartPageState\",
                    typename, "");
                isOldFormat = true;
                // Any failure while deleting the old value is ignored. The value has already been
                // read, and the worst result is that it is read again next time.
                try
                {
                    using (var key =
                        Registry.CurrentUser.OpenSubKey(@"Software\Sector\D-Sector TS\StartPageState\", true))
                    {
                        if (key?.GetValue(typename) != null)
                            key.DeleteValue(typename);
                    }
                }
                catch
                {
                }
            }
            // An empty value means no layout is stored in either place, so the grid keeps the
            // columns defined in XAML.
            if (!string.IsNullOrEmpty(jsonboard))
                ResetGridState(GTDListGrid, jsonboard, isOldFormat);
            if (filters.Filter != null)
                GTDListGrid.FilterCriteria = filters.Filter;
            SetDateFilters();
            // Row handle 0 is the first row in the grid's current sort order.
            GTDListGrid.View.FocusedRowHandle = 0;
        }

        #endregion Сохранение состояния

        /// <summary>
        /// Deletes the selected catalog documents that belong to the current user and for which
        /// DocLocker.Delete returns true. It reports any rows it skipped. Before deleting, it
        /// records the row just above the top selected row so focus can go back there after the
        /// reload.
        /// </summary>
        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            int[] selectedRows = GTDListView.GetSelectedRowHandles();
            // The smallest selected row handle, or -1 when nothing is selected. Example: handles 3
            // and 5 are selected, so the minimum is 3 and the ID of row handle 2 is kept. When the
            // first row (handle 0) is selected, there is no row above it, so the ID stays
            // Guid.Empty.
            int selectedRowHandlesMin = (null == selectedRows || 0 == selectedRows.Length) ? -1 : selectedRows.Min();
            Guid nextFocusedRowID = Guid.Empty;

            if (selectedRowHandlesMin > 0)
            {
                int nextRowHandle = selectedRowHandlesMin - 1;
                if (GTDListGrid.IsValidRowHandle(nextRowHandle))
                {
                    if (GTDListGrid.GetRow(nextRowHandle) is DocData nextFocusedRow)
                        nextFocusedRowID = nextFocusedRow.ID;
                }
            }

            List<DocData> selected_rows = GTDListView.SelectedRows.Cast<DocData>().ToList();
            if (!selected_rows.Any())
            {
                MessageBox.Show("Выберите документы для удаления.", "Внимание!", MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }
            bool otherUserSelected = false;
            bool docHasCheckOutSelected = false;
            List<DocData> docs = new List<DocData>();
            foreach (DocData item in selected_rows)
            {
                // Documents owned by another user are only flagged, never passed to the locker.
                if (!item.UserID.Equals(AppData.UserID))
                {
                    otherUserSelected = true;
                    continue;
                }
                // A false result from DocLocker.Delete flags the row and leaves it out. The locker
                // and description out values are not used here.
                if (!DocLocker.Delete(item.ID, DocumentType.GTD, out string locker, out string hokdesc))
                {
                    docHasCheckOutSelected = true;
                    continue;
                }
                docs.Add(item);
            }
            // any_not_deleted is true only when both kinds of skip happened. The message then
            // names both reasons, otherwise whichever one applies, or stays empty when nothing was
            // skipped.
            bool any_not_deleted = docHasCheckOutSelected && otherUserSelected;
			string message = string.Empty;
			if (any_not_deleted)
                message = "ДТ других пользователей, а также ДТ, открытые в данный момент у других пользователей";
            else if (otherUserSelected)
                message = "ДТ других пользователей";
            else if (docHasCheckOutSelected)
                message = "ДТ, открытые в данный момент у других пользователей";

            // An empty docs list means every selected row was skipped, so message is always
            // non-empty at this point.
            if (docs.Count == 0)
            {
                MessageBox.Show($"Нет доступных ДТ для удаления.\r\n\r\nНевозможно удалить {message}!", "Внимание!", MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            // If any deletable document has Status 2, the question asks specifically about that
            // status. Otherwise it uses the general question. Either way, a note about skipped
            // rows is added when some were skipped.
            string msg = docs.Any(a => a.Status == 2) ? "Удалить ДТ со статусом \"В реестре\"?" : 
                "Вы действительно хотите удалить выбранные документы?";
            if (otherUserSelected || docHasCheckOutSelected)
            {
                msg += $"\r\n\r\nСреди выбранных документов есть {message}, они не будут затронуты.";
            }
            if (MessageBox.Show(msg, "Внимание!", MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                List<Guid> lst = docs.Select(a => a.ID).ToList();
                fDataSource.Delete(lst);
                // ReloadDocuments completes synchronously, so DocList has already been refilled
                // when the remembered row is looked up below.
                ReloadDocuments();
                
                if (nextFocusedRowID != Guid.Empty)
                {
                    // The remembered row is found by ID in the reloaded list. Its list index is
                    // then turned into a row handle, because after sorting or filtering the handle
                    // can differ from the index.
                    var nextFocusedRowSD = fDataSource.DocList?.FirstOrDefault(a => a.ID == nextFocusedRowID);
                    if (nextFocusedRowSD != null)
                    {
                        GTDListView.FocusedRow = nextFocusedRowSD;
                        int indexOfSD = fDataSource.DocList?.IndexOf(nextFocusedRowSD) ?? -1;
                        if (indexOfSD > -1)
                        {
                            int rowHandle = GTDListGrid.GetRowHandleByListIndex(indexOfSD);
                            if (GTDListGrid.IsValidRowHandle(rowHandle))
                            {
                                GTDListView.SelectRow(rowHandle);
                            }
                        }
                    }
                }

                // Example: 5 selected rows with 3 deleted gives "Успешно удалено 3 документов из
                // 5.". When every selected row is deleted, the singular or plural success text is
                // used instead.
                string sucesss_msg = (lst.Count == selected_rows.Count)
                    ? (lst.Count == 1 ? "Документ успешно удален." : "Документы успешно удалены.") 
                        : $"Успешно удалено {lst.Count} документов из {selected_rows.Count}.";
                MessageBox.Show(sucesss_msg, "Внимание!", MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// The delete item is shown only when the data source's type is exactly GTDDataShow, not a
        /// subclass. Hidden rather than Collapsed keeps the item's space in the menu.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (DataSource != null && DataSource.GetType() == typeof(GTDDataShow))
                menuDelete.Visibility = Visibility.Visible;
            else
                menuDelete.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// ShowBtns and HideBtns enable or disable the catalog actions that need a focused row.
        /// ShowBtns2 and HideBtns2 do the same for the template actions. Each button is checked for
        /// null before use.
        /// </summary>
        private void ShowBtns()
        {
            if (bCreateCopy != null)
                bCreateCopy.IsEnabled = true;
            if (bOpenSelectedDocument != null)
                bOpenSelectedDocument.IsEnabled = true;
        }

        private void HideBtns()
        {
            if (bCreateCopy != null)
                bCreateCopy.IsEnabled = false;
            if (bOpenSelectedDocument != null)
                bOpenSelectedDocument.IsEnabled = false;
        }

        private void ShowBtns2()
        {
            if (bCreateFromTemplate != null)
                bCreateFromTemplate.IsEnabled = true;
            if (bEditTemplate != null)
                bEditTemplate.IsEnabled = true;
            if (bDeleteTemplate != null)
                bDeleteTemplate.IsEnabled = true;
        }

        private void HideBtns2()
        {
            if (bCreateFromTemplate != null)
                bCreateFromTemplate.IsEnabled = false;
            if (bEditTemplate != null)
                bEditTemplate.IsEnabled = false;
            if (bDeleteTemplate != null)
                bDeleteTemplate.IsEnabled = false;
        }

        /// <summary>
        /// Enables the catalog buttons only while a row is focused. The event arguments are not
        /// read, which lets the mouse-down handler call this with null.
        /// </summary>
        private void GTDListView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (GTDListGrid.GetFocusedRow() != null)
            {
                ShowBtns();
            }
            else
            {
                HideBtns();
            }
        }

        private void viewTemplates_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (gridTemplates.GetFocusedRow() != null)
            {
                ShowBtns2();
            }
            else
            {
                HideBtns2();
            }
        }

        /// <summary>
        /// Checks the button state again on mouse-down, in addition to focus changes.
        /// </summary>
        private void mousedownDocs_click(object sender, MouseButtonEventArgs e)
        {
            GTDListView_FocusedRowChanged(sender, null);
        }

        private void mousedownTempl_click(object sender, MouseButtonEventArgs e)
        {
            viewTemplates_FocusedRowChanged(sender, null);
        }

        /// <summary>
        /// Clears the recent-documents list, saves it under the data source's Id, and refills the
        /// list shown on the page.
        /// </summary>
        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            AppData.LastDocumentsList.Clear();
            AppData.LastDocumentsList.Save(DataSource.Id);
            DataSource.FillLastDocDataList();
        }

        /// <summary>
        /// Exports only the selected catalog rows. Declaration data sources are required, because
        /// SaveDocumentsToDir reaches the main form through GTDDataShow.
        /// </summary>
        private void menuSaveAllToDir_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataSource is GTDDataShow))
            {
                MessageBox.Show("Выгрузка документов в папку доступна только для ДТ.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            SaveDocumentsToDir(GTDListView.SelectedRows.Cast<DocData>().ToList());
		}

        /// <summary>
        /// Exports every row the grid currently shows, after filtering, in the grid's current
        /// order.
        /// </summary>
        private void menuSaveAllDocumentsToDir_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataSource is GTDDataShow))
            {
                MessageBox.Show("Выгрузка всех документов доступна только для ДТ.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            SaveDocumentsToDir(GetVisibleGtdDocuments());
        }

        /// <summary>
        /// Walks visible indexes, turns each into a row handle and keeps only rows that are
        /// DocData. Any visible row that is not a DocData is skipped.
        /// </summary>
        private List<DocData> GetVisibleGtdDocuments()
        {
            List<DocData> docs = new List<DocData>();
            for (int i = 0; i < GTDListGrid.VisibleRowCount; i++)
            {
                int rowHandle = GTDListGrid.GetRowHandleByVisibleIndex(i);
                if (GTDListGrid.GetRow(rowHandle) is DocData doc)
                    docs.Add(doc);
            }

            return docs;
        }

        /// <summary>
        /// Null entries are removed, and an empty list ends the export before any dialog opens. The
        /// folder dialog starts in the user's Documents folder. An error on one document is
        /// recorded and the loop carries on with the rest. Only an export with skipped or moved
        /// files, or with errors, ends with a message.
        /// </summary>
        private void SaveDocumentsToDir(List<DocData> savelist)
        {
            savelist = savelist.Where(a => a != null).ToList();
            if (!savelist.Any())
                return;

            var p = new System.Windows.Forms.FolderBrowserDialog { Description = "Папка для сохранения деклараций", SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) };
            if (p.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // A blank path from the dialog abandons the export.
                if (string.IsNullOrWhiteSpace(p.SelectedPath))
                    return;

                // Folder export needs a GTDDataShow data source; both menu handlers check it
                // first, as the cast gives null for any other type.
                var ms = (DataSource as GTDDataShow).fMainForm;
                // The progress bar is closed in finally even if something outside the per-document
                // try throws.
                ms.BeginProgressBar("Сохранение");
                int savedCount = 0;
                int skippedCount = 0;
                int movedCount = 0;
                List<string> errorMessages = new List<string>();
                try
                {
					for (int i = 0; i < savelist.Count; i++)
					{
                        var item = savelist[i];
                        try
                        {
                            var action = SaveDeclarationToDir(item, p.SelectedPath);
                            if (action == DeclarationExportAction.Saved)
                                savedCount++;
                            else if (action == DeclarationExportAction.Skipped)
                                skippedCount++;
                            else if (action == DeclarationExportAction.Moved)
                                movedCount++;
                        }
                        catch (Exception ex)
                        {
                            errorMessages.Add("Для декларации " + GetDeclarationDisplayName(item) + " возникла ошибка - " + ex.Message);
                        }

						// Integer percentage after each document. For 3 documents it shows 33, 66
						// and 100.
						ms.DoProgressBar((i + 1) * 100 / savelist.Count);
					}
                }
                finally
                {
                    ms.EndProgressBar();
                }

				// When there are errors, only the errors are shown and the counts are not
				// reported.
				if (errorMessages.Any())
				{
					MessageBox.Show(string.Join("\n", errorMessages), "Ошибка сохранения", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
				}
				if (skippedCount > 0 || movedCount > 0)
				{
					MessageBox.Show($"Выгрузка завершена.\nСохранено: {savedCount}\nПропущено: {skippedCount}\nПеремещено: {movedCount}", "Сохранение", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}
		}

		/// <summary>
		/// Works out the target subfolder with IsExpenseDeclaration ("Расход" when true, "Приход"
		/// otherwise), creates it if missing, and builds the file name. If a file with that name
		/// already sits at the target, nothing is written. If it sits in the chosen folder itself
		/// or in the other subfolder, it is moved to the target. Only when no such file exists is
		/// the document saved anew through FileService.
		/// </summary>
		private DeclarationExportAction SaveDeclarationToDir(DocData doc, string selectedPath)
		{
			string subFolderName = IsExpenseDeclaration(doc) ? "Расход" : "Приход";
			string targetDir = System.IO.Path.Combine(selectedPath, subFolderName);
			System.IO.Directory.CreateDirectory(targetDir);

			string fileName = GetDeclarationFileName(doc);
			string fileTarget = System.IO.Path.Combine(targetDir, fileName);
			string existingFilePath = FindExistingDeclarationFile(selectedPath, fileTarget, fileName);
			if (!string.IsNullOrEmpty(existingFilePath))
			{
				// The comparison ignores case because Windows paths are case-insensitive. The
				// target path is first in the search list, so a file already there is the one
				// found.
				if (string.Equals(existingFilePath, fileTarget, StringComparison.OrdinalIgnoreCase))
					return DeclarationExportAction.Skipped;

				if (!System.IO.File.Exists(fileTarget))
				{
					System.IO.File.Move(existingFilePath, fileTarget);
					return DeclarationExportAction.Moved;
				}

				return DeclarationExportAction.Skipped;
			}

			Broker.Services.FileService.SaveToFile(doc.ID, fileTarget);
			return DeclarationExportAction.Saved;
		}

		/// <summary>
		/// Candidate locations in priority order: the target, the chosen folder itself, then each
		/// subfolder. The target always equals one of the two subfolder paths, so Distinct drops
		/// that repeat. The first path that exists is returned, or null if none does.
		/// </summary>
		private static string FindExistingDeclarationFile(string selectedPath, string targetFile, string fileName)
		{
			var paths = new[]
			{
				targetFile,
				System.IO.Path.Combine(selectedPath, fileName),
				System.IO.Path.Combine(selectedPath, "Приход", fileName),
				System.IO.Path.Combine(selectedPath, "Расход", fileName)
			};

			return paths.Where(a => !string.IsNullOrWhiteSpace(a))
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.FirstOrDefault(System.IO.File.Exists);
		}

		/// <summary>
		/// The file name is NumID, Num and StatusName joined by underscores, each part cleaned,
		/// plus ".xd3". Example: NumID "17", Num "AB/12 3" and StatusName "Draft" give
		/// "17_AB-123_Draft.xd3". The extension is not added when the cleaned status already ends
		/// with ".xd3".
		/// </summary>
		private static string GetDeclarationFileName(DocData doc)
		{
			string fileName = CleanFileNamePart(doc.NumID) + "_" + CleanFileNamePart(doc.Num) + "_" + CleanFileNamePart(doc.StatusName);
			if (!fileName.EndsWith(".xd3", StringComparison.OrdinalIgnoreCase))
				fileName += ".xd3";

			return fileName;
		}

		/// <summary>
		/// null becomes an empty string. All spaces are removed, and '/' and every character
		/// invalid in a file name become '-'.
		/// </summary>
		private static string CleanFileNamePart(string value)
		{
			string result = (value ?? "").Replace(" ", "").Replace('/', '-');
			foreach (char invalidChar in System.IO.Path.GetInvalidFileNameChars())
				result = result.Replace(invalidChar, '-');

			return result;
		}

		/// <summary>
		/// Name used in error messages: Num with '/' replaced by '-', or NumID when Num is blank.
		/// </summary>
		private static string GetDeclarationDisplayName(DocData doc)
		{
			if (!string.IsNullOrWhiteSpace(doc.Num))
				return doc.Num.Replace('/', '-');

			return doc.NumID;
		}

		/// <summary>
		/// Reads the document's XmlProperties from the GTD table by ID. If the XML has any G37_2
		/// elements, the document counts as an expense declaration when at least one of them has a
		/// non-zero value. Otherwise the answer comes from the third and fourth characters of the
		/// row's g37. Example: g37 "4021" gives "21", which is non-zero, so the result is true.
		/// </summary>
		private static bool IsExpenseDeclaration(DocData doc)
        {
            object xmlObj = Sector.Core.MSSQLUtils.GetSingleValue("select [XmlProperties] from GTD where [ID]=@ID",
                new Dictionary<string, object> { { "@ID", doc.ID } });
            // A result that is not a string, or is blank (for example a database null), goes
            // straight to the g37 fallback.
            if (xmlObj is string xml && !string.IsNullOrWhiteSpace(xml))
            {
                var prop = TryLoadXmlProperties(xml);
                var g37Nodes = prop?.SelectNodes("//*[local-name()='G37_2']");
                if (g37Nodes != null && g37Nodes.Count > 0)
                {
                    return g37Nodes.Cast<XmlNode>().Any(a => IsNonZeroProcedurePart(a.InnerText));
                }
            }

            return IsNonZeroProcedurePart(GetG37SecondPart(doc.g37));
        }

        /// <summary>
        /// Loads XML that may have several top-level elements by adding each one under a new Root
        /// element. Nodes that are not elements, such as text or whitespace, are skipped. Malformed
        /// XML returns null, which makes the caller use the g37 fallback.
        /// </summary>
        private static XmlDocument TryLoadXmlProperties(string xml)
        {
            var document = new XmlDocument();
            var root = document.CreateElement("Root");
            document.AppendChild(root);

            try
            {
                var settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment };
                using (var xmlStringReader = new System.IO.StringReader(xml))
                using (var xmlReader = XmlReader.Create(xmlStringReader, settings))
                {
                    // ReadNode reads a whole element and leaves the reader on the node after it.
                    // The non-element branch calls Read itself, so each pass of the loop moves
                    // forward.
                    xmlReader.Read();
                    while (!xmlReader.EOF)
                    {
                        if (xmlReader.NodeType != XmlNodeType.Element)
                        {
                            xmlReader.Read();
                            continue;
                        }

                        var node = document.ReadNode(xmlReader);
                        if (node != null)
                            root.AppendChild(node);
                    }
                }

                return document;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns characters 3 and 4 of g37, or "" when g37 is blank or shorter than 4 characters.
        /// </summary>
        private static string GetG37SecondPart(string g37)
        {
            if (string.IsNullOrWhiteSpace(g37) || g37.Length < 4)
                return "";

            return g37.Substring(2, 2);
        }

        /// <summary>
        /// Non-zero means that, after trimming, the value has at least one character other than
        /// '0'. Examples: "000" is false, "010" is true, and null or blank is false.
        /// </summary>
        private static bool IsNonZeroProcedurePart(string value)
        {
            value = value?.Trim();

            return !string.IsNullOrEmpty(value) && value.Any(a => a != '0');
        }

        /// <summary>
        /// Shared by both date edits, which it tells apart by Name. The usage counter goes up once
        /// both dates have been changed through their popups, and both flags are then cleared. The
        /// date filter is reapplied on every change, whether or not a popup was open.
        /// </summary>
        private void DateEdit_EndDate_OnEditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (sender is DevExpress.Xpf.Editors.DateEdit de)
                if (de.IsPopupOpen)
                {
                    if (de.Name == "DateEdit_StrartDate")
                        dateEditStartDateChanged = true;
                    else if (de.Name == "DateEdit_EndDate")
                        dateEditEndDateChanged = true;
                    if (dateEditStartDateChanged && dateEditEndDateChanged)
                    {
                        dateEditStartDateChanged = false;
                        dateEditEndDateChanged = false;
                        Metrics.Inc("dtlist_declaration_list_filter_dates_changed");
                    }
                }
            SetDateFilters();
        }


        /// <summary>
        /// установка фильров по дате
        /// </summary>
        private void SetDateFilters()
        {
            // The old condition on the date column is removed first, so the new bounds replace the
            // previous ones instead of piling up. For CreateDate the upper bound is the end date
            // plus one day. Example: with an end date at midnight, a CreateDate at 15:30 on that
            // day still passes, and so does exactly midnight of the next day.
            GTDListGrid.ClearColumnFilter(fDateFilterName);
            GTDListGrid.FilterCriteria = GTDListGrid.FilterCriteria
                & new BinaryOperator(fDateFilterName,
                                     fDateFilterName == "GTDDate" ? DateEdit_EndDate.DateTime : DateEdit_EndDate.DateTime.AddDays(1),
                                     BinaryOperatorType.LessOrEqual)
                & new BinaryOperator(fDateFilterName,
                                     DateEdit_StrartDate.DateTime,
                                     BinaryOperatorType.GreaterOrEqual);
            // The range is saved only after Loaded has fired, so values set while the control is
            // being set up are not saved. The "d" format matches what the DataSource setter
            // parses.
            if (isloaded == true)
                SetRegistryDateFilters("DateFilters" + DataSource.GetType().FullName, $"{DateEdit_StrartDate.DateTime:d};{DateEdit_EndDate.DateTime:d}");
        }

        /// <summary>
        /// Writes the value on a thread-pool thread. The method returns before the write happens.
        /// </summary>
        private void SetRegistryDateFilters(string key, string value)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            {
                Registry.SetValue(
                @"HKEY_CURRENT_USER\Software\Sector\D-Sector TS\StartPageState\",
                key,
                value,
                RegistryValueKind.String);
            });
        }

        /// <summary>
        /// Set when each date edit is changed through its open popup. Once both are set, the
        /// date-change counter is incremented once and both flags are cleared.
        /// </summary>
        bool dateEditStartDateChanged = false;
        bool dateEditEndDateChanged = false;

        private void HyperlinkResetDates_OnClick(object sender, RoutedEventArgs e)
        {
            ResetDateEdits(true);
        }

        /// <summary>
        /// Set by ResetGridColumns_click and never cleared here. It blocks SaveGridState from then
        /// on.
        /// </summary>
        bool IsReseting = false;

        /// <summary>
        /// Sets the date edits. When no range was restored, or a reset is forced, the range spans
        /// the oldest to newest value of the active date column in DocList, or today for both edits
        /// when the list is empty. Otherwise the restored start date is used and the end date is
        /// set to today, not to the saved end.
        /// </summary>
        private void ResetDateEdits(bool force_reset = false)
        {
            if (dateTimes_filter_winreg == null)
                force_reset = true;

            if (force_reset)
            {
                if (DataSource?.DocList?.Count > 0)
                {
                    // These defaults remain only when fDateFilterName is neither of the two known
                    // names.
                    DateTime? minval = DateTime.MinValue;
                    DateTime? maxval = DateTime.Today;
                    if (fDateFilterName == "GTDDate")
                    {
                        minval = DataSource?.DocList?.Min(s => s.GTDDate);
                        maxval = DataSource?.DocList?.Max(s => s.GTDDate);
					}
                    else if (fDateFilterName == "CreateDate")
                    {
						minval = DataSource?.DocList?.Min(s => s.CreateDate);
						maxval = DataSource?.DocList?.Max(s => s.CreateDate);
					}

					DateEdit_EndDate.EditValue = maxval.Value;
	                DateEdit_StrartDate.EditValue =  minval;
				}
				else
				{
					DateEdit_EndDate.EditValue =
						DateEdit_StrartDate.EditValue = DateTime.Today;
				} 
				// The computed range is saved here only when no saved range was restored. A forced
				// reset with a restored range saves nothing in this method.
				if (dateTimes_filter_winreg == null)
					SetRegistryDateFilters("DateFilters" + DataSource.GetType().FullName, $"{DateEdit_StrartDate.DateTime:d};{DateEdit_EndDate.DateTime:d}");
            }
            else
            {
                DateEdit_StrartDate.EditValue = dateTimes_filter_winreg[0];
                DateEdit_EndDate.EditValue = DateTime.Today;
            }
        }

        /// <summary>
        /// Stays false until the Loaded event, and until then SetDateFilters does not save to the
        /// registry.
        /// </summary>
        bool isloaded = false;
        private void UcStart_OnLoaded(object sender, RoutedEventArgs e)
        {
            isloaded = true;
        }

        /// <summary>
        /// Removes the stored layout for this document type and blocks saving, so the current
        /// layout is not written back. For declaration data sources the start page is then reopened
        /// so the grid is rebuilt with the default layout. For other types, only the stored entry
        /// is removed.
        /// </summary>
        private void ResetGridColumns_click(object sender, RoutedEventArgs e)
        {
            var typename = DataSource.GetType().FullName;
            GridLayoutManager.Remove(typename);
            IsReseting = true;
            if (DataSource is GTDDataShow)
            {
                var dataSource = DataSource as GTDDataShow;
                dataSource.fMainForm.ReopenStartPage();
            }
        }

        /// <summary>
        /// Loads the full declaration for the focused row and opens the number dialog as a modal
        /// window. Afterwards it copies Status and Num back to the row, so the catalog shows the
        /// new values without a reload.
        /// </summary>
        private void menuSetNum_Click(object sender, RoutedEventArgs e)
        {
            if (GTDListGrid.View.FocusedRow != null)
            {
                var row = GTDListGrid.View.FocusedRow as DocData;
                var gtd = new BrokerDataClasses.GTD() { ID = row.ID, IsLoaded = false };
                gtd.Load();
                var win = new SetNumDTAndShareWindow(gtd) { Owner = WindowHelper.GetWindow(this) };
                win.ShowDialog();
                row.Status = gtd.Status;
                row.Num = gtd.Num;
            }
        }

        /// <summary>
        /// Result of exporting one declaration, counted for the summary shown by
        /// SaveDocumentsToDir.
        /// </summary>
        private enum DeclarationExportAction
        {
            Saved,
            Skipped,
            Moved
        }
    }
}
