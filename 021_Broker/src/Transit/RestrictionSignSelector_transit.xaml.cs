/*
 * Dialog for picking restriction signs for one goods item. On load it queries the catalog by the
 * item's g33_1 code and the declaration date, maps each row to a KZNTM, keeps those whose G37
 * prefixes match the regime, and shows them grouped by category. Codes already stored in
 * RestrictionSign_lorlavio start out checked. The OK button writes the checked codes back as one
 * ';'-joined string.
 */
using BrokerDataClasses.Transit;
using Cat.Desktop.SDK.Dtos;
using DevExpress.Xpf.Editors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Broker.Transit
{
    public partial class RestrictionSignSelector_transit : Window
    {
        private TDGoody _goody = null;

        public TDGoody Goody
        {
            get => _goody;
            set => _goody = value;
        }

        /// <summary>
        /// A null item shows a message and returns before InitializeComponent, so Goody stays null
        /// and the Loaded handler does nothing.
        /// </summary>
        public RestrictionSignSelector_transit(TDGoody _g)
        {
            if (_g == null)
            {
                MessageBox.Show("Отсутствует товар.");
                return;
            }

            Goody = _g;

            InitializeComponent();

            Loaded += (sender, args) =>
            {
                if (Goody != null)
                {
                    AstanaListInit();
                }
            };

            
        }

        /// <summary>
        /// Set while selections change in code, so BaseEdit_OnEditValueChanged ignores the edit
        /// events those changes cause.
        /// </summary>
        bool isworking = false;

        private async void AstanaListInit()
        {
            // Without a g33_1 code there is nothing to query, so the error panel is shown in place
            // of the progress panel.
            if (string.IsNullOrEmpty(_goody?.g33_1))
            {
                Grid_prg.Visibility = Visibility.Collapsed;
                Grid_err.Visibility = Visibility.Visible;
                return;
            }

            Grid_prg.Visibility = Visibility.Visible;
            Grid_err.Visibility = Visibility.Collapsed;

            try
            {
                string g33 = _goody.g33_1;
                string regcode = (Goody.MainObject as TD).Regime.Feature.ToLower();
                DateTime hdate = (Goody.MainObject as TD).gA.Date;
                
                var x = await BrokerDataClasses.AppData.CatalogsFacade.Kzntm.GetFilteredData(g33, hdate);

                var res = x.Select(item =>
                {
                    var item1 = item.tar;
                    var item2 = item.tab;
                    var item3 = item.cat;
                    KZNTM _item = new KZNTM
                    {
                        NTM_code = item1.NTM_COD,
                        Name = $"{item2.NTM_COD} - {item2.NTM_NAM}",
                        FullName = string.IsNullOrEmpty(item.tab.FNAME_PR) ? item.tab.NTM_FNAM1 : item.tab.FNAME_PR,
                        G37 = item.tar.B37,
                        NTM_MUL = (item2.NTM_MUL == 1) ? true : false,
                        NTM_CAT = "Категория " + item3.NTM_CAT + " - " + item3.CAT_NAM
                    };
                    return _item;
                }).ToList();

                // Keeps rows where some G37 prefix starts the lowercased regime feature; for
                // example, regime "4000" matches prefix "40". Rows with a null G37List are
                // dropped. Rows that share a code collapse to the first one, and the result is
                // ordered by code.
                List<KZNTM> picked = res.Where(s => s.G37List?.Any(d => regcode.StartsWith(d)) == true)
                    .GroupBy(s => s.NTM_code)
                    .Select(g => g.FirstOrDefault())
                    .OrderBy(s => s.NTM_code).ToList();

                Grid_prg.Visibility = Visibility.Collapsed;

                if (picked.Any())
                {
                    List = picked;

                    // For display, the view groups items under category headers and sorts them by
                    // category and then by Name, replacing the code order.
                    var view = CollectionViewSource.GetDefaultView(List);
                    view.GroupDescriptions.Add(new PropertyGroupDescription("NTM_CAT"));
                    view.SortDescriptions.Add(new SortDescription("NTM_CAT", ListSortDirection.Ascending));
                    view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                    ListBox_astana.ItemsSource = view;

                    UpdateDataFromGoody();
                }
                else
                {
                    Grid_err.Visibility = Visibility.Visible;
                }
            }
            catch (Exception exception)
            {
                // A failure in the query or the mapping hides the progress panel, shows the error
                // panel and reports the message.
                Grid_prg.Visibility = Visibility.Collapsed;
                Grid_err.Visibility = Visibility.Visible;
                MessageBox.Show("Произошла ошибка при получении данных: " + exception.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void UpdateDataFromGoody()
        {
            if (string.IsNullOrEmpty(Goody.RestrictionSign_lorlavio))
            {
                return;
            }

            // Uses the same ';'-separated format that Closing writes; for example, "101;205"
            // checks the items with codes 101 and 205.
            string[] split = Goody.RestrictionSign_lorlavio.Split(';');

            if (split.Any())
            {
                isworking = true;
                var items = List.Where(s => split.Contains(s.NTM_code)).ToList();
                items.ForEach(s => s.IsSelected = true);
                isworking = false;
            }
        }

        public List<KZNTM> List { get; set; }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            Closing();
        }

        /// <summary>
        /// An empty selection clears the stored value. The finally block closes the window even if
        /// the assignment throws.
        /// </summary>
        private void Closing()
        {
            try
            {
                if (List?.Any(d => d.IsSelected) == true)
                {
                    Goody.RestrictionSign_lorlavio = string.Join(";", List.Where(d => d.IsSelected).Select(d => d.NTM_code));
                }
                else
                {
                    Goody.RestrictionSign_lorlavio = "";
                }
            }
            finally
            {
                Close();
            }
        }

        private void BaseEdit_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (isworking)
            {
                return;
            }

            isworking = true;

            // The changed CheckEdit's DataContext is its bound KZNTM. Only other items in the same
            // category are touched.
            KZNTM item = (KZNTM)((CheckEdit) e.Source).DataContext;
            var _vi = List.Where(s => s != item && s.NTM_CAT == item.NTM_CAT).ToList();

            // A single-choice item clears every other item in its category. A multi-choice item
            // clears only the single-choice ones, so several NTM_MUL items can stay checked
            // together.
            if (!item.NTM_MUL)
            {
                _vi.ForEach(s => s.IsSelected = false);
            }
            else
            {
                _vi.ForEach(s =>
                {
                    if (s.NTM_CAT != item.NTM_CAT)
                        s.IsSelected = false;
                    else
                    {
                        if (!s.NTM_MUL)
                            s.IsSelected = false;
                    }
                });
            }

            isworking = false;
        }
    }
}
