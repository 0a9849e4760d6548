/*
 * Shows documents from a DataShowBase source in a DevExpress grid and hands user actions (open,
 * new, copy, save to file) back to that source, keyed by the focused row's ID. Setting DataSource
 * binds the header caption and the new-document button labels, then loads the list through the tab
 * selection handler. The button handlers use the source without a null check, so DataSource has to
 * be assigned before they run. Radio buttons and a check box rebuild the grid's filter string, and
 * each filter change is copied into the GridFilterStore given to the constructor.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using BrokerDataClasses;
using Broker;
using CommonLib;
using Services = CommonLib.Services;
using Core;
using DevExpress.Data;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace CashBlock
{
    public partial class StartWindow : UserControl
    {
        /// <summary>
        /// Null until the DataSource setter runs; only the reload paths check for null.
        /// </summary>
        DataShowBase fDataSource;
        GridFilterStore ffilterStore;

        public DataShowBase DataSource
        {
            get => fDataSource;

            set
            {
                fDataSource = value;

                // The caption text and the button labels stay bound to properties on the source
                // object, so they follow later changes to those properties.
                var binding = new Binding("Caption");
                binding.Source = fDataSource;
                binding.Mode = BindingMode.TwoWay;
                textBlock1.SetBinding(TextBlock.TextProperty, binding);

                Version.Text = AppData.VERSION;

                binding = new Binding("CaptionNewDoc");
                binding.Source = fDataSource;
                bNewGTD.SetBinding(Button.ContentProperty, binding);

                // The second new-document button gets its label binding only when CaptionNewDoc2
                // has text; otherwise it is collapsed.
                if (!string.IsNullOrEmpty(fDataSource.CaptionNewDoc2))
                {
                    binding = new Binding("CaptionNewDoc2");
                    binding.Source = fDataSource;
                    bNewGTD2.SetBinding(Button.ContentProperty, binding);
                }
                else
                    bNewGTD2.Visibility = Visibility.Collapsed;

                // Reuses the tab handler to fill the grid; it ignores its arguments and reloads
                // only while the first tab is selected.
                dXTabControl1_SelectionChanged(null, null);
            }
        }

        public StartWindow(GridFilterStore filterStore)
        {
            InitializeComponent();

            GTDListView.ShowFilterPanelMode = ShowFilterPanelMode.Always;
            ffilterStore = filterStore;
        }

        public GridControl GridDocuments => DocListGrid;

        private void dXTabControl1_SelectionChanging(object sender, TabControlSelectionChangingEventArgs e)
        {

        }

        private void dXTabControl1_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Refills the source's document list and rebinds the grid, with a wait cursor that the
        /// finally block clears even if the fill throws.
        /// </summary>
        public void ReloadDocuments()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Clearing ItemsSource first makes the later assignment register as a new source
                // even when DocList is the same object refilled in place.
                DocListGrid.ItemsSource = null;
                fDataSource.FillDocDataList();
                DocListGrid.ItemsSource = fDataSource.DocList;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Null checks are needed because this can fire while the control is being built, before
        /// the grid exists or DataSource is set.
        /// </summary>
        private void dXTabControl1_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (dXTabControl1.SelectedIndex == 0)
                    if (DocListGrid != null)
                    {
                        if (fDataSource != null)
                        {
                            DocListGrid.ItemsSource = null;
                            fDataSource.FillDocDataList();

                            DocListGrid.ItemsSource = fDataSource.DocList;
                        }
                    }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void GTDListGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The cast assumes every grid row is a DocData.
            if (DocListGrid.View.FocusedRow != null)
                fDataSource.OpenDoc(((DocData)DocListGrid.View.FocusedRow).ID);
        }

        private void bNewGTD_Click(object sender, RoutedEventArgs e)
        {
            // Counts each new-document click under this metric name.
            Services.Metrics.Inc("cash_register_new_act");
            fDataSource.NewDoc();
        }

        private void bNewGTD2_Click(object sender, RoutedEventArgs e)
        {
            fDataSource.NewDoc2();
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
        /// Builds the grid filter from the controls: with Current user and the check box both
        /// checked it yields "IsOwner=true AND Logical2=true"; with neither it yields an empty
        /// string, which clears the filter. All users just drops the owner clause.
        /// </summary>
        private void SetFilter()
        {
            StringBuilder filterStr = new StringBuilder("");
            if (rbCurrentUser.IsChecked == true)
                filterStr.Append("IsOwner=true");

            // The check box may not exist yet when a radio button raises Checked during component
            // initialization.
            if (cbIsInvoice != null)
            {
                if (cbIsInvoice.IsChecked == true)
                {
                    if (filterStr.Length > 0)
                        filterStr.Append(" AND ");
                    filterStr.Append("Logical2=true");
                }
            }
            DocListGrid.FilterString = filterStr.ToString();
        }

        private void bOpenSelectedDocument_Click(object sender, RoutedEventArgs e)
        {
            if (DocListGrid.View.FocusedRow != null)
            {
                Services.Metrics.Inc("cash_register_open_unsaved");
                fDataSource.OpenDoc(((DocData)DocListGrid.View.FocusedRow).ID);
            }
        }

        private void bCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            if (DocListGrid.View.FocusedRow != null)
            {
                Services.Metrics.Inc("cash_register_create_copy");
                fDataSource.CreateCopy(((DocData)DocListGrid.View.FocusedRow).ID);
            }
        }

        private void bSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            // Passes both the row's ID and its NumID to the source.
            if (DocListGrid.View.FocusedRow != null)
                fDataSource.SaveToFile(((DocData)DocListGrid.View.FocusedRow).ID, ((DocData)DocListGrid.View.FocusedRow).NumID);
        }

        private void menuSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the button handler, which does not read its arguments.
            bSaveToFile_Click(null, null);
        }

        /// <summary>
        /// Serializes column layout as a Root element with one Column element per grid column,
        /// holding FieldName, ActualWidth formatted with FormatInfo.NumberFormat, the SortOrder
        /// enum name, Visible as "1" or "0", and VisibleIndex. ResetGridState reads this shape
        /// back.
        /// </summary>
        private string SaveGridState(GridControl grid)
        {
            XmlDocument xDoc = new XmlDocument();
            XmlElement xRoot = xDoc.CreateElement("Root");
            xDoc.AppendChild(xRoot);

            for (int i = 0; i < grid.Columns.Count; i++)
            {
                XmlNode column = xDoc.CreateElement("Column");
                XmlAttribute attribute = xDoc.CreateAttribute("FieldName");
                attribute.Value = grid.Columns[i].FieldName;
                column.Attributes.Append(attribute);

                attribute = xDoc.CreateAttribute("Width");
                attribute.Value = grid.Columns[i].ActualWidth.ToString(FormatInfo.NumberFormat);
                column.Attributes.Append(attribute);

                attribute = xDoc.CreateAttribute("SortOrder");
                attribute.Value = grid.Columns[i].SortOrder.ToString();
                column.Attributes.Append(attribute);

                attribute = xDoc.CreateAttribute("Visible");
                attribute.Value = grid.Columns[i].Visible ? "1" : "0";
                column.Attributes.Append(attribute);

                attribute = xDoc.CreateAttribute("VisibleIndex");
                attribute.Value = grid.Columns[i].VisibleIndex.ToString();
                column.Attributes.Append(attribute);

                xRoot.AppendChild(column);
            }
            System.IO.TextWriter textWriter = new System.IO.StringWriter();
            xDoc.Save(textWriter);
            string xmlState = textWriter.ToString();
            textWriter.Close();

            return xmlState;
        }

        /// <summary>
        /// Applies saved layout by matching each Column entry to a grid column by FieldName. Saved
        /// entries with no matching column are ignored, and columns with no entry stay as they are.
        /// Width and SortOrder attributes must be present, while Visible and VisibleIndex are
        /// optional. A value that fails to parse leaves that one setting unchanged.
        /// </summary>
        private void ResetGridState(GridControl grid, string xml)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(xml);

            if (xDoc.HasChildNodes)
            {
                // Matching on local-name finds a root named Root whatever its namespace.
                XmlNode xRoot = xDoc.SelectSingleNode("/*[local-name()='Root']");
                if (xRoot != null)
                {
                    for (int i = 0; i < xRoot.ChildNodes.Count; i++)
                    {
                        for (int j = 0; j < grid.Columns.Count; j++)
                        {
                            if (grid.Columns[j].FieldName == xRoot.ChildNodes[i].Attributes["FieldName"].Value)
                            {
                                // Parsed with the same number format used when saving, so the
                                // decimal separator round-trips.
                                if (Double.TryParse(xRoot.ChildNodes[i].Attributes["Width"].Value,
                                        System.Globalization.NumberStyles.Float, FormatInfo.NumberFormat, out double width))
                                {
                                    grid.Columns[j].Width = width;
                                }
                                // Case-insensitive, so "ascending" and "Ascending" both parse to
                                // the same sort order.
                                if (Enum.TryParse(xRoot.ChildNodes[i].Attributes["SortOrder"].Value, true, out ColumnSortOrder sortOrder))
                                {
                                    grid.Columns[j].SortOrder = sortOrder;
                                }
                                XmlAttribute visibleAttr = xRoot.ChildNodes[i].Attributes["Visible"];
                                if (visibleAttr != null)
                                {
                                    // Any value other than "0" makes the column visible.
                                    grid.Columns[j].Visible = visibleAttr.Value != "0";
                                }
                                XmlAttribute visibleIndexAttr = xRoot.ChildNodes[i].Attributes["VisibleIndex"];
                                if (visibleIndexAttr != null && int.TryParse(visibleIndexAttr.Value, out int visibleIndex))
                                {
                                    grid.Columns[j].VisibleIndex = visibleIndex;
                                }
                                // Stops at the first grid column with that FieldName.
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            SetFilter();
        }

        /// <summary>
        /// Enables the copy and open buttons only while a row is focused; the event arguments are
        /// not read, so it is also called with null.
        /// </summary>
        private void FCC(object sender, FocusedRowChangedEventArgs e)
        {
            if (DocListGrid.GetFocusedRow() != null)
                Showbtn();
            else
                Hidebtn();
        }

        void Hidebtn()
        {
            // The buttons may not exist yet if focus changes while the control is still being
            // built.
            if (bCreateCopy != null)
                bCreateCopy.IsEnabled = false;
            if (bOpenSelectedDocument != null)
                bOpenSelectedDocument.IsEnabled = false;
        }

        void Showbtn()
        {
            if (bCreateCopy != null)
                bCreateCopy.IsEnabled = true;
            if (bOpenSelectedDocument != null)
                bOpenSelectedDocument.IsEnabled = true;
        }

        /// <summary>
        /// Rechecks button state on mouse down, alongside the focused-row change event.
        /// </summary>
        private void mousedown_click(object sender, MouseButtonEventArgs e)
        {
            FCC(sender, null);
        }

        private void DocListGrid_FilterChanged(object sender, RoutedEventArgs e)
        {
            // Ignores events from anything other than a loaded grid, so filter changes raised
            // before loading are not written to the store.
            if (!(sender is GridControl grid) || !grid.IsLoaded)
                return;
            // Stores the criteria object, not the filter string built by SetFilter.
            ffilterStore.Filter = DocListGrid.FilterCriteria;
        }

    }
}
