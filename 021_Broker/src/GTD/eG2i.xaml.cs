/*
 * A WPF control edits one G2 object (organization name, short name, language name, address and a
 * contractor indicator) and exchanges it with a foreign persons dictionary shown in a grid.
 * Assigning DataSource binds the editors to that G2, and every button and link handler reads
 * DataSource, so it must be set before the user acts. Check-in copies the G2 into a dictionary
 * record, saves it and puts it into the grid's list. Check-out copies the focused grid record back
 * into the G2. Typing an organization name moves grid focus to the first record whose name
 * contains the text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BrokerDataClasses;

using BaseDict;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using Sector.Core;
using DevExpress.Xpf.Editors;
using System.Data;
using static BrokerDataClasses.AppData;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG2i.xaml
    /// </summary>
    public partial class eG2i : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Exposes the organization name editor as the control's default element.
        /// </summary>
        public System.Windows.UIElement DefaultElement
        {
            get
            {
                return eOrganizationName;
            }
        }

        /// <summary>
        /// The dictionary's List is also the grid's ItemsSource, so the handlers that replace or
        /// add entries work on the same collection the grid shows.
        /// </summary>
        private sprForeignPersons fSprForeignPersons;
        public eG2i()
        {
            InitializeComponent();

            fSprForeignPersons = (sprForeignPersons)Dictionarys.GetDictionary(19);
            grid.ItemsSource = fSprForeignPersons.List;
            // The count check keeps an empty dictionary from failing on index 0.
            if (fSprForeignPersons.List.Count > 0) view.FocusedRow = fSprForeignPersons.List[0];
            // Applied once at construction, so a later change of the transition flag does not
            // alter the limit on an existing control.
            eKrName.MaxLength = MaxCapacity;
        }

        /// <summary>
        /// 50 characters unless the IsTransitionPeriodDateDT2 flag is set, in which case 120.
        /// </summary>
        public int MaxCapacity
        {
            get
            {
                if (!BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
                {
                    return 50;
                }
                return 120;
            }
        }


        static eG2i()
        {
            // The change callback makes each new DataSource value rebuild the editor bindings.
            PropertyMetadata metadata = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G2), typeof(eG2i), metadata);
        }

        public G2 DataSource
        {
            get
            {
                return this.GetValue(DataSourceProperty) as G2;
            }
            set
            {
                this.SetValue(DataSourceProperty, value);
            }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null is rejected here, and any type other than G2 throws in the else branch below;
            // SetBinding replaces the bindings made for a previous G2.
            if (e.NewValue == null)
                throw new Exception("eG2i.DataSource не может быть null.");

            eG2i t = (eG2i)sender;

            if (e.NewValue is G2)
            {
                G2 G2 = (G2)e.NewValue;

                Binding b;
                b = new Binding("OrganizationName");
                b.Source = G2;
                b.Mode = BindingMode.TwoWay;
                t.eOrganizationName.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("ShortName");
                b.Source = G2;
                b.Mode = BindingMode.TwoWay;
                t.eKrName.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("NameLang");
                b.Source = G2;
                b.Mode = BindingMode.TwoWay;
                t.eLang.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Address");
                b.Source = G2;
                b.Mode = BindingMode.TwoWay;
                t.eAddress.SetBinding(CommonControls.eAddressExtended.DataSourceProperty, b);

                b = new Binding("ContractorIndicatorInt");
                b.Source = G2;

                // The combo box selection follows ContractorIndicatorInt as an index, e.g. 0
                // selects its first item.
                t.cbContractorIndicatorRu.SetBinding(Selector.SelectedIndexProperty, b);
            }
            else throw new Exception("eG2i.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }


        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void bCheckIn_Click(object sender, RoutedEventArgs e)
        {
            // An empty organization name shows an error and nothing is saved.
            if (String.IsNullOrEmpty(DataSource.OrganizationName))
            {
                DXMessageBox.Show("Не заполненно поле организация", "Внимание", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            sprForeignPersonsRec Rec = new sprForeignPersonsRec();
            Rec.Assign(DataSource);

            // Matching is an exact, case-sensitive comparison of Name, and the first match wins;
            // its ID and Lang are copied so the saved record keeps them.
            int I = -1;
            for (int i = 0; i < fSprForeignPersons.List.Count; i++)
            {
                sprForeignPersonsRec G = (sprForeignPersonsRec)fSprForeignPersons.List[i];
                if (G.Name == Rec.Name)
                {
                    Rec.ID = G.ID;
                    Rec.Lang = G.Lang;
                    I = i;
                    break;
                }
            }

            Rec.Save();

            if (I > -1)
                fSprForeignPersons.List[I] = Rec;
            else fSprForeignPersons.List.Add(Rec);

            view.FocusedRow = Rec;           
        }

        private void bCheckOut_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no row is focused or the row is not a sprForeignPersonsRec.
            sprForeignPersonsRec Rec = grid.GetFocusedRow() as sprForeignPersonsRec;
            if (Rec != null)
                DataSource.Assign(Rec);
        }

        private void linkFIO_Click(object sender, RoutedEventArgs e)
        {
            fSprForeignPersons.Exec(DataSource, null);
        }

        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks that land on a cell editor or text block open the dictionary;
            // other parts of the grid are ignored.
            if (e.OriginalSource is CellEditor || e.OriginalSource is TextBlock)
                fSprForeignPersons.Exec(DataSource, null);
        }

        private void eOrganizationName_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Подбор по наименованию
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eOrganizationName_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Case-insensitive substring search: typing "acm" focuses the first record whose
            // upper-cased name contains "ACM". Empty text leaves focus unchanged.
            if (!string.IsNullOrEmpty(eOrganizationName.Text))
                for (int i = 0; i < fSprForeignPersons.List.Count; i++)
                    if (((sprForeignPersonsRec)fSprForeignPersons.List[i]).Name.ToUpper().Contains(eOrganizationName.Text.ToUpper()))
                    {
                        view.FocusedRow = fSprForeignPersons.List[i];
                        break;
                    }                        
        }

        private void eOrganizationName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Pushes the typed text into the bound source before focus moves to the next
                // control.
                Utils.RefreshBinding(sender);
                ((Control)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void eOrganizationName_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void linkLang_Click(object sender, RoutedEventArgs e)
        {
            // Passes the current G2 to another dictionary's Exec, picked by its numeric key.
            Dictionarys.GetDictionary(26).Exec(DataSource, null);
        }
    }
}
