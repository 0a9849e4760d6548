/*
 * Edits a transit G9 record. SetDataSource stores the record and binds three editors two-way to
 * its ReestrDocNumber, RepresentativeContractDocNumber and RepresentativeContractDocDate; it must
 * run before any handler, since they all use _data. The handlers mirror the G8 editor: the back
 * button uses the LayerManager in Tag, Enter commits and moves focus, the instruction button opens
 * the same document, and unloading calls ReCalcStringValue.
 */
using System;

using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;

using BrokerDataClasses;
using BrokerDataClasses.Transit;
using G9 = BrokerDataClasses.Transit.G9;

namespace Broker.Transit
{
    public partial class eG9_r2 : UserControl
    {
        private G9 _data;

        public eG9_r2()
        {
            InitializeComponent();
        }

        public UIElement DefaultElement
        {
            get { return eReestrDocNumber; }
        }

        public void SetDataSource(G9 data)
        {
            _data = data;

            eReestrDocNumber.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding() { Source = data, Path = new PropertyPath("ReestrDocNumber"), Mode = BindingMode.TwoWay });
            eRepresentativeContractDocNumber.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding() { Source = data, Path = new PropertyPath("RepresentativeContractDocNumber"), Mode = BindingMode.TwoWay });
            eRepresentativeContractDocDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding() { Source = data, Path = new PropertyPath("RepresentativeContractDocDate"), Mode = BindingMode.TwoWay });
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // Commits the sender's binding before focus moves on, so Enter saves the typed
                // value.
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unlike the G8 editor, there is no PropertyChanged subscription to remove here, so
            // unloading only recalculates.
            _data.ReCalcStringValue();
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            string file = Core.FileUtils.GetPath() + @"Instructions\TD.docx";
            if (!File.Exists(file))
            {
                throw new Exception(string.Format("Не найден файл \"{0}\".", file));
            }
            Process.Start(new ProcessStartInfo(file));
        }

        /// <summary>
        /// The date editor's empty state is tied to DateTime.MinValue rather than null.
        /// </summary>
        private void Date_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DevExpress.Xpf.Editors.DateEdit).NullValue = DateTime.MinValue;
        }
    }
}
