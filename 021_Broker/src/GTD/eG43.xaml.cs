/*
 * A WPF user control that edits a G43 object. Setting DataSource runs a static change callback,
 * which binds the eCodeM and eCodeR editors two-way to the object's CodePlase and CodeR
 * properties. Pressing Enter in a field calls Utils.RefreshBinding and moves focus to the next
 * element. Each link button opens a numbered dictionary for the document's date, then puts focus
 * back on its editor. The close button hands this control back to the LayerManager kept in Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using Sector.Core;
using System.Windows.Input;

namespace Broker.GTD
{
    public partial class eG43 : UserControl
    {
        public eG43()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Зависимое свойство
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Registers DataSource with a change callback, so assigning the property from code or from
        /// a XAML binding rebuilds the editor bindings.
        /// </summary>
        static eG43()
        {
            PropertyMetadata met = new PropertyMetadata(
                new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register(
                "DataSource", typeof(G43), typeof(eG43), met);
        }
        public G43 DataSource
        {
            get
            {
                return (G43)GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }
        static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null is rejected, so once a G43 is bound the control cannot be cleared by assigning
            // null.
            if (e.NewValue == null)
                throw new Exception("eG43.DataSource не может быть null.");
            eG43 ucEditor = (eG43)sender;
            if (e.NewValue is G43)
            {
                G43 spr = (G43)e.NewValue;

                // TwoWay with the PropertyChanged trigger writes each edit into the G43 as it is
                // typed, not only when the editor loses focus.
                Binding binding = new Binding("CodePlase");
                binding.Source = spr;
                binding.Mode = BindingMode.TwoWay;
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                ucEditor.eCodeM.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                // The same binding setup is repeated for the second editor. A new Binding object
                // is created rather than reusing the first one.
                binding = new Binding("CodeR");
                binding.Source = spr;
                binding.Mode = BindingMode.TwoWay;
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                ucEditor.eCodeR.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
            }
            else
            {
                throw new Exception("eG43.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        /// <summary>
        /// Returns early when nothing has keyboard focus or the key is not Enter. Otherwise it
        /// calls Utils.RefreshBinding on the sender before focus moves to the next element in tab
        /// order.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (Keyboard.FocusedElement == null)
                return;

            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;

            Utils.RefreshBinding(sender);

            (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private void linkCode1_Click(object sender, RoutedEventArgs e)
        {
            // The dictionary is chosen by number and by the document date that GTDService derives
            // from DataSource. It runs against DataSource, and focus is then restored to eCodeM.
            DateTime date = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(38, date).Exec(DataSource, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCodeM);
        }
        private void linkCode2_Click(object sender, RoutedEventArgs e)
        {
            DateTime date = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(39, date).Exec(DataSource, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCodeR);
        }
        /// <summary>
        /// Tag must hold a LayerManager. The control's Canvas Z-index identifies the layer to go
        /// back from, and LastLayerTypeName is then reset to an empty string.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
            (this.Tag as LayerManager).LastLayerTypeName = "";
        }

        /// <summary>
        /// Opens the instruction for the current data under the key "g43".
        /// </summary>
        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(DataSource, "g43");
        }
    }
}
