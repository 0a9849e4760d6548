/*
 * Shows a document's registration form and sends its actions to the page manager. The constructor
 * picks one of two states from the document's status: registered-and-synchronized locks the number
 * fields and offers cancel and update, and anything else offers registration. Register checks two
 * of the three number parts locally before handing the data to the page manager. Cancel and update
 * go straight through without checks. Enter moves focus through the fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Net.Security;
using System.Text.RegularExpressions;

using BrokerDataClasses.DocCloud;
using BrokerDataClasses;
using BrokerDataClasses.DocCloud.Models;

namespace Broker.RegistrationDT.Pages
{
    /// <summary>
    /// Interaction logic for Page_Main.xaml
    /// </summary>
    public partial class Main : UserControl
    {
        readonly IPageManager _pageManager;

        public Main( IPageManager pageManager , RegistrationDTData data )
        {
            _pageManager = pageManager;
            this.Data = data;

            InitializeComponent();

            // Both conditions are needed. A document that is Registered but not yet synchronized
            // falls to the else branch, keeps editable fields and shows Register again.
            if (data.Status == DocumentStatus.Registered && data.IsStatusSynchronized)
            {
                eRegNum1.IsEnabled = false;
                eRegNum2.IsEnabled = false;
                eRegNum3.IsEnabled = false;
                bRegister.Visibility = Visibility.Collapsed;
                bCancelRegistration.Visibility = Visibility.Visible;
                bUpdateData.Visibility = Visibility.Visible;
            }
            else
            {
                bRegister.Visibility = Visibility.Visible;
                bCancelRegistration.Visibility = Visibility.Collapsed;
                bUpdateData.Visibility = Visibility.Collapsed;
            }

        }
        public RegistrationDTData Data { get; private set; }
        /// <summary>
        /// Makes Enter act like Tab by moving focus to the next control. Marking the event handled
        /// stops it from being processed further.
        /// </summary>
        private void ClassKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                (e.OriginalSource as System.Windows.UIElement).MoveFocus(new System.Windows.Input.TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private async void bRegister_Click(object sender, RoutedEventArgs e)
        {
            // The value must be exactly five digits: "12345" passes, while "1234" and "12a45" are
            // rejected. RegNum2 is not checked on this path.
            if(string.IsNullOrWhiteSpace(Data.RegNum1) || !Regex.IsMatch(Data.RegNum1, "^\\d{5}$"))
            {
                MessageBox.Show(WindowHelper.GetWindow(this), $"Код таможенного поста должен состоять из 5 цифр.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The value must be exactly seven digits, so "0012345" passes and "123456" fails.
            if (string.IsNullOrWhiteSpace(Data.RegNum3) || !Regex.IsMatch(Data.RegNum3, "^\\d{7}$"))
            {
                MessageBox.Show(WindowHelper.GetWindow(this), $"Номер должен состоять из 7 цифр.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // This is reached only after both checks pass, so the page manager gets data whose
            // first and third parts are well formed.
            await _pageManager.Register(Data);
        }

        private async void bCancelRegistration_Click(object sender, RoutedEventArgs e)
        {
            await _pageManager.CancelRegister(Data);
        }

        private async void bUpdateData_Click(object sender, RoutedEventArgs e)
        {
            await _pageManager.UpdateRegister(Data);
        }
    }
}
