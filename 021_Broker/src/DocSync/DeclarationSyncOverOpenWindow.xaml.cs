/*
 * On load, runs the open-time sync for one declaration and exposes whether opening should be
 * cancelled and which declaration id to use, then closes.
 */
using BrokerDataClasses;
using BrokerDataClasses.DocSync;
using Broker.DocCloud;
using Broker.Services;
using STS.Info;
using System;
using System.Windows;

namespace Broker.DocSync
{
    public partial class DeclarationSyncOverOpenWindow
    {
        private readonly Guid _declarationId;
        private readonly DeclarationSyncService _syncService;

        public DeclarationSyncOverOpenWindow(Guid declarationId)
        {
            InitializeComponent();
            _declarationId = declarationId;
            _syncService = new DeclarationSyncService(this);
        }

        public bool CancelOpening { get; private set; }

        public Guid DeclarationIdToUse { get; private set; }

        /// <summary>
        /// Every exception is shown in a message box instead of escaping the async void handler; on
        /// failure CancelOpening stays false and DeclarationIdToUse stays Guid.Empty.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!AppData.IsAuthorized)
                    throw new Exception("Пользователь не авторизован.");

                DeclarationSyncOverOpenResult syncResult = await _syncService.SyncOverOpen(_declarationId);
                CancelOpening = syncResult.CancelOpening;
                DeclarationIdToUse = syncResult.DeclarationIdToUse;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Closing in finally ends the dialog whatever the outcome, so the caller's
                // ShowDialog returns.
                Close();
            }
        }
    }
}
