/*
 * Offers a retry for a registration operation that could not complete. The operation to repeat is
 * fixed by the RetryMode given at construction. The Retry button runs that same page manager call
 * again on the same data.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using BrokerDataClasses.DocCloud;
using BrokerDataClasses;
using BrokerDataClasses.DocCloud.Models;

namespace Broker.RegistrationDT.Pages
{
    /// <summary>
    /// Interaction logic for Page_NoInternet.xaml
    /// </summary>
    public partial class NoInternet : UserControl
    {
        readonly IPageManager _pageManager;
        /// <summary>
        /// This is set once and does not change, so every retry from this page repeats the same
        /// operation.
        /// </summary>
        readonly RetryMode _retryMode;

        public NoInternet( IPageManager pageManager, RegistrationDTData data, RetryMode retryMode)
        {
            _pageManager = pageManager;
            _retryMode = retryMode;
            Data = data;

            InitializeComponent();
        }
        public RegistrationDTData Data { get; private set; }
        private async void bRetry_Click(object sender, RoutedEventArgs e)
        {
            switch (_retryMode)
            {
                case RetryMode.Register:
                    await _pageManager.Register(Data);
                    break;
                case RetryMode.UpdateRegister:
                    await _pageManager.UpdateRegister(Data);
                    break;
                case RetryMode.CancelRegister:
                    await _pageManager.CancelRegister(Data);
                    break;
                // Only Register, UpdateRegister and CancelRegister are handled. Any other mode
                // throws instead of retrying.
                default:
                    throw new Exception("unknown rety mode.");
            }
        }
    }
}
