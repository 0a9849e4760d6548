/*
 * Dialog for editing one decimal value: the constructor stores the value, binds it two-way to the
 * numeric edit, and OK or Cancel closes the window by setting DialogResult to true or false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Broker.GTD
{
    public partial class StoimSyrWindow : Window
    {
        public StoimSyrWindow(decimal stoimSyr)
        {
            InitializeComponent();
            // StoimSyr raises no change notification, so it is assigned before the binding is
            // attached, where the edit reads its starting value.
            StoimSyr = stoimSyr;

            Binding b = new Binding("StoimSyr");
            b.Source = this;
            b.Mode = BindingMode.TwoWay;
            eStoimSyr.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

            this.Loaded += new RoutedEventHandler(StoimSyrWindow_Loaded);
        }

        /// <summary>
        /// Focus waits for Loaded because the edit cannot take keyboard focus before the window is
        /// shown.
        /// </summary>
        void StoimSyrWindow_Loaded(object sender, RoutedEventArgs e)
        {
            eStoimSyr.Focus();
        }

        public decimal StoimSyr { get; set; }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
