/*
 * WPF user control that edits a BindingList of ConditionsProduct rows in a grid and keeps at least
 * one row present while shown. Setting DataSource binds the list to the grid and adds a blank row
 * when the list is empty. Add, Delete and Delete All edit that same list and put back a blank row
 * whenever it would be left empty. The description editor's letter casing follows the print
 * settings through a PropertyChanged subscription taken in the constructor and dropped on
 * Unloaded, when blank rows are also pruned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Broker;
using Broker.CommonControls;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Sector.Core;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for econditionsproduct.xaml
    /// </summary>
    public partial class eConditionsProduct : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty;

        public System.Windows.UIElement DefaultFocus
        {
            get { return eTNVEDCode; }
        }

        public eConditionsProduct()
        {
            InitializeComponent();

            // The handler is removed in UserControl_Unloaded; until then the shared settings
            // object keeps a reference to this control through the event.
            AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;

            SetCharacterCasing();
        }

        private void PrintProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the AllowLowerCase setting affects this control; changes to other properties
            // are ignored.
            if (e.PropertyName == nameof(AppData.Properties.PrintProperty.AllowLowerCase))
            {
                SetCharacterCasing();
            }
        }

        private void SetCharacterCasing()
        {
            var characterCasing = AppData.Properties.PrintProperty.GetCharacterCasing();

            eDescription.CharacterCasing = characterCasing;
        }

        static eConditionsProduct()
        {
            // DataSourceChanged runs for every new value, so assigning DataSource is what connects
            // a list to the grid.
            PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BindingList<ConditionsProduct>), typeof(eConditionsProduct), metadata);
        }

        public BindingList<ConditionsProduct> DataSource
        {
            get { return this.GetValue(DataSourceProperty) as BindingList<ConditionsProduct>; }
            set { this.SetValue(DataSourceProperty, value); }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null list is refused with an exception rather than leaving the grid without a
            // source.
            if (e.NewValue == null) throw new Exception("eConditionsProduct.DataSource не может быть null.");

            eConditionsProduct control = (eConditionsProduct)sender;

            if (e.NewValue is BindingList<ConditionsProduct>)
            {
                BindingList<ConditionsProduct> list = (BindingList<ConditionsProduct>)e.NewValue;

                // An empty list gets one blank row, and since this is the caller's own list
                // object, the caller sees that row too.
                if (list.Count == 0)
                {
                    var item = new ConditionsProduct();
                    list.Add(item);
                }

                control.grid.ItemsSource = list;
            }
            else
            {
                throw new Exception("eConditionsProduct.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        /// <summary>
        /// Goes back through the LayerManager stored in Tag, passing this control's z-index, and
        /// clears the remembered layer type name.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        /// <summary>
        /// Enter moves focus to the next field and Shift+Enter to the previous one. RefreshBinding
        /// is called on the sender before focus moves, and the event is marked handled so the key
        /// goes no further.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(
                        new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(
                    new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Appends the new row, sets the focus scope's focused element to the code editor and makes
        /// the new row the grid's focused row.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            var item = new ConditionsProduct();
            DataSource.Add(item);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eTNVEDCode);
            grid.View.FocusedRow = item;
        }

        /// <summary>
        /// Asks for confirmation first; removing the last row adds a blank one at once and focuses
        /// it.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.ConditionsProduct item = grid.GetFocusedRow() as BrokerDataClasses.ConditionsProduct;

            if (item == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DataSource.Remove(item);

                if (DataSource.Count == 0)
                {
                    DataSource.Add(new ConditionsProduct());
                    view.FocusedRow = DataSource[0];
                }
            }
        }

        /// <summary>
        /// A focused row must exist before the confirmation is shown; once confirmed, the list is
        /// cleared and left with one blank, focused row.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.ConditionsProduct item = grid.GetFocusedRow() as BrokerDataClasses.ConditionsProduct;

            if (item == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DataSource.Clear();
                DataSource.Add(new ConditionsProduct());
                view.FocusedRow = DataSource[0];
            }
        }

        /// <summary>
        /// Rows whose IsEmpty is true are removed, so blank placeholder rows do not stay in the
        /// caller's list.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;

            // The index advances only when nothing was removed, because RemoveAt shifts the
            // following row into position i.
            for (int i = 0; i < DataSource.Count; )
            {
                if (DataSource[i].IsEmpty)
                    DataSource.RemoveAt(i);
                else
                    ++i;
            }
        }
    }
}
