/*
 * Opens a declaration file together with the documents stored alongside it, keeps the
 * currency-rate windows pointed at the document of the selected tab, saves every open document,
 * opens the versions history dialog, and on window load restores ribbon toolbar settings and
 * offers recovery from autosave files. The window fields fData, fDTS, fDTS2, fKTS, fKDT, fKdtkts
 * and fPGC, with their autosavers, are shared by all of these handlers. The declaration in fData
 * is loaded first in both the open and the restore paths, because the other documents take its
 * currency list or data, or are matched to it by ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonLib;
using CommonLib.Notifications;
using CommonLib.Services;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.Printing;
using System.Windows.Threading;
using Core;
using BrokerDataClasses;
using AutoSaveManager = BrokerDataClasses.AppData.AutoSaveManager;
using BrokerDataClasses.DocSync;
using Broker.DocCloud;
using Broker.Services;
using BrokerDataClasses.DTS;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using Sector.Core;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, IOpenDocuments
    {
        /// <summary>
        /// Handles both the plain open command and the restore command. The restore command is
        /// recognised by the bar item name "bRestore". It differs only in the folder the dialog
        /// starts in and in the metric counted.
        /// </summary>
        private void bOpenFromFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Any status other than Success ends the handler before the dialog is shown. On
            // success, initResult.Resolution.Value is used below while the declaration loads.
            var initResult = BrokerDataClasses.Service.DocumentCreationWorkflow.CreateDeclaration();
            if (initResult.Status != BrokerDataClasses.Service.DocumentCreationStatus.Success) return;
            SaveFocusedElement();

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // For restore, the dialog starts in the configured reserve-copy folder instead of its
            // default folder.
            if ((sender is BarItem) && ((sender as BarItem).BarItemName == "bRestore")) dlg.InitialDirectory = AppData.Properties.SaveProperty.PathToReservCopy;

            dlg.Filter = "*.xd3|*.xd3";
            bool? result = dlg.ShowDialog();

            //загрузка xd3 файла
            if (result == true)
            {
                // The filter lists only .xd3 files, but a typed name can still end in ".se1". Such
                // a file is refused with a hint to use the import command instead.
                if (dlg.FileName.Substring(dlg.FileName.Length - 4) == ".se1")
                {
                    MessageBox.Show("Для затягивания спецификации из Sector-ВЭД+, создайте новую декларацию:\nперейдите в меню «Сервис» и выполните команду «Затянуть файл из Sector-ВЭД+».");
                    return;
                }

                // The current declaration goes through SaveGTD first. A Cancel result returns at
                // once, so neither the tab reset nor the button refresh at the end of the method
                // runs.
                if (SaveGTD(true, true) == MessageBoxResult.Cancel) return;
                if ((sender is BarItem) && ((sender as BarItem).BarItemName == "bRestore"))
                    CommonLib.Services.Metrics.Inc("dt_tools_restore");
                else
                    CommonLib.Services.Metrics.Inc("dt_tools_open_from_file");

                FileService file = new FileService();
                file.LoadFile(dlg.FileName);
                IsLardgeDocument = file.IsLargeFile;
                // The resolution slot only covers the declaration load. It is disposed before the
                // DTS, KTS, KDT and PGC parts are read.
                using (Ambient.Slot<DtResolution>.Begin(initResult.Resolution.Value))
                {
                    LoadGTDFromFile(file.doc, file.IsLargeFile);
                }
                // The DTS part is only read when the file version is "2", "3" or "4". Files of
                // other versions skip it even if HasDTS is true. The KTS, KDT and PGC checks below
                // do not depend on the version.
                if (file.Version == "2" || file.Version == "3" || file.Version == "4")
                {
                    if (file.HasDTS)
                    {
                        // Form 1 gets references, customs value from fData, an autosaver and
                        // linked saving handlers before its forms open. Form 2 only gets fData as
                        // its DT and opens its forms, without an autosaver here.
                        if (file.IsDTSForm1)
                        {
                            fDTS = file.GetDTS1(this);
                            SetReferenceDTS();
                            ((DTS1)fDTS).AssignCustomsValue(fData); // дополняю ДТС данными из ДТ (если загружена после ДТС)
                            fDTSAutoSaver.Start(fDTS);
                            DoLinkSavingHandlers(fDTS);

                            OpenDTS1();
                            OpenDTS3();
                        }
                        else
                        {
                            fDTS2 = file.GetDTS2();
                            fDTS2.DT = fData; //дополняем данными из ДТ
                            OpenDTS2Forms();
                        }
                    }
                }

                if (file.HasKTS)
                {
                    // The KTS is built with the declaration's currency list, which is why fData
                    // must already be loaded.
                    fKTS = file.GetKTS(fData.CurrencyList, this);
                    // If the KTS has fewer goods than the declaration, it is not opened. The KDT
                    // and PGC parts of the file are still loaded.
                    if (fKTS.Goodys.Count < fData.Goodys.Count) fKTS = null;
                    else
                    {
                        SetReferenceKTS();
                        DoLinkSavingHandlers(fKTS);
                        fKTSAutoSaver.Start(fKTS);


                        OpenKTSMain();
                        // The goods tab opens only for more than one good, and the list-goods tab
                        // only when the list is not empty. For example, one good with an empty
                        // list shows just the main and table forms.
                        if (fKTS.Goodys.Count > 1)
                        {
                            OpenKTSGoody(false);
                        }
                        if (fKTS.ListGoodys.Count > 0)
                        {
                            OpenKTSListGoodys();
                        }
                        OpenKTSTabelFromWin();
                    }
                }

                if (file.HasKDT)
                {
                    // A KDT part is opened either as a combined KDTKTS or as a plain KDT. Only the
                    // plain KDT gets DoLinkSavingHandlers, and it sets references before opening
                    // its form. The combined one sets references after its forms are open.
                    if (file.IsKDTKTS)
                    {
                        fKdtkts = file.GetKDTKTS(this);
                        fKDTKTSAutoSaver.Start(fKdtkts);

                        OpenKDTKTSMain();

                        if (fKdtkts.Goodys.Count > 1)
                        {
                            OpenKDTKTSGoody();
                        }
                        if (fKdtkts.ListGoodys.Count > 0)
                        {
                            OpenKDTKTSListGoodys();
                        }
                        OpenKDTKTSMain();

                        SetReferencesKDTKTS();
                    }
                    else
                    {
                        fKDT = file.GetKDT(this);
                        SetReferencesKDT();
                        DoLinkSavingHandlers(fKDT);

                        fKDTAutoSaver.Start(fKDT);

                        OpenKDTForm();
                    }
                }

                // PGC follows the same pattern as KDTKTS: an autosaver, then the main form, the
                // goods form for more than one good, the main form again, and references last.
                if (file.HasPGC)
                {
                    fPGC = file.GetPGC(this);
                    fPGCAutoSaver.Start(fPGC);

                    OpenPGCMain();

                    if (fPGC.Goodys.Count > 1)
                    {
                        OpenPGCGoody();
                    }
                    OpenPGCMain();

                    SetReferencesPGC();
                }

            }

            // Also reached when the file dialog is cancelled, so the first tab is selected and the
            // buttons are refreshed either way.
            Tabs.SelectedIndex = 0;
            RefreshStateButtons();
            // Forces a collection after a load that may have built large documents.
            GC.Collect();
        }

        /// <summary>
        /// Repoints the shared currency window and the currency-rate form at the document that owns
        /// the selected tab, chosen by the PageInfo type in the tab's Tag.
        /// </summary>
        private void Tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            // The date editor is hidden on every switch. Only the KDTKTS and default branches make
            // it visible again and bind it.
            if (frmFormViewCurrencyRate != null) frmFormViewCurrencyRate.DateEditor.Visibility = System.Windows.Visibility.Collapsed;

            RefreshStateButtons();
            UpdateSumInfo();

            DXTabItem tab = this.Tabs.SelectedItem as DXTabItem;

            // A tab whose Tag is not a PageInfo leaves both currency windows on their previous
            // document.
            PageInfo tabInfo = null;
            if (tab != null)
            {
                tabInfo = tab.Tag as PageInfo;
            }

            if (tabInfo != null)
            {
                switch (tabInfo.Type)
                {
                    case PageInfo.PageType.KTS:
                    case PageInfo.PageType.KTSGoody:
                    case PageInfo.PageType.KTSListGoodys:

                        // If the matching document field is null, the windows keep whatever
                        // document they showed before. For example, a KTS tab with fKTS null
                        // leaves them on the DT rates.
                        if (fKTS != null)
                        {
                            if (fCurrencyWindow != null)
                            {
                                fCurrencyWindow.DataSource = fKTS.CurrencyList.List;
                                fCurrencyWindow.Title = "Курсы валют (КТС)";
                                fCurrencyWindow.Document = fKTS;
                            }
                            if (frmFormViewCurrencyRate != null)
                            {
                                frmFormViewCurrencyRate.DataSource = fKTS.CurrencyList;
                                frmFormViewCurrencyRate.Title = "Курсы валют (КТС)";
                            }
                        }

                        break;

                    case PageInfo.PageType.KDT:
                    case PageInfo.PageType.KDTGoodys:
                    case PageInfo.PageType.KDTListGoodys:

                        if (fKDT != null)
                        {
                            if (fCurrencyWindow != null)
                            {
                                fCurrencyWindow.DataSource = fKDT.CurrencyList.List;
                                fCurrencyWindow.Title = "Курсы валют (КДТ)";
                                fCurrencyWindow.Document = fKDT;
                            }
                            if (frmFormViewCurrencyRate != null)
                            {
                                frmFormViewCurrencyRate.DataSource = fKDT.CurrencyList;
                                frmFormViewCurrencyRate.Title = "Курсы валют (КДТ)";
                            }
                        }

                        break;

                    case PageInfo.PageType.KDTKTSMain:
                    case PageInfo.PageType.KDTKTSGoodys:
                    case PageInfo.PageType.KDTKTSListGoodys:
                        if (fKdtkts != null)
                        {
                            if (fCurrencyWindow != null)
                            {
                                fCurrencyWindow.DataSource = fKdtkts.CurrencyList.List;
                                fCurrencyWindow.Title = "Курсы валют (КДТ)";
                                fCurrencyWindow.Document = fKdtkts;
                            }
                            if (frmFormViewCurrencyRate != null)
                            {
                                frmFormViewCurrencyRate.DataSource = fKdtkts.CurrencyList;
                                frmFormViewCurrencyRate.Title = "Курсы валют (КДТ)";
                                frmFormViewCurrencyRate.DateEditor.Visibility = System.Windows.Visibility.Visible;
                                // Setting the binding again on each switch replaces the previous
                                // binding. The editor therefore always edits CurrencyDate of the
                                // document currently shown, in both directions.
                                frmFormViewCurrencyRate.DateEditor.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("CurrencyDate")
                                {
                                    Source = fKdtkts,
                                    Mode = System.Windows.Data.BindingMode.TwoWay
                                });
                            }
                        }

                        break;

                    case PageInfo.PageType.PGC:
                    case PageInfo.PageType.PGCGoodys:
                    case PageInfo.PageType.PGCListGoodys:

                        if (fPGC != null)
                        {
                            if (fCurrencyWindow != null)
                            {
                                fCurrencyWindow.DataSource = fPGC.CurrencyList.List;
                                fCurrencyWindow.Title = "Курсы валют (расчет обеспечения)";
                                fCurrencyWindow.Document = fPGC;
                            }
                            if (frmFormViewCurrencyRate != null)
                            {
                                frmFormViewCurrencyRate.DataSource = fPGC.CurrencyList;
                                frmFormViewCurrencyRate.Title = "Курсы валют (расчет обеспечения)";
                            }
                        }

                        break;

                    case PageInfo.PageType.DTS2Main:
                    case PageInfo.PageType.DTS236:
                    case PageInfo.PageType.DTS46:
                    case PageInfo.PageType.DTS56:
                    case PageInfo.PageType.DTS61:
                        if (fDTS2 != null)
                        {
                            if (fCurrencyWindow != null)
                            {
                              fCurrencyWindow.DataSource = fDTS2.CurrencyList.List;
                              fCurrencyWindow.Title = "Курсы валют (ДТС)";
                              fCurrencyWindow.Document = fDTS2;
                            }
                            if (frmFormViewCurrencyRate != null)
                            {
                                frmFormViewCurrencyRate.DataSource = fDTS2.CurrencyList;
                                frmFormViewCurrencyRate.Title = "Курсы валют (ДТС)";
                            }
                        }

                        break;

                    // Page types not listed above, including the declaration's own tabs, fall back
                    // to fData and its date binding.
                    default:
                        if (fData != null)
                        {
                            if (fCurrencyWindow != null)
                            {
                                fCurrencyWindow.DataSource = fData.CurrencyList.List;
                                fCurrencyWindow.Title = "Курсы валют (ДТ)";
                                fCurrencyWindow.Document = fData;
                            }
                            if (frmFormViewCurrencyRate != null)
                            {
                                frmFormViewCurrencyRate.DataSource = fData.CurrencyList;
                                frmFormViewCurrencyRate.Title = "Курсы валют (ДТ)";
                                frmFormViewCurrencyRate.DateEditor.Visibility = System.Windows.Visibility.Visible;
                                frmFormViewCurrencyRate.DateEditor.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("CurrencyDate")
                                {
                                    Source = fData,
                                    Mode = System.Windows.Data.BindingMode.TwoWay
                                });
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Saves the open documents in a fixed order: DT, DTS, KDT, KDTKTS, PGC, KTS, then the
        /// cloud copy. Progress moves through 10, 20, 40, 60, 80 and 100.
        /// </summary>
        private void bSaveAll_ItemClick(object sender, ItemClickEventArgs e)
        {

            // Only a click on a button counts the metric. The versions history handler calls this
            // method with a null sender, so that call is not counted.
            if (sender is BarButtonItem) CommonLib.Services.Metrics.Inc("dt_tools_save_all");
            BeginProgressBar("Сохранение..");
            SaveFocusedElement();
            // Закрытие вкладки графического вывода нужно, чтобы DTS4 сохранялся корректно.
            // Если закрывать вкладку при работе с DTS4, то возникают NullReferenceException.
            // Возможно, проблема в том, что при закрытии вкладки не происходит сохранения последних выделенных блоков.
            // Чтобы не усугублять эту проблему, закрываем графическую вкладку в последнюю очередь.
            CloseGraphs();

            //ДТ
            DoProgressBar(10, "Сохранение ДТ");
            // The declaration is not saved while its status is SignaturePart_1. If SaveGTD throws,
            // the progress bar is closed and the exception is rethrown, so none of the later
            // documents are saved.
            if (fData != null && fData.Status != (int)DocState.SignaturePart_1)
            {
                try
                {
                    SaveGTD(false, false);
                }
                catch
                {
                    EndProgressBar();
                    throw;
                }
                GC.Collect();
            }

            DoProgressBar(20);

            // DTS1 rebuilds its XML properties and runs isNeedSave before SaveDTS. A form-2 DTS
            // goes to SaveDTS without those calls.
            if (fDTS != null || fDTS2 != null)
            {
                DoProgressBar(21, "Сохранение ДТС");
                //ДТС 
                if (fDTS != null)
                {
                    ((DTS1)fDTS).BuilXmlProperties();
                    ((DTS1)fDTS).isNeedSave();
                }
                SaveDTS(false);
                GC.Collect();
            }
            DoProgressBar(40);

            if (fKDT != null)
            {
                DoProgressBar(41, "Сохранение КДТ");
                // The XML properties are built before IsNeedSave and the save call. The same three
                // steps repeat for KDTKTS and PGC.
                fKDT.BuildXmlProperties();
                fKDT.IsNeedSave();
                SaveKDT(false);
                GC.Collect();
            }
            DoProgressBar(60);

            if (fKdtkts != null)
            {
                DoProgressBar(61, "Сохранение КДТ.");
                fKdtkts.BuildXmlProperties();
                fKdtkts.IsNeedSave();
                // The combined KDTKTS is also written through SaveKDT.
                SaveKDT(false);
                GC.Collect();
            }

            // PGC has no progress message of its own. It is saved inside the 60–80 step band.
            if (fPGC != null)
            {
                fPGC.BuildXmlProperties();
                fPGC.IsNeedSave();
                SavePGC(false);
                GC.Collect();
            }
            DoProgressBar(80);

            if (fKTS != null)
            {
                DoProgressBar(81, "Сохранение КТС");
                // The KTS takes the declaration's ID as OwnerID before saving. It is saved
                // directly, and its autosave data is cleared here, unlike the other documents.
                if (fData != null) fKTS.OwnerID = fData.ID;
                fKTS.BuilXmlProperties();
                fKTS.isNeedSave();
                fKTS.Save();
                fKTSAutoSaver.ClearAutoSaveData();
            }

            // The cloud copy is sent after every local save has finished.
            SaveGTDToCloud();

            DoProgressBar(100);
            RefreshStateButtons();
            EndProgressBar();
        }

        /// <summary>
        /// A new, unsaved declaration must be saved before the dialog opens. OK runs the full
        /// save-all, and a save error is shown and stops the command. Cancel stops it without a
        /// message.
        /// </summary>
        private async void bVersionsHistory_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (fData != null && fData.IsNew)
            {
                var result = MessageBox.Show(this, "Перед выполнением действия необходимо сначала сохранить документ. Сохранить документ?", "Внимание!",
                         MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                    try
                    {
                        bSaveAll_ItemClick(null, null);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "Во время сохранения нового документа произошла ошибка.\r\n" + ex.Message, "Ошибка",
                               MessageBoxButton.OKCancel, MessageBoxImage.Error);
                        return;
                    }
                else
                    return;
            }
            // Read once, so the dialog and the animation stop below see the same answer.
            var shouldShowOnboarding = ShouldShowVersionsHistoryOnboarding();
            var dialog = new VersionsHistoryWindow(fData, GetDeclarationSyncContext(), shouldShowOnboarding)
            {
                Owner = this,
                ShowInTaskbar = false
            };

            dialog.OnboardingCompleted += (s1, e1) =>
            {
                MarkVersionsHistoryOnboardingPassed();
            };

            // Branching to a stored version reloads the declaration, passing which attached
            // documents exist. Errors are logged and shown to the user, not rethrown into the
            // dialog.
            dialog.DeclarationVersionBranched += (s1, e1) =>
            {
                try
                {
                    ReloadGTD(e1.DTSExists, e1.KDTExists, e1.PGCExists);
                }
                catch (Exception ex)
                {
                    STS.Info.LoggerFactory.GetLogger().LogException(ex);
                    SendErrorWindow.ShowError("Не удалось открыть восстановленную версию декларации", ex, this);
                }
            };

            dialog.SyncBegan += (s1, e1) =>
            {
                BeginSync();
            };

            dialog.SyncCompleted += (s1, e1) =>
            {
                EndSync(DeclarationSyncResultState.Success);
            };

            // The sync service turns the exception into a result state, so a server that could not
            // be reached can end differently from a failed sync.
            dialog.SyncFailed += (s1, e1) =>
            {
                // Смотрим дозвонились ли мы до сервера синхронизации.
                var ex = e1.GetException();
                var state = _syncService.EvaluateSyncResult(ex);
                EndSync(state);
            };

            try
            {
                // The overlay covers the window while the modal dialog is open.
                brdOverlay.Visibility = Visibility.Visible;
                if (shouldShowOnboarding)
                {
                    StopVersionsHistoryOnboardingAnimation();
                }

                // Awaiting an empty action at Render priority lets the overlay and the stopped
                // animation be drawn before ShowDialog blocks the UI thread.
                await Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Render);

                dialog.ShowDialog();
            }
            finally
            {
                brdOverlay.Visibility = Visibility.Collapsed;
                UpdateVersionsHistoryOnboardingAnimation();
            }
        }

        private void DXRibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A ribbon_dt_settings.xml file next to the application is applied once. The
                // layout is deserialized, the G40 check item is added to its group, and the file
                // is deleted. Without the file, the quick access toolbar is rebuilt from saved
                // names.
                if (File.Exists(appPath + @"\ribbon_dt_settings.xml"))
                {
                    DXSerializer.Deserialize(this, appPath + @"\ribbon_dt_settings.xml", "Sector_dt", null);
                    Group_ChecksRib.ItemLinks.Add(ribbonControl1.Manager.Items.FirstOrDefault(s => s.Name == "bGoods_TNVED_G40_Check"));
                    File.Delete(appPath + @"\ribbon_dt_settings.xml");
                }
                else
                {
                    // Names are separated by ';' and empty entries are skipped. For
                    // "bSave;;bPrint", only bSave and bPrint are looked up. Each is added only if
                    // the toolbar lacks it and the manager has an item with that name.
                    foreach (string name in AppData.Properties.InterfaceProperty.Toolbar_items.Split(';').Where(s => !string.IsNullOrEmpty(s)))
                    {
                        
                        BarItemLinkBase itemlink = ribbonControl1.ToolbarItemLinks.FirstOrDefault(s => s is BarItemLink && (s as BarItemLink).BarItemName == name);
                        if (itemlink == null)
                        {
                            BarItem item = ribbonControl1.Manager.Items.FirstOrDefault(s => s.BarItemName == name);
                            if (item != null) ribbonControl1.ToolbarItemLinks.Add(item);
                        }
                    }
                }

            }
            catch (Exception)
            { }


            ribbonControl1.AllowKeyTips = AppData.Properties.InterfaceProperty.SHOWALTTIP;

            // A file passed from GTM is opened instead of offering recovery. The method returns
            // before AutoSaveManager.Clear.
            if (!string.IsNullOrEmpty(fileFromGTM))
            {
                OpenFileFromGTM(fileFromGTM);
                return;
            }

            // With no declaration autosave, the other autosave files are not examined and Clear is
            // not reached.
            if (!AutoSaveManager.GTD.AutoSaveExist()) return;

            // If the user declines recovery, control goes straight to AutoSaveManager.Clear.
            RestoreWindow window = new RestoreWindow() { Owner = this };
            bool? result = window.ShowDialog();

            if (result == true) // Восстановление декларации
            {
                // The declaration is restored first because each attached autosave is accepted
                // only if its OwnerID_forxml equals fData.ID. A mismatching autosave is not
                // opened, and its file is not deleted by this method.
                RestoreGTDFromFile(AutoSaveManager.GTD.AutoSaveFile, true);
                AutoSaveManager.GTD.AutoSaveDelete();

                if (AutoSaveManager.KDTKTS.AutoSaveExist()) // КДТ-копия
                {
                    BrokerDataClasses.KDTKTS.KDTKTS restKTSCopy = new BrokerDataClasses.KDTKTS.KDTKTS(null, 0, this);
                    restKTSCopy.LoadFromFile(AutoSaveManager.KDTKTS.AutoSaveFile);
                    if (fData.ID == restKTSCopy.OwnerID_forxml)
                    {
                        fKdtkts = restKTSCopy;
                        SetReferencesKDTKTS();

                        OpenKDTKTSMain();

                        if (fKdtkts.Goodys.Count > 1)
                        {
                            OpenKDTKTSGoody();
                        }
                        if (fKdtkts.ListGoodys.Count > 0)
                        {
                            OpenKDTKTSListGoodys();
                        }
                        OpenKDTKTSMain();
                        AutoSaveManager.KDTKTS.AutoSaveDelete();
                        // In each restore branch below, the autosave file is deleted before the
                        // document's autosaver is started again.
                        fKDTKTSAutoSaver.Start(fKdtkts);
                    }
                }

                if (AutoSaveManager.PGC.AutoSaveExist()) // PGC
                {
                    BrokerDataClasses.PaymentGuaranteeCalculation.PGC restPGC = new BrokerDataClasses.PaymentGuaranteeCalculation.PGC(null, 0, this);
                    restPGC.LoadFromFile(AutoSaveManager.PGC.AutoSaveFile);
                    if (fData.ID == restPGC.OwnerID_forxml)
                    {
                        fPGC = restPGC;
                        SetReferencesPGC();

                        OpenPGCMain();

                        if (fPGC.Goodys.Count > 1)
                        {
                            OpenPGCGoody();
                        }
                        OpenPGCMain();
                        AutoSaveManager.PGC.AutoSaveDelete();
                        fPGCAutoSaver.Start(fPGC);
                    }
                }

                if (AutoSaveManager.KDT.AutoSaveExist()) // КДТ
                {
                    BrokerDataClasses.KDT.KDT restKTCopy = new BrokerDataClasses.KDT.KDT(null, 0, this);
                    restKTCopy.LoadFromFile(AutoSaveManager.KDT.AutoSaveFile);
                    if (fData.ID == restKTCopy.OwnerID_forxml)
                    {
                        fKDT = restKTCopy;
                        SetReferencesKDT();

                        OpenKDTForm();
                        AutoSaveManager.KDT.AutoSaveDelete();
                        fKDTAutoSaver.Start(fKDT);
                    }
                }


                if (AutoSaveManager.KTS.AutoSaveExist()) // КТС
                {
                    KTS2 restKTSCopy = new KTS2(null, this);
                    // The KTS receives the declaration's currency list before its file is loaded.
                    restKTSCopy.CurrencyList.Assign(fData.CurrencyList);
                    restKTSCopy.LoadFromFile(AutoSaveManager.KTS.AutoSaveFile);
                    if (fData.ID == restKTSCopy.OwnerID_forxml)
                    {
                        fKTS = restKTSCopy;
                        SetReferenceKTS();

                        AutoSaveManager.KTS.AutoSaveDelete();

                        OpenKTSMain();
                        if (fKTS.Goodys.Count > 1)
                        {
                            OpenKTSGoody(false);
                        }
                        if (fKTS.ListGoodys.Any())
                        {
                            OpenKTSListGoodys();
                        }
                        fKTSAutoSaver.Start(fKTS);
                        OpenKTSTabelFromWin();
                    }
                }

                if (AutoSaveManager.DTS.AutoSaveExist()) // ДТС
                {
                    // A DTS autosave is always restored as a form-1 DTS.
                    DTS1 restKTCopy = new DTS1(null, 1, false, this, null);
                    restKTCopy.LoadFromFile(AutoSaveManager.DTS.AutoSaveFile);
                    if (fData.ID == restKTCopy.OwnerID_forxml)
                    {
                        fDTS = restKTCopy;
                        SetReferenceDTS();

                        AutoSaveManager.DTS.AutoSaveDelete();

                        OpenDTS1();
                        OpenDTS3();

                        fDTSAutoSaver.Start(fDTS);
                    }
                }
            }

            AutoSaveManager.Clear();
        }

        //провкерка сходимости количества товаров ДТС и ДТ
        private void CheckDTS1()
        {
            if (fDTS != null && fData != null)
            {
                DTS1 dts = (DTS1)fDTS;
                if (dts.Goodys.Count == fData.Goodys.Count)
                {
                    bool ss = false;
                    string numbers = "";
                    for (int i = 0; i < fData.Goodys.Count; i++)
                    {
                        decimal n = fData.Goodys[i].g42.Count;

                        if (fData.Goodys[i].IsTotalGoody)
                        {
                            n = fData.ListGoodys.Where(s => s.TotalGoodyID == fData.Goodys[i].ID).Sum(s => s.g42.Count);
                        }

                        if (n != dts.Goodys[i].G11a_1)
                        {
                            ss = true;
                            // Mismatches are collected as 1-based numbers. If goods 2 and 5
                            // differ, the text is " 2, 5,".
                            numbers = numbers + " " + (i + 1).ToString() + ",";
                        }
                    }
                    if (ss)
                    {
                        MessageBox.Show(this, "Цена товара в ДТС не соответствует цене товара в ДТ. Номера товаров:" + numbers, "Внимание!", MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    }
                }
            }
        }
    }
}
