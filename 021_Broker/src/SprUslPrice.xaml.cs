/*
 * A WPF window with two kinds of tabs. The added tabs each stand for one pricing group and let the
 * user look up price records by a code prefix. The last tab shows a service price list picked by
 * period. The pricing-group tabs all share one grid and one in-memory table. SetFilter moves that
 * grid into whichever group tab is selected, and LoadPriceInformation refills the table from the
 * database when the user runs the filter. The period list is loaded first, and each period choice
 * reloads the list behind the grid on the last tab and refreshes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using CommonLib;

namespace Broker
{
    public partial class sprUslPrice : Window
    {
        /// <summary>
        /// Service price rows for the chosen period. The same list object is cleared and refilled
        /// on each load, so the bound grid must be refreshed afterwards.
        /// </summary>
        private List<UslPriceL> list;
        /// <summary>
        /// Periods shown in cbPeriod, newest id first. Rows with a null name are left out.
        /// </summary>
        private List<UslPeriod> plist;
       
        /// <summary>
        /// Shared backing table for the pricing-group grid. It always has the Izgotovitel and
        /// TovarZnak columns, even when the grid does not show them.
        /// </summary>
        System.Data.DataTable fPriceTable;
        /// <summary>
        /// The single grid moved between pricing-group tabs. A WPF element can have only one
        /// parent, so SetFilter detaches it from the other tabs before it is placed in a new one.
        /// </summary>
        GridControl fPriceGrid;
        TableView fPriceView;

        public sprUslPrice()
        {
            // Handlers are attached after InitializeComponent so the named controls already exist.
            InitializeComponent();

            bFilter.Click += bFilter_Click;
            eCode.KeyDown += eCode_KeyDown;
            eCode.PreviewTextInput += eCode_PreviewTextInput;
            eCode.PreviewKeyDown += eCode_PreviewKeyDown;
            
            // Both lists must exist before LoadCB and any period change fill them.
            plist = new List<UslPeriod>();
            list = new List<UslPriceL>();
            LoadCB();
            // Runs after LoadCB, so index 0 is the period with the highest id, when any period was
            // loaded.
            cbPeriod.SelectedIndex = 0;

            // The column names must match the keys used when copying reader values in
            // LoadPriceInformation.
            fPriceTable = new System.Data.DataTable();
            fPriceTable.Columns.Add("Code", typeof(string));
            fPriceTable.Columns.Add("Country", typeof(string));
            fPriceTable.Columns.Add("CountryName", typeof(string));
            fPriceTable.Columns.Add("Description", typeof(string));
            fPriceTable.Columns.Add("Brand", typeof(string));
            fPriceTable.Columns.Add("Date", typeof(DateTime));
            fPriceTable.Columns.Add("MainEdIzm", typeof(string));
            fPriceTable.Columns.Add("CountGoodyDEI", typeof(Int64));
            fPriceTable.Columns.Add("DEI", typeof(string));
            fPriceTable.Columns.Add("WeightBrutto", typeof(decimal));
            fPriceTable.Columns.Add("WeightNetto", typeof(decimal));
            fPriceTable.Columns.Add("TotalCost", typeof(decimal));
            fPriceTable.Columns.Add("CustomsCostsDEI", typeof(decimal));
            fPriceTable.Columns.Add("CustomsCostsKG", typeof(decimal));
            fPriceTable.Columns.Add("CustomsCostsHT", typeof(decimal));
            fPriceTable.Columns.Add("Group", typeof(Int32));          
            fPriceTable.Columns.Add("Izgotovitel", typeof(string));
            fPriceTable.Columns.Add("TovarZnak", typeof(string));           

            fPriceGrid = new GridControl();
            // Only the code column sorts ascending, so rows appear in code order even after the
            // user re-sorts other columns.
            fPriceGrid.Columns.Add(CreateColumn("clmCode", "Code", "Код товара", 80, false, true, ColumnSortOrder.Ascending, DefaultBoolean.False));
            fPriceGrid.Columns.Add(CreateColumn("clmCountry", "Country", "Код\r\nстраны", 65, false, true, ColumnSortOrder.None, DefaultBoolean.False));
            fPriceGrid.Columns.Add(CreateColumn("clmCountryName", "CountryName", "Наименование страны", 110, false, true, ColumnSortOrder.None, DefaultBoolean.False));
            fPriceGrid.Columns.Add(CreateColumn("clmDescription", "Description", "Наименование и описание товара", 300, true, true, ColumnSortOrder.None, DefaultBoolean.False, AutoFilterCondition.Contains));
            fPriceGrid.Columns.Add(CreateColumn("clmBrand", "Brand", "Бренд", 140, true, true, ColumnSortOrder.None, DefaultBoolean.False, AutoFilterCondition.Contains));
            fPriceGrid.Columns.Add(CreateColumn("clmDate", "Date", "Дата\r\nвыпуска\r\nтовара", 72, false, true, ColumnSortOrder.None, DefaultBoolean.False));
            fPriceGrid.Columns.Add(CreateColumn("clmMainEdIzm", "MainEdIzm", "Осн.\r\nед. изм.", 67, true, true, ColumnSortOrder.None, DefaultBoolean.False));
            fPriceGrid.Columns.Add(CreateColumn("clmCountGoodyDEI", "CountGoodyDEI", "Кол-во\r\nтоваров\r\nв ДЕИ", 70, false, true, ColumnSortOrder.None, DefaultBoolean.False));
            fPriceGrid.Columns.Add(CreateColumn("clmDEI", "DEI", "ДЕИ", 60, false, true, ColumnSortOrder.None, DefaultBoolean.False));
            // The six weight and cost columns replace their edit settings with a "0.##" format.
            // This shows at most two decimals and drops trailing zeros, so 12.50 shows as "12.5"
            // and 3.00 as "3".
            GridColumn column = CreateColumn("clmWeightBrutto", "WeightBrutto", "Вес\r\nбрутто", 70, false, true, ColumnSortOrder.None, DefaultBoolean.False);
            column.EditSettings = new TextEditSettings();
            ((TextEditSettings)column.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(column);
            column = CreateColumn("clmWeightNetto", "WeightNetto", "Вес\r\nнетто", 70, false, true, ColumnSortOrder.None, DefaultBoolean.False);
            column.EditSettings = new TextEditSettings();
            ((TextEditSettings)column.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(column);
            column = CreateColumn("clmTotalCost", "TotalCost", "Общая\r\nтам. ст-ть,\r\n$", 83, false, true, ColumnSortOrder.None, DefaultBoolean.False);
            column.EditSettings = new TextEditSettings();
            ((TextEditSettings)column.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(column);
            column = CreateColumn("clmCustomsCostsDEI", "CustomsCostsDEI", "Там. ст-ть\r\nза 1 ДЕИ,\r\n$", 83, false, true, ColumnSortOrder.None, DefaultBoolean.False);
            column.EditSettings = new TextEditSettings();
            ((TextEditSettings)column.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(column);
            column = CreateColumn("clmCustomsCostsKG", "CustomsCostsKG", "Там. ст-ть\r\nза 1 кг,\r\n$", 82, false, true, ColumnSortOrder.None, DefaultBoolean.False);
            column.EditSettings = new TextEditSettings();
            ((TextEditSettings)column.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(column);
            column = CreateColumn("clmCustomsCostsHT", "CustomsCostsHT", "Там. ст-ть\r\nза 1 шт,\r\n$", 82, false, true, ColumnSortOrder.None, DefaultBoolean.False);
            column.EditSettings = new TextEditSettings();
            ((TextEditSettings)column.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(column);
            // These two columns exist only for price versions above 2. LoadPriceInformation
            // applies the same version test to its query and row filling.
            if (BrokerDataClasses.AppData.CurrentPriceVersion > 2)
            {
                fPriceGrid.Columns.Add(CreateColumn("clmIzgotovitel", "Izgotovitel", "Изготовитель", 150, true, true, ColumnSortOrder.None, DefaultBoolean.False, AutoFilterCondition.Contains));
                fPriceGrid.Columns.Add(CreateColumn("clmTovarZnak", "TovarZnak", "Товарный знак", 150, true, true, ColumnSortOrder.None, DefaultBoolean.False, AutoFilterCondition.Contains));
            }

            fPriceView = new TableView();
            fPriceGrid.View = fPriceView;
            fPriceView.ShowGroupPanel = false;
            fPriceView.ShowAutoFilterRow = true;
            fPriceView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            // NaN width and height make the grid size to its container, together with the stretch
            // alignments.
            fPriceGrid.Width = Double.NaN;
            fPriceGrid.Height = Double.NaN;
            fPriceGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            fPriceGrid.VerticalAlignment = VerticalAlignment.Stretch;
            fPriceGrid.ItemsSource = fPriceTable;
            fPriceGrid.AllowDrop = false;
            fPriceView.AllowDrop = false;
            
            // The group tabs must exist before SetFilter can take Items[0].
            CreateTabs();
            Tabs.SelectionChanged += this.Tabs_SelectionChanged;
            // Shows the grid in the first tab, which is the last group inserted by CreateTabs.
            SetFilter((DXTabItem)Tabs.Items[0]);          
        }

        /// <summary>
        /// Blocks the space key at key level. The text-input filter below only checks single
        /// characters for being digits.
        /// </summary>
        void eCode_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space) { e.Handled = true; };
        }

        /// <summary>
        /// Rejects any single typed character that is not a digit. Input longer than one character
        /// is not checked here.
        /// </summary>
        void eCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if ((e.Text != null) && (e.Text.Length == 1) && (!Char.IsDigit(e.Text[0])))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter runs the same filter as the button. sender and e are passed as null, which
        /// bFilter_Click does not read.
        /// </summary>
        void eCode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                bFilter_Click(null, null);
            }
        }

        /// <summary>
        /// Stops with a message when the code box is empty or only spaces. Otherwise it loads rows
        /// only when the selected tab carries a pricing-group record; the last tab has no such Tag
        /// and does nothing.
        /// </summary>
        void bFilter_Click(object sender, RoutedEventArgs e)
        {
            if ((eCode.Text == null) || (eCode.Text.Trim() == "")) { MessageBox.Show(this, "Введите группу или код товара!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk); return; };
            DXTabItem tab = (DXTabItem)Tabs.SelectedItem;
            if (tab.Tag != null)
            {
                BrokerDataClasses.Spr.sprPricingGroupsRec GrpRec = (BrokerDataClasses.Spr.sprPricingGroupsRec)tab.Tag;
                // The grid is unbound while the table is cleared and refilled, then rebound, so it
                // takes in the finished result.
                fPriceGrid.ItemsSource = null;
                LoadPriceInformation(GrpRec.ID, eCode.Text);
                fPriceGrid.ItemsSource = fPriceTable;
            };
        }

        /// <summary>
        /// Builds a read-only or editable column with a centred header TextBlock 20 units narrower
        /// than the column. For example, width 80 gives a header text width of 60. When wraping is
        /// true, the column gets TextEditSettings with wrapping. Callers that set their own
        /// EditSettings afterwards replace these.
        /// </summary>
        private GridColumn CreateColumn(String name, string fieldName, string header, double width, bool wraping, bool readOnly, ColumnSortOrder SortOrder, DefaultBoolean AllowMoving, AutoFilterCondition AutoFilterCondition = AutoFilterCondition.Default)
        {
            GridColumn Column = new GridColumn();
            Column.Name = name;
            Column.FieldName = fieldName;
            TextBlock t = new TextBlock();
            t.Width = width - 20;
            t.TextAlignment = TextAlignment.Center;
            t.Text = header;
            Column.Header = t;
            Column.Width = width;
            if (wraping)
            {
                Column.EditSettings = new TextEditSettings();
                ((TextEditSettings)(Column.EditSettings)).TextWrapping = System.Windows.TextWrapping.Wrap;
            };
            Column.ReadOnly = readOnly;
            Column.SortOrder = SortOrder;
            Column.AllowMoving = AllowMoving;
            Column.AutoFilterCondition = AutoFilterCondition;            
            return Column;
        }

        /// <summary>
        /// Any tab except the last gets the code filter controls and the shared grid. The last tab,
        /// or no selection, hides the filter controls. SetFilter runs under a wait cursor, which
        /// the finally block resets to the arrow even if SetFilter throws.
        /// </summary>
        private void Tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            if ((Tabs.SelectedItem != null) && (Tabs.SelectedIndex != Tabs.Items.Count - 1))
            {
                tbHeadGroup.Visibility = Visibility.Visible;
                eCode.Visibility = Visibility.Visible;
                bFilter.Visibility = Visibility.Visible;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    SetFilter((DXTabItem)Tabs.SelectedItem);
                }
                finally
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
            else
            {
                tbHeadGroup.Visibility = Visibility.Collapsed;
                eCode.Visibility = Visibility.Collapsed;
                bFilter.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reloads the service prices for the newly chosen period. RefreshData is needed because
        /// the grid stays bound to the same list object, whose contents LoadUP has just changed.
        /// </summary>
        private void cbPeriod_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            LoadUP((cbPeriod.SelectedItem as UslPeriod).id);

            grid.RefreshData();
        }

        /// <summary>
        /// Loads every row of the given group whose Code starts with the given text, ordered by
        /// code and country, into fPriceTable. A progress window is shown while rows are read. Both
        /// queries use the shared application connection and pass values as parameters.
        /// </summary>
        private void LoadPriceInformation(int group, string code)
        {
            System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand();
            comm.Connection = BrokerDataClasses.AppData.Connection;
            comm.CommandTimeout = 600;
            // Counted first only to scale the progress bar. Same filter as the data query: [Code]
            // starts with the entered prefix. The 600-second timeout applies to this count and
            // to the data command below.
            comm.CommandText = "select count(*) from PricingInformation where [Group]=@Group and [Code] like @Code + '%'";                            
            comm.Parameters.AddWithValue("@Group", group);
            comm.Parameters.AddWithValue("@Code", code);

            // Used only to turn the running row count into a percentage for the progress window.
            int RecordCount = (int)comm.ExecuteScalar();

            comm = new System.Data.SqlClient.SqlCommand();
            comm.Connection = BrokerDataClasses.AppData.Connection;
            comm.CommandTimeout = 600;
            // Older price versions have no Izgotovitel and TovarZnak columns, so they are left out
            // of the select. The row loop must keep its matching version test, or reading those
            // names from the reader would fail.
            if (BrokerDataClasses.AppData.CurrentPriceVersion < 3)
            {

                comm.CommandText = "select [Code]\n" +
                    "      ,[Country]\n" +
                    "      ,[Description]\n" +
                    "      ,[Date]\n" +
                    "      ,[MainEdIzm]\n" +
                    "      ,[CountGoodyDEI]\n" +
                    "      ,[DEI]\n" +
                    "      ,[WeightBrutto]\n" +
                    "      ,[WeightNetto]\n" +
                    "      ,[TotalCost]\n" +
                    "      ,[CustomsCostsDEI]\n" +
                    "      ,[CustomsCostsKG]\n" +
                    "      ,[CustomsCostsHT]\n" +
                    "      ,[Brand]\n" +
                    "      ,[Group]\n" +
                    "      ,[CountryName]\n" +
                    "      ,[Kvartal]         \n" +
                    "from PricingInformation\n" +
                    "where [Group]=@Group and [Code] like @Code + '%' order by [Code], [Country]";
            }
            else
            {
                comm.CommandText = "select [Code]\n" +
                    "      ,[Country]\n" +
                    "      ,[Description]\n" +
                    "      ,[Date]\n" +
                    "      ,[MainEdIzm]\n" +
                    "      ,[CountGoodyDEI]\n" +
                    "      ,[DEI]\n" +
                    "      ,[WeightBrutto]\n" +
                    "      ,[WeightNetto]\n" +
                    "      ,[TotalCost]\n" +
                    "      ,[CustomsCostsDEI]\n" +
                    "      ,[CustomsCostsKG]\n" +
                    "      ,[CustomsCostsHT]\n" +
                    "      ,[Brand]\n" +
                    "      ,[Group]\n" +
                    "      ,[CountryName]\n" +
                    "      ,[Kvartal]\n" +
                    "      ,[Izgotovitel]\n" +
                    "      ,[TovarZnak]          \n" +
                    "from PricingInformation\n" +
                    "where [Group]=@Group and [Code] like @Code + '%' order by [Code], [Country]";
            };
            comm.Parameters.AddWithValue("@Group", group);
            comm.Parameters.AddWithValue("@Code", code);

            using (System.Data.SqlClient.SqlDataReader reader = comm.ExecuteReader())
            {
                // The table is cleared first, so with no rows the grid shows nothing.
                fPriceTable.Clear();
                if (reader.HasRows)
                {
                    ProgressWindow wnd = new ProgressWindow(false, "");
                    try
                    {
                        wnd.Show();
                        wnd.SetText("Загрузка ценовой информации...");
                        // part is one percent of the expected rows, so c / part is the share done.
                        // With 25,000 rows, part is 250, and after 1,000 rows the value is 4.
                        Double part = RecordCount / 100d;
                        Int32 c = 0;

                        // Cleared again just before refilling.
                        fPriceTable.Clear();
                        
                        while (reader.Read())
                        {
                            System.Data.DataRow row = fPriceTable.NewRow();
                            row["Code"] = reader["Code"];
                            // Code and Country are copied without a null check. The other fields
                            // are set only when not null and otherwise stay at the row's default.
                            row["Country"] = reader["Country"];

                            if (reader["CountryName"] != DBNull.Value) { row["CountryName"] = reader["CountryName"]; };
                            if (reader["Description"] != DBNull.Value) { row["Description"] = reader["Description"]; };
                            if (reader["Brand"] != DBNull.Value) { row["Brand"] = reader["Brand"]; };
                            if (reader["Date"] != DBNull.Value) { row["Date"] = reader["Date"]; }; 
                            if (reader["MainEdIzm"] != DBNull.Value) { row["MainEdIzm"] = reader["MainEdIzm"]; };
                            if (reader["CountGoodyDEI"] != DBNull.Value) { row["CountGoodyDEI"] = reader["CountGoodyDEI"]; }; 
                            if (reader["DEI"] != DBNull.Value) { row["DEI"] = reader["DEI"]; }; 
                            if (reader["WeightBrutto"] != DBNull.Value) { row["WeightBrutto"] = reader["WeightBrutto"]; }; 
                            if (reader["WeightNetto"] != DBNull.Value) { row["WeightNetto"] = reader["WeightNetto"]; }; 
                            if (reader["TotalCost"] != DBNull.Value) { row["TotalCost"] = reader["TotalCost"]; };
                            if (reader["CustomsCostsDEI"] != DBNull.Value) { row["CustomsCostsDEI"] = reader["CustomsCostsDEI"]; }; 
                            if (reader["CustomsCostsKG"] != DBNull.Value) { row["CustomsCostsKG"] = reader["CustomsCostsKG"]; }; 
                            if (reader["CustomsCostsHT"] != DBNull.Value) { row["CustomsCostsHT"] = reader["CustomsCostsHT"]; };
                            if (reader["Group"] != DBNull.Value) { row["Group"] = reader["Group"]; };

                            if ((BrokerDataClasses.AppData.CurrentPriceVersion > 2) && (reader["Izgotovitel"] != DBNull.Value)) { row["Izgotovitel"] = reader["Izgotovitel"]; };
                            if ((BrokerDataClasses.AppData.CurrentPriceVersion > 2) && (reader["TovarZnak"] != DBNull.Value)) { row["TovarZnak"] = reader["TovarZnak"]; };                            
                            
                            fPriceTable.Rows.Add(row);

                            c++;
                            // The progress window is updated only every 1,000 rows, to keep
                            // updates infrequent.
                            if (c % 1000 == 0) { wnd.SetValue(c / part); };
                        };
                    }
                    finally
                    {
                        // Closed in finally so a read error does not leave the progress window
                        // open.
                        wnd.Close();
                    };
                };
            };            
        }

        /// <summary>
        /// Adds one tab per record from dictionary 49. Each tab's Tag holds the record, which
        /// bFilter_Click and SetFilter cast back.
        /// </summary>
        private void CreateTabs()
        {
            BrokerDataClasses.Spr.sprPricingGroups PricingGroups = (BrokerDataClasses.Spr.sprPricingGroups)BrokerDataClasses.AppData.Dictionarys.GetDictionary(49);

            for (Int32 i = 0; i < PricingGroups.List.Count; i++)
            {
                BrokerDataClasses.Spr.sprPricingGroupsRec rec = (BrokerDataClasses.Spr.sprPricingGroupsRec)PricingGroups.List[i];
                DXTabItem tab = new DXTabItem();
                tab.Header = rec.Name;
                tab.Tag = rec;
               
                // Inserting at 0 puts each new group in front. Groups A, B, C end up as tabs C, B,
                // A, followed by the tabs that already existed, so the tab kept as last is
                // unchanged.
                Tabs.Items.Insert(0, tab);
            };
            
        }

        /// <summary>
        /// Clears the Content of every tab except the last, which frees the shared grid from its
        /// previous tab. It then empties the table and puts the grid into the given tab. So
        /// switching group tabs always starts with an empty grid until the filter is run again.
        /// </summary>
        private void SetFilter(DXTabItem tab)
        {
            BrokerDataClasses.Spr.sprPricingGroupsRec rec = (BrokerDataClasses.Spr.sprPricingGroupsRec)tab.Tag;
            for (Int32 i = 0; i < Tabs.Items.Count - 1; i++)
            {
                ((DXTabItem)Tabs.Items[i]).Content = null;
            };
            fPriceTable.Clear();
            tab.Content = fPriceGrid;
        }

        /// <summary>
        /// Fills plist and binds it to cbPeriod. cbPeriod.Items is cleared first so no previous
        /// items remain. With no rows, ItemsSource is not set. This uses the Sector.Core
        /// connection, not the application connection used for pricing groups.
        /// </summary>
        private void LoadCB()
        {
            System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("select periodid,[name] from Usl_Period order by periodid desc", Sector.Core.MSSQLUtils.Connection);
            cbPeriod.Items.Clear();
            plist.Clear();
            using (System.Data.SqlClient.SqlDataReader reader = comm.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        if (reader["name"] != DBNull.Value)
                        {
                            UslPeriod a = new UslPeriod();
                            // Assumes periodid is an int column; the cast fails for any other
                            // type.
                            a.id = (Int32)reader["periodid"];
                            a.period = (String)reader["name"];
                            plist.Add(a);
                        };
                    };
                    cbPeriod.ItemsSource = plist;
                };
            };
        }

        /// <summary>
        /// Loads the service price list for one period. Country names come from a left join, so
        /// rows with no matching country still load, with an empty country. Null text fields become
        /// "" and null prices become 0.
        /// </summary>
        private void LoadUP(int period)
        {
            System.Data.SqlClient.SqlCommand uspComm = new System.Data.SqlClient.SqlCommand();
            uspComm.Connection = Sector.Core.MSSQLUtils.Connection;
            uspComm.CommandText = "select up.tnvedcode,up.name,up.edizm,up.price,up.countrycode,c.name as countryname, up.edizm2, up.price2 from Usl_Price up left join country c on up.countrycode=c.codelat2 where up.periodid = @period order by up.tnvedcode";
            uspComm.Parameters.AddWithValue("period", period);

            list.Clear();

            using (System.Data.SqlClient.SqlDataReader reader = uspComm.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        UslPriceL a = new UslPriceL();
                        // Names such as "TnvedCode" differ in case from the select list.
                        // SqlDataReader finds the column anyway, because its name lookup falls
                        // back to a case-insensitive match.
                        if (reader["TnvedCode"] != DBNull.Value) { a.TnvedCode = (String)reader["TnvedCode"]; } else { a.TnvedCode = ""; }
                        if (reader["Name"] != DBNull.Value) { a.Name = (String)reader["Name"]; } else { a.Name = ""; }
                        if (reader["countryname"] != DBNull.Value) { a.country = (String)reader["countryname"]; } else { a.country = ""; }
                        if (reader["countrycode"] != DBNull.Value) { a.code = (String)reader["countrycode"]; } else { a.code = ""; }
                        if (reader["price"] != DBNull.Value) { a.Price = Convert.ToDecimal(reader["price"]); } else { a.Price = 0; }
                        // price2 and edizm2 go into Price1 and EdIzm1.
                        if (reader["price2"] != DBNull.Value) { a.Price1 = Convert.ToDecimal(reader["price2"]); } else { a.Price1 = 0; }
                        if (reader["EdIzm"] != DBNull.Value) { a.EdIzm = (String)reader["EdIzm"]; } else { a.EdIzm = ""; }
                        if (reader["edIzm2"] != DBNull.Value) { a.EdIzm1 = (String)reader["edIzm2"]; } else { a.EdIzm1 = ""; }
                        
                        list.Add(a);
                    };
                    // Set only when rows were found. On an empty period, list is still cleared, so
                    // an existing binding shows nothing after RefreshData.
                    grid.ItemsSource = list;
                };
            };
        }
        
    }
}
