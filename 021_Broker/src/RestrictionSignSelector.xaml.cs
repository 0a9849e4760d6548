using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Broker.Transit;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;

namespace Broker.CommonControls
{
    /// <summary>
    /// Признаки ограничений (меры нетарифного регулирования) товара ДТ: меры каталога для кода ТН ВЭД товара на дату
    /// документа, отобранные по особенности процедуры, по категориям. Выбранные коды через ';' записываются в признак
    /// товара: первой редакции (RestrictionSign) или второй (RestrictionSign_r2).
    /// </summary>
    public partial class RestrictionSignSelector : Window
    {
        private readonly string fRestrictionSign;

        private readonly bool fIsR2;

        /// <summary>
        /// Выбор меняется кодом: правило "одна немножественная мера в категории" не применяется.
        /// </summary>
        private bool isworking;

        public RestrictionSignSelector(string restrictionSign, bool isR2)
        {
            fRestrictionSign = restrictionSign;
            fIsR2 = isR2;
            InitializeComponent();
            Loaded += (sender, args) =>
            {
                if (Goody != null)
                {
                    ListInit();
                }
            };
        }

        public GTDGoody Goody { get; set; }

        public List<KZNTM> List { get; set; }

        private async void ListInit()
        {
            BrokerDataClasses.GTD gtd = Goody.MainObject as BrokerDataClasses.GTD;
            if (string.IsNullOrEmpty(Goody.g33) || gtd == null)
            {
                Grid_err.Visibility = Visibility.Visible;
                return;
            }
            Grid_prg.Visibility = Visibility.Visible;
            try
            {
                List<KZNTM> picked = await GoodyNTR.Measures(Goody.g33, gtd);
                Grid_prg.Visibility = Visibility.Collapsed;
                if (!picked.Any())
                {
                    Grid_err.Visibility = Visibility.Visible;
                    return;
                }
                List = picked;
                ICollectionView view = CollectionViewSource.GetDefaultView(List);
                view.GroupDescriptions.Add(new PropertyGroupDescription("NTM_CAT"));
                view.SortDescriptions.Add(new SortDescription("NTM_CAT", ListSortDirection.Ascending));
                view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                ListBox_astana.ItemsSource = view;
                if (!string.IsNullOrEmpty(fRestrictionSign))
                {
                    string[] codes = fRestrictionSign.Split(';');
                    isworking = true;
                    List.Where(s => codes.Contains(s.NTM_code)).ToList().ForEach(s => s.IsSelected = true);
                    isworking = false;
                }
            }
            catch (Exception exception)
            {
                Grid_prg.Visibility = Visibility.Collapsed;
                Grid_err.Visibility = Visibility.Visible;
                MessageBox.Show("Произошла ошибка при получении данных: " + exception.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            if (Goody != null && List != null)
            {
                string codes = string.Join(";", List.Where(d => d.IsSelected).Select(d => d.NTM_code));
                if (fIsR2)
                {
                    Goody.RestrictionSign_r2 = codes;
                }
                else
                {
                    Goody.RestrictionSign = codes;
                }
            }
            DialogResult = true;
        }

        /// <summary>
        /// Немножественная мера снимает отметки с других мер своей категории, множественная - с немножественных.
        /// </summary>
        private void BaseEdit_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (isworking)
            {
                return;
            }
            isworking = true;
            KZNTM item = (KZNTM)((CheckEdit)e.Source).DataContext;
            foreach (KZNTM other in List.Where(s => s != item && s.NTM_CAT == item.NTM_CAT && (!item.NTM_MUL || !s.NTM_MUL)))
            {
                other.IsSelected = false;
            }
            isworking = false;
        }
    }
}
