/*
 * Handles main-window ribbon commands for free-warehouse reporting and sending, sharing a
 * declaration, moving a declaration to format resolution 2, exporting the resolution-2 electronic
 * copy, and showing sync status. Resolution changes go through SetResolution, which stores
 * fData.Resolution, recalculates and relinks loaded data, refreshes buttons and, last of all,
 * reopens the DTS-1 tab if its control no longer fits the resolution. Conversion either transforms
 * a new declaration in place or saves it and creates a copy inside ambient slots that carry the
 * target resolution. After conversion, the DTS is checked against the declaration date and
 * recreated if the user agrees. BeginSync and EndSync share SyncInfo, and LastCompletedSync
 * survives failed syncs so the status can still show the last good time.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using Microsoft.Win32;
using BrokerDataClasses;
using static BrokerDataClasses.Bootstrap;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.Dialogs;



using Core;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;

using CommonLib;
using CommonLib.Notifications;
using STS.Info;
using Broker.Services;
using BrokerDataClasses.DocSync;


using Sector.Core;

using Stat.Client;
using Stat.Contract;

namespace Broker
{
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, BrokerDataClasses.IOpenDocuments
    {
        private async void bReportFreeStoreGTM_ItemClick(object sender, ItemClickEventArgs e)
        {
            // With no open declaration nothing happens; any Status other than 2 triggers a full
            // save before the file dialog opens.
            if (fData == null)
                return;
            if (fData != null && fData.Status != 2)
            {
                bSaveAll_ItemClick(null, null);
            }
            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "Отчет для свободного склада (.cc)|*.cc",
                DefaultExt = ".cc",
                Title = "Отчет для свободного склада - укажите имя файла куда сохранить отчет",
                FileName = "Отчет для Свободного склада " + fData.GetNumID()
            };

            // ShowDialog returns a nullable bool, and only an explicit true continues; a cancelled
            // or closed dialog produces no report and no metric.
            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                CommonLib.Services.Metrics.Inc("dt_tools_report_free_store_gtm");

                // The success message appears only after the awaited file write completes.
                await fData.SaveFreeStoreFile(dlg.FileName);

                MessageBox.Show("Отчет сформирован", "Отчет для Свободного склада", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void BSEND_DT_FreeStore_OnItemClick(object sender, ItemClickEventArgs e)
        {
            CommonLib.Services.Metrics.Inc("dt_tools_send_dt_free_store");
            // Opens the shared send window in FreeStore mode.
            OpenSendDT_win(SendDT_toServer_win.SendTypeEnum.FreeStore);
        }

        private void bShare_ItemClick(object sender, ItemClickEventArgs e)
        {
            CommonLib.Services.Metrics.Inc("dt_tools_share");

            // The declaration and each open auxiliary document (DTS, KDT, PGC) are saved before
            // the share window opens, so the shared data matches the current edits.
            SaveWithoutMessages();
            if (fDTS != null || fDTS2 != null)
            {
                // Only the DTS-1 instance in fDTS has its XML properties rebuilt through the cast;
                // fDTS2 goes straight to SaveDTS.
                if (fDTS != null)
                {
                    ((BrokerDataClasses.DTS.DTS1)fDTS).BuilXmlProperties();
                    ((BrokerDataClasses.DTS.DTS1)fDTS).isNeedSave();
                }
                SaveDTS(false);
                GC.Collect();
            }

            if (fKdtkts != null)
            {
                fKdtkts.BuildXmlProperties();
                fKdtkts.IsNeedSave();
                SaveKDT(false);
                GC.Collect();
            }
            if (fPGC != null)
            {
                fPGC.BuildXmlProperties();
                fPGC.IsNeedSave();
                SavePGC(false);
                GC.Collect();
            }

            // The window's events drive the sync indicator: start maps to BeginSync, completion to
            // Success, and failure is logged and turned into a result state by
            // _syncService.EvaluateSyncResult.
            var win = new ShareWindow {Owner = this};
            win.SyncBegan += (s, e2) => BeginSync();
            win.SyncCompleted += (s, e2) => EndSync(DeclarationSyncResultState.Success);
            win.SyncFailed += (s, e2) =>
            {
                var ex = e2.GetException();
                LoggerFactory.GetLogger().LogException(ex);
                EndSync(_syncService.EvaluateSyncResult(ex));
            };

            // Sharing starts with the declaration and its sync context before the modal
            // ShowDialog, which blocks until the window closes.
            win.ShareGTD(fData, GetDeclarationSyncContext());
            win.ShowDialog();
        }

        private void UpdateLastSaveInfo()
        {
            if (!AppData.IsAuthorized)
                return;

            // Local time in HH:mm form, for example 14:05.
            blastSaveInfo.Content = $"Синхронизировано в {DateTime.Now:HH:mm}";

            if (!blastSaveInfo.IsVisible)
                blastSaveInfo.IsVisible = true;
        }

        public void SetResolution(int resolution)
        {
            if (fData != null)
            {
                // The new value is stored first because the G31 recalculation, relinking and DTS-1
                // tab check all read it.
                fData.Resolution = resolution;
                if (fData.IsLoaded)
                {
                    // G31 strings are not recalculated while data is still loading; relinking
                    // still runs.
                    if (!fData.IsDataLoading)
                        fData.RecalcG31StringsForResolution();
                    ReLinkGTD();
                }
                RefreshStateButtons();
                GTDService.TransformDts2Graph8CompatibilityFields(fDTS2);

                // Runs last because it compares the DTS-1 control against the resolution that has
                // just been set.
                ReopenDts1TabIfNeeded();
            }
        }

        /// <summary>
        /// Создаёт копию декларации с временно выбранной редакцией формата (контекст `Core.Ambient.Slot`),
        /// а затем переключает текущую копию в выбранную редакцию через <see cref="SetResolution"/>.
        /// </summary>
        private void ExecuteCopyWithSelectedResolution(Guid sourceId, DtResolution targetResolution)
        {
            // The slot covers only CreateCopy and is disposed before SetResolution applies the
            // same resolution to the current data.
            using (Ambient.Slot<DtResolution>.Begin(targetResolution))
            {
                CreateCopy(sourceId);
            }
            SetResolution((int)targetResolution);
            // Must follow SetResolution because it acts only when Resolution is already V2; a V1
            // target leaves G44 untouched.
            AutoFillG44DocPriznacIfNeeded();
        }

        private void ReopenDts1TabIfNeeded()
        {
            if (Tabs == null || fDTS == null)
                return;

            // Если контрол вкладки ДТС-1 не соответствует редакции декларации,
            // откроем вкладку ДТС-1 заново.
            var dts1Tab = Tabs.Items.OfType<DXTabItem>()
                .FirstOrDefault(p => (p.Tag as PageInfo)?.Type == PageInfo.PageType.DTS1);
            // No open DTS-1 tab means there is nothing to reopen.
            if (dts1Tab == null)
                return;

            var pageInfo = dts1Tab.Tag as PageInfo;
            var currentControlType = pageInfo?.LayerManager?.ActiveLayer?.GetType();
            // With no declaration, V1 is used as the resolution for the compatibility check.
            if (IsDts1ControlTypeCompatible(currentControlType, fData?.Resolution ?? (int)BrokerDataClasses.DtResolution.V1))
                return;

            // The selected tab is captured before OpenDTS1 so it can be selected again afterwards.
            var sel = Tabs.SelectedItem as DXTabItem;
            var selPageType = (sel?.Tag as PageInfo)?.Type;

            OpenDTS1();

            // Возвращаем фокус на прежнюю выбранную вкладку, если она всё ещё существует.
            if (selPageType != PageInfo.PageType.DTS1 && sel != null && Tabs.Items.Contains(sel))
            {
                Tabs.SelectedItem = sel;
                // The page scale is reapplied to the restored tab.
                SetPageScale(sel);
            }
        }

        private PageInfo.PageType? GetCurrentDtsPageType()
        {
            // DTS-1 takes precedence when both DTS documents are open.
            if (fDTS != null)
                return PageInfo.PageType.DTS1;
            if (fDTS2 != null)
                return PageInfo.PageType.DTS2Main;
            return null;
        }

        private bool IsDtsDateMismatch(PageInfo.PageType dtsPageType)
        {
            if (fData == null)
                return false;

            // Only date parts are compared, so 10 March 09:00 and 10 March 18:00 count as equal.
            var targetDate = fData.gA.Date.Date;
            if (dtsPageType == PageInfo.PageType.DTS1 && fDTS is BrokerDataClasses.DTS.DTS1 dts1)
                return dts1.DateCalculate.Date != targetDate;

            if (dtsPageType == PageInfo.PageType.DTS2Main && fDTS2 != null)
                return fDTS2.DateCalculate.Date != targetDate;

            // Returns false when the page type does not match the open document, for example DTS1
            // requested but fDTS is not a DTS1.
            return false;
        }

        private bool ConfirmRecreateInvalidDts()
        {
            var dialogService = BrokerDataClasses.Bootstrap.Container.Resolve<BrokerDataClasses.Service.Dialogs.IDialogService>();
            // The registered dialog service is preferred; the MessageBox fallback counts only OK
            // as confirmation.
            if (dialogService != null)
            {
                return dialogService.Confirm(
                    "Внимание!",
                    "ДТС является не действительной, т.к. взаимосвязанные поля ДТ изменены.\r\nДТС будет создана заново?",
                    false);
            }

            return MessageBox.Show(
                this,
                "ДТС является не действительной, т.к. взаимосвязанные поля ДТ изменены.\r\nДТС будет создана заново?",
                "Внимание!",
                MessageBoxButton.OKCancel,
                MessageBoxImage.Question) == MessageBoxResult.OK;
        }

        private async Task EnsureDtsValidityAfterResolution2DateChangeAsync(bool isDtDateChangedToToday)
        {
            // Nothing is checked unless the caller reports that the declaration date changed.
            if (!isDtDateChangedToToday)
                return;

            var dtsPageType = GetCurrentDtsPageType();
            if (dtsPageType == null)
                return;

            // A DTS is treated as invalid on a date mismatch or a failed IsDTSValid check;
            // recreation happens only after the user confirms.
            var hasInvalidDts = IsDtsDateMismatch(dtsPageType.Value) || !IsDTSValid(dtsPageType.Value);
            if (!hasInvalidDts)
                return;

            var result = ConfirmRecreateInvalidDts();
            if (!result)
                return;

            await RecreateDTSAsync(dtsPageType.Value);
        }


        /// <summary>
        /// Вызывать после изменения resolution на 2.
        /// </summary>
        public void AutoFillG44DocPriznacIfNeeded()
        {
            // Expects fData to be set; the setting flag and resolution V2 are both required.
            if (AppData.Properties.DTProperty.AutofillG44DocPriznacByZeroEnabled && fData.Resolution == (int)DtResolution.V2)
            {
                var autoFillDocFeatureService = new BrokerDataClasses.R2.Utility.AutoFillDocFeatureService(fData, null);
                var actions = autoFillDocFeatureService.GetSetDocFeatureActions(1);
                foreach (var action in actions)
                {
                    action.Invoke();
                }

                // пересчитаем значения у всех графов 44.
                foreach (var goody in fData.ListGoodys)
                {
                    goody.g44.ReCalcStringValue();
                }

                foreach (var goody in fData.Goodys)
                {
                    goody.g44.ReCalcStringValue();
                }
            }
        }

        private void CloseLayers(){
            // Goods tabs are handled before the main tab, and each matching tab is selected before
            // its layers are closed.
            foreach (DXTabItem tab in Tabs?.Items)
            {
                if ((tab.Tag as PageInfo)?.Type == PageInfo.PageType.GTDGoodys)
                {
                    Tabs.SelectedItem = tab;
                    var page = (tab.Tag as PageInfo)?.UC as GTD.GTDGoods;
                    page.LayerManager.CloseAll();
                }
            }
            
            foreach (DXTabItem tab in Tabs?.Items)
            {
                if ((tab.Tag as PageInfo)?.Type == PageInfo.PageType.GTDMain)
                {
                    Tabs.SelectedItem = tab;
                    // Pending UI messages are processed after selecting the main tab and before
                    // its layers are closed.
                    DoEvents();
                    var page = (tab.Tag as PageInfo)?.UC as GTDMain;
                    page.LayerManager.CloseAll();
                }
            }
        }

        private async void bConvertToResolution2_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Cleared on entry and again in finally, so a value left from an earlier run is never
            // read by the check that follows the copy.
            fPendingDtsValidityCheckAfterResolution2DateChange = false;
            if (fData == null)
            {
                BrokerDataClasses.Bootstrap.Container.Resolve<BrokerDataClasses.Service.Dialogs.IDialogService>()
                    .ShowCustomInfoMessage("Действие невозможно!",
                        "Для выполнения действия необходимо сначала открыть декларацию",
                        BrokerDataClasses.Service.Dialogs.DialogIcon.Warning);
                return;
            }

            // A declaration already at V2 is not converted again.
            if (fData.Resolution == (int)BrokerDataClasses.DtResolution.V2)
            {
                BrokerDataClasses.Bootstrap.Container.Resolve<BrokerDataClasses.Service.Dialogs.IDialogService>()
                    .ShowCustomInfoMessage("Действие невозможно!",
                        "Ваша декларация уже в новом формате XML НИП «КЕДЕН»",
                        BrokerDataClasses.Service.Dialogs.DialogIcon.Success);
                return;
            }

            // New declarations are converted in place; saved ones keep the original and get a
            // converted copy.
            if (fData.IsNew)
            {
                var result = BrokerDataClasses.Bootstrap.Container.Resolve<BrokerDataClasses.Service.Dialogs.IDialogService>()
                    .Confirm("Преобразование файла",
                        "Текущая декларация будет преобразована в новый формат XML ИС «КЕДЕН». Продолжить?",
                        false);
                if (!result)
                    return;
                // The resolution is switched and the GTD layers closed before
                // TransformDataResolution2 runs.
                SetResolution(2);
                CloseLayers();
                // The header date is captured before the transform, so a date change caused by the
                // transform triggers the DTS validity check.
                var oldAGDate = fData.gA.Date.Date;
                GTDService.TransformDataResolution2(fData);
                await EnsureDtsValidityAfterResolution2DateChangeAsync(oldAGDate != fData.gA.Date.Date);
                SetAutoFillDocFeatures();
                CommonLib.Services.Metrics.Inc("dt_transform_to_r2");
            }
            else
            {
                var result = BrokerDataClasses.Bootstrap.Container.Resolve<BrokerDataClasses.Service.Dialogs.IDialogService>()
                    .Confirm("Преобразование файла",
                        "Будет создана копия декларации в новом формате XML ИС «КЕДЕН». Создать?",
                        false);
                if (!result)
                    return;

                try
                {
                    // The original is saved, with copies, before the converted copy is created
                    // from its ID.
                    SaveGTD(makeCopies: true, saveCopyInFolder: true);
                    // A personalized data view is used when a remote user is set.
                    GTDDataShow ds = AppData.RemoteUser == null
                        ? new GTDDataShow(this)
                        : new GTDDataShowPersonalize(this);
                    // Dispatcher.Invoke with an async lambda returns that lambda's Task, which is
                    // awaited, so both slots stay open until CreateCopyAsync finishes.
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        // Копия создаётся сразу в редакции V2.
                        using (Ambient.Slot<DtResolution>.Begin(DtResolution.V2))
                        using (Ambient.Slot<Resolution2ConversionCopyMarker>.Begin(Resolution2ConversionCopyMarker.Enabled))
                        {
                            await ds?.CreateCopyAsync(fData.ID);
                        }
                    });

                    // The copy path relies on the pending flag instead of comparing dates, because
                    // the copy, not fData, is what changes.
                    await EnsureDtsValidityAfterResolution2DateChangeAsync(fPendingDtsValidityCheckAfterResolution2DateChange);

                    SetAutoFillDocFeatures();
                    CommonLib.Services.Metrics.Inc("dt_transform_to_r2");
                }
                finally
                {
                    // The flag is reset and buttons refreshed even if saving or copying throws.
                    fPendingDtsValidityCheckAfterResolution2DateChange = false;
                    RefreshStateButtons();
                }
            }
        }

        private void bbExportELResolution2_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (fData == null)
            {
                BrokerDataClasses.Bootstrap.Container.Resolve<BrokerDataClasses.Service.Dialogs.IDialogService>()
                    .ShowCustomInfoMessage("Действие невозможно!",
                        "Для выполнения действия необходимо сначала открыть декларацию",
                        BrokerDataClasses.Service.Dialogs.DialogIcon.Warning);
                return;
            }
            // Export requires resolution V2; other resolutions get a warning.
            if (fData.Resolution != (int)BrokerDataClasses.DtResolution.V2)
            {
                BrokerDataClasses.Bootstrap.Container.Resolve<BrokerDataClasses.Service.Dialogs.IDialogService>()
                    .ShowCustomInfoMessage("Действие невозможно!",
                        "Декларация создана по другому формату, чем требуется для выгрузки в XML НИП «КЕДЕН»\r\n\r\nВы можете изменить формат на вкладке АСТАНА-1",
                        BrokerDataClasses.Service.Dialogs.DialogIcon.Warning);
                return;
            }

            var isSaveToCustomLocation = true;
            // With a cloud-enabled key and an editable declaration, the user chooses between the
            // check action and the export; both run under the (true, V2) slot.
            if(AppData.ActiveKey!=null && AppData.ActiveKey.IsAllowCloud && !fData.IsReadOnly){
                var dlg = new ElCopyExportWindow(()=>
                    { 
                        using (Ambient.Slot<(bool, DtResolution)>.Begin((true, DtResolution.V2)))
                        {
                            // The flag is passed as the sender argument of the click handler.
                            bFLK_ItemClick(isSaveToCustomLocation, null);
                        }
                    },
                    () =>
                    {
                        using (Ambient.Slot<(bool, DtResolution)>.Begin((true, DtResolution.V2)))
                        {
                            ExportEl_r2(isSaveToCustomLocation, false);
                        }
                    })
                    {
                        Owner = this
                    };
                dlg.ShowDialog();
            }else
                ExportEl_r2(isSaveToCustomLocation, !fData.IsReadOnly);
        }

        private void InitSyncInfo()
        {
            SyncInfo.IsBlinking = false;
            SyncInfo.IsVisible = false;
            // MinValue marks that no sync has completed yet; EndSync uses it to pick the failure
            // text.
            SyncInfo.LastCompletedSync = DateTime.MinValue;
        }

        private void BeginSync()
        {
            if (!AppData.IsAuthorized) return;
            SyncInfo.StatusText = "Синхронизация...";
            SyncInfo.IconSource = "pack://application:,,,/Broker;component/Images/doc-sync-inprogress.svg";
            SyncInfo.IsBlinking = true;
            SyncInfo.IsVisible = true;
        }

        private void EndSync(DeclarationSyncResultState resultState)
        {
            if (!AppData.IsAuthorized) return;
            SyncInfo.IsBlinking = false;
            // Only a successful sync updates LastCompletedSync, so later failures still show the
            // last good time.
            if (resultState == DeclarationSyncResultState.Success)
            {
                SyncInfo.LastCompletedSync = DateTime.Now;
                SyncInfo.StatusText = $"Синхронизировано в {SyncInfo.LastCompletedSync:HH:mm}";
                SyncInfo.IconSource = "pack://application:,,,/Broker;component/Images/docstate-uptodate.svg";
                return;
            }

            // For example, a first sync that fails shows the failure text, while a failure after a
            // success at 14:05 still shows 14:05 alongside the error icon.
            if (SyncInfo.LastCompletedSync == DateTime.MinValue)
                SyncInfo.StatusText = "Синхронизация не удалась";
            else
                SyncInfo.StatusText = $"Синхронизировано в {SyncInfo.LastCompletedSync:HH:mm}";

            // PartialSuccess gets the warning icon and every other non-success state gets the
            // error icon.
            if (resultState == DeclarationSyncResultState.PartialSuccess)
                SyncInfo.IconSource = "pack://application:,,,/Broker;component/Images/warning.svg";
            else
                SyncInfo.IconSource = "pack://application:,,,/Broker;component/Images/error.svg";
        }
    }
}
