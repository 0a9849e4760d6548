/*
 * On load, checks authorization and that the declaration has already been saved, updates its
 * local-changed-only flag, then runs the save-time sync. It records Success, or logs the exception
 * and lets the sync service map it to a result state. The window closes in every case.
 */
using BrokerDataClasses;
using Core;
using BrokerDataClasses.DocSync;
using Broker.DocCloud;
using Broker.Services;
using STS.Info;
using System;
using System.Windows;

namespace Broker.DocSync
{
    using GTD = BrokerDataClasses.GTD;

    public partial class DeclarationSyncOverSaveWindow
    {
        private readonly DeclarationSyncService _syncService;
        private readonly bool _isNeedSave;
        private readonly GTD _gtd;
        private readonly DeclarationSyncContext _context;

        public DeclarationSyncOverSaveWindow(GTD gtd, DeclarationSyncContext context, bool isNeedSave)
        {
            InitializeComponent();
            _gtd = gtd;
            _context = context;
            _isNeedSave = isNeedSave;
            _syncService = new DeclarationSyncService(this);
        }

        public DeclarationSyncResultState ResultState { get; private set; }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!AppData.IsAuthorized)
                    throw new Exception("Пользователь не авторизован.");

                // Sync needs a stored declaration, so a new, unsaved one fails here and goes
                // through the catch path.
                if (_gtd.IsNew)
                    throw new InvalidOperationException("ДТ должна быть сохранена");

                bool isLocalChangedOnly = await _gtd.GetIsLocalChangedOnly();
                // The flag is only written when it is currently false: false with _isNeedSave true
                // becomes true, while a flag that is already true is left alone.
                if (!isLocalChangedOnly)
                    await _gtd.SetIsLocalChangedOnlyAsync(_isNeedSave);

                await _syncService.SyncOverSave(_gtd, _context);

                ResultState = DeclarationSyncResultState.Success;
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().LogException(ex);
                // With no exception the state is Success; otherwise the service classifies the
                // exception into a result state.
                ResultState = _syncService.EvaluateSyncResult(ex);
            }
            finally
            {
                Close();
            }
        }
    }
}
