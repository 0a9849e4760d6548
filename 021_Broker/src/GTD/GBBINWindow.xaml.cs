/*
 * Edits a GBItem in a modal dialog. Two radio buttons are two-way bound to the item's IsBIN and
 * IsIIN flags, and the eITN1 editor is given the item's ITN object. The OK and Cancel buttons only
 * set DialogResult for the caller to read. A link opens dictionary 20 for the item, and Enter or
 * Shift+Enter moves focus forward or back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.Spr;

namespace Broker.GTD
{
    /// <summary>
    /// Логика взаимодействия для GBBINWindow.xaml
    /// </summary>
    public partial class GBBINWindow : Window
    {
        private readonly GBItem fData;

        public GBBINWindow(GBItem data)
        {
            InitializeComponent();

            // InitializeComponent has already run, so a null item fails after the controls exist
            // but before any binding is made.
            if (data == null)
                throw new ArgumentNullException("data", "data is null.");

            fData = data;

            Binding bndIsBin = new Binding("IsBIN");
            bndIsBin.Source = data;
            // TwoWay makes a click write the flag straight into the item, and nothing here
            // restores it when the dialog is cancelled.
            bndIsBin.Mode = BindingMode.TwoWay;
            rbBIN.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, bndIsBin);

            bndIsBin = new Binding("IsIIN");
            bndIsBin.Source = data;
            bndIsBin.Mode = BindingMode.TwoWay;
            rbIIN.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, bndIsBin);

            eITN1.DataSource = fData.ITN;
            eITN1.RnnAsLink = true;
        }

        #region Event Handlers (6)

        private void eBIN1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the last character of the composed text is tested, and any input ending in a
            // non-digit is swallowed.
            if (!Char.IsDigit(e.Text, e.Text.Length - 1))
                e.Handled = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void linkBIN_Click(object sender, RoutedEventArgs e)
        {
            OpenSprav();
        }

        private void OpenSprav()
        {
            // The record is fetched from dictionary 20 for this item and passed to Exec together
            // with the item. The cast gives null when the record is some other type.
            sprParticipantsVEDRec rec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(fData) as sprParticipantsVEDRec;
            AppData.Dictionarys.GetDictionary(20).Exec(fData, rec);
        }

        #endregion Event Handlers (6)

        private void ClassKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter moves focus forward and Shift+Enter moves it back. In both cases the sender's
            // bindings are refreshed through Utils.RefreshBinding before focus leaves the element,
            // and the key is marked handled.
            if (e.Key == System.Windows.Input.Key.Return && System.Windows.Input.Keyboard.FocusedElement != null)
            {
                if (Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift) || Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift))
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }

                else
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }
        }
    }
}
