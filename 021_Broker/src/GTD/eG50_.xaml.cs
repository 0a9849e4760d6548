/*
 * Edits a G50 object through sections chosen by a type number given to the constructor. The
 * constructor hides five bordered sections and shows only those for that type. Shared handlers
 * move focus on Enter, run a dictionary lookup on the data, and add or remove entries in the
 * object's FillerContactPhone list. Closing passes this control's z-index to a LayerManager held
 * in Tag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using CommonControl;
using Broker.CommonControls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;

namespace Broker.GTD
{
    using G50 = BrokerDataClasses.Transit.G50;

    /// <summary>
    /// Interaction logic for eG50_.xaml
    /// </summary>
    public partial class eG50_ : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// No data context is set here, and every border keeps the visibility given in the markup.
        /// </summary>
        public eG50_()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор с установкой источника данных в режиме создания
        /// </summary>
        /// <param name="dataSource">Новый документ</param>
        public eG50_(object dataSource,Int32 type)
        {
            InitializeComponent();
            // Editors inside gridDef whose bindings name no source inherit dataSource through this
            // DataContext; apply_Click and cancel_Click cast it back to G50, so it must be a G50
            // for them to work.
            gridDef.DataContext = dataSource;
            // All five optional sections are collapsed first so the switch only has to reveal the
            // ones for the type; a type other than 1, 2, 3 or 5 leaves them all hidden and Title
            // keeps its markup text.
            border1.Visibility = System.Windows.Visibility.Collapsed;
            border2.Visibility = System.Windows.Visibility.Collapsed;
            border3.Visibility = System.Windows.Visibility.Collapsed;
            border5.Visibility = System.Windows.Visibility.Collapsed;
            border25.Visibility = System.Windows.Visibility.Collapsed;

            switch(type){
                case 1:
                    Title.Text = "Представление ТД";
                    border1.Visibility = System.Windows.Visibility.Visible;
                    break;

                case 2:
                    Title.Text = "Заполнитель ТД";
                    {
                        // ePersonIdentityCard is shared by types 2 and 5: here it edits
                        // FillerIdentityCard, type 5 points it at DriverIdentityCard instead, and
                        // both types also show border25.
                        Binding bindingEdit = new Binding("FillerIdentityCard") { Source = dataSource, Mode = BindingMode.TwoWay };
                        ePersonIdentityCard.SetBinding(eIdentityCard.DataSourceProperty, bindingEdit);
                    }
                    border2.Visibility = System.Windows.Visibility.Visible;
                    border25.Visibility = System.Windows.Visibility.Visible;
                    break;

                case 3:
                    Title.Text = "Полномочия";
                    border3.Visibility = System.Windows.Visibility.Visible;
                    break;

                case 5:
                    Title.Text = "Водитель ТС";
                    {
                        Binding bindingEdit = new Binding("DriverIdentityCard") { Source = dataSource, Mode = BindingMode.TwoWay };
                        ePersonIdentityCard.SetBinding(eIdentityCard.DataSourceProperty, bindingEdit);
                    }
                    border5.Visibility = System.Windows.Visibility.Visible;
                    border25.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
            
            // Whichever type is shown, these date editors treat DateTime.MinValue as their empty
            // value.
            this.eExecutionDate.NullValue = DateTime.MinValue;
            this.eDocumentDate.NullValue = DateTime.MinValue;
            this.eComplationAuthorityDate.NullValue = DateTime.MinValue;

        }

        /// <summary>
        /// Relies on Tag holding a LayerManager and passes BackLayer this control's Canvas z-index.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        /// <summary>
        /// Обработка поступающего на вход текста
        /// </summary>
        private void ClassKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter first refreshes the sender's binding, then moves focus to the next element, so
            // Enter works like Tab; when no element has keyboard focus the key is ignored.
            if (e.Key == Key.Return)
                if (Keyboard.FocusedElement != null)
                {
                    Utils.RefreshBinding(sender);
                    ((System.Windows.UIElement)Keyboard.FocusedElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Hands the whole data context to dictionary 1, then puts focus in
            // eDriverRegCountryCode within this control's focus scope.
            AppData.Dictionarys.GetDictionary(1).Exec(gridDef.DataContext, null);
            FocusManager.SetFocusedElement(
            FocusManager.GetFocusScope(this), eDriverRegCountryCode);
        }

        private void apply_Click(object sender, RoutedEventArgs e)
        {           
            // Takes the typed number as it is, with no check for empty text, appends it to the
            // G50's FillerContactPhone list and selects it in the list editor.
            string phone = this.eNumTCEdit.Text;
            ((G50)gridDef.DataContext).FillerContactPhone.Add(phone);
            this.eFillerContactPhone.SelectedItem = phone;
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Removal needs a selected phone and a Yes answer; the selected string is then removed
            // from FillerContactPhone by value.
            if (this.eFillerContactPhone.SelectedItem == null)
            {
                MessageBox.Show("Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
                ((G50)gridDef.DataContext).FillerContactPhone.Remove((string)this.eFillerContactPhone.SelectedItem);
        }

    }
}
