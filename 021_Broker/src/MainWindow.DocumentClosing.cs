/*
 * Handles several ribbon commands of the main window and the closing of the documents open in it.
 * When the window is asked to close while documents are open, the close is cancelled and
 * CloseDocuments runs instead. CloseDocuments decides whether anything needs saving, on a worker
 * thread or inline, and then runs BeforeClosingDoc_CallBack on the UI thread. That callback asks
 * the user about saving, saves the related documents, stops the autosavers, drops every document
 * reference and reopens the start page. The two steps share state through _isNeedSave,
 * progress_win and the isNeedBuildXml* flags, which record which XML still has to be built before
 * a save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Win32;
using TextBox = System.Windows.Controls.TextBox;
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using CommonLib;
using CommonLib.Notifications;
using Core;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using STS.Info;
using Broker.Services;
using Sector.Core;
using ProgressWindow = CommonLib.ProgressWindow;

namespace Broker
{
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, IOpenDocuments
    {
        /// <summary>
        /// Shows the related-documents tree for the current declaration as a modal dialog; fData is
        /// dereferenced, so a declaration must be loaded.
        /// </summary>
        private void bRelatedDocument_ItemClick(object sender, ItemClickEventArgs e)
        {
            CommonLib.Services.Metrics.Inc("dt_tools_related_document");
            // Most handlers here call SaveFocusedElement before opening a dialog or saving.
            SaveFocusedElement();

            var wnd = new RelatedDocumentsTree(fData.ID);
            wnd.ShowDialog();
        }

        private void bAbout_ItemClick(object sender, ItemClickEventArgs e)
        {
            CommonLib.Services.Metrics.Inc("dt_tools_about");
            SaveFocusedElement();

            var wnd = new AboutWindow();
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        /// <summary>
        /// Reads the whole chosen file as text and shows the result of AppData.ELFLK.Exec(1, text)
        /// in a modal window; the metric is counted only when a file was picked, and cancelling the
        /// dialog does nothing.
        /// </summary>
        private void bCheckElCpoy_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "*.xml|*.xml|Все файлы (*.*)|*.*";
            if (fileDialog.ShowDialog() == true)
            {
                CommonLib.Services.Metrics.Inc("dt_tools_check_el_copy");
                string xmlTxt = File.ReadAllText(fileDialog.FileName);
                ELFLKWindow wnd = new ELFLKWindow { DataSource = AppData.ELFLK.Exec(1, xmlTxt) };
                wnd.ShowDialog();
            }

        }

        private void bSetNum_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            // The declaration is saved without prompts before either numbering dialog opens.
            SaveWithoutMessages();

            // Authorized users get the registration window tied to declaration sync, while others
            // get SetNumDTAndShareWindow.
            if (AppData.IsAuthorized)
            {
                var dlg = new RegistrationDT.RegistrationDTWindow(fData, GetDeclarationSyncContext())
                {
                    Owner = this
                };
                dlg.SyncBegan += (s, args) => BeginSync();
                dlg.SyncCompleted += (s, args) => EndSync(DeclarationSyncResultState.Success);
                // On failure the exception is logged, and _syncService turns it into the result
                // state passed to EndSync, so the sync indicator is closed on failure as well as
                // on success.
                dlg.SyncFailed += (s, args) =>
                {
                    Exception exception = args.GetException();
                    LoggerFactory.GetLogger().LogException(exception);
                    EndSync(_syncService.EvaluateSyncResult(exception));
                };
                dlg.ShowDialog();

                RefreshStateButtons();
            }
            else
            {
                var wnd = new SetNumDTAndShareWindow(fData);
                wnd.Owner = this;
                wnd.ShowDialog();
            }

            RefreshStateButtons();
        }

        private void bSaveAs_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            CloseGraphs();

            // Only Yes saves; No and Cancel both leave the declaration untouched, and graphs are
            // already closed by then either way.
            if (MessageBox.Show(this, "Сохранить декларацию как?", @"Внимание!", MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                CommonLib.Services.Metrics.Inc("dt_tools_save_as");
                SaveAsGTDWithCloud(false, true);
            }

        }

        /// <summary>
        /// With nothing open, the toolbar layout is stored and the window is allowed to close;
        /// otherwise closing is cancelled and documents are closed asynchronously, so the window
        /// stays open afterwards unless the license-stop branch at the end of
        /// BeforeClosingDoc_CallBack calls Close again.
        /// </summary>
        private void DXRibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            SaveStartPageState();

            if (!HasOpenDocuments)
            {
                try
                {
                    // Builds a semicolon-terminated list of the named toolbar links, for example
                    // "bSave;bPrint;"; any error while saving settings is swallowed so the window
                    // still closes.
                    string toolbarItems = "";
                    foreach (var item in ribbonControl1.ToolbarItemLinks.Where(s => s is BarItemLink)
                        .Cast<BarItemLink>().Where(s => !string.IsNullOrEmpty(s.BarItemName)))
                    {
                        toolbarItems += item.BarItemName + ";";
                    }
                    AppData.Properties.InterfaceProperty.Toolbar_items = toolbarItems;
                    PropertiesData.Save();
                }
                catch (Exception)
                { }
                return;
            }

            CloseDocuments(false);
            // Cancellation is set at once, before the background check finishes; the later
            // callback does the actual closing.
            e.Cancel = true;
        }

        /// <summary>
        /// Only the declaration, KDT, KDTKTS and KTS fields count, so a DTS or PGC document alone
        /// does not block closing the window.
        /// </summary>
        public bool HasOpenDocuments => fData != null || fKDT != null || fKdtkts != null || fKTS != null;

        /// <summary>
        /// Runs the whole check and callback inline on the caller's thread; returns false when the
        /// user pressed Cancel at a save prompt, because the callback then returns before clearing
        /// the fields.
        /// </summary>
        public bool CloseOpenDocuments()
        {
            SaveFocusedElement();
            CloseDocuments(true);
            return !HasOpenDocuments;
        }

        /// <summary>
        /// Every start-page tab is detached from page_IsVisibleChanged and removed before a new
        /// start page is opened, so old tabs neither remain nor keep raising the handler.
        /// </summary>
        public void ReloadStartPage()
        {
            var pages = Tabs.Items.Cast<DevExpress.Xpf.Core.DXTabItem>()
                .Where(p => (p.Tag as PageInfo)?.Type == PageInfo.PageType.StartPage)
                .ToList();

            foreach (DevExpress.Xpf.Core.DXTabItem page in pages)
            {
                page.IsVisibleChanged -= page_IsVisibleChanged;
                Tabs.Items.Remove(page);
            }

            OpenStartPage();
        }

        /// <summary>
        /// All build flags start as true, meaning the XML must be built before saving;
        /// checkNeedSave clears a flag only when it has just built that XML and kept it.
        /// </summary>
        private void CloseDocuments(bool synchronously)
        {
            isNeedBuildXmlGTD = true;
            isNeedBuildXmlKDT = true;
            isNeedBuildXmlKTS = true;
            isNeedBuildXmlDTS = true;
            isNeedBuildXmlPGC = true;

            // The progress window is created here on the UI thread and closed at the start of
            // BeforeClosingDoc_CallBack.
            progress_win = new ProgressWindow(true, @"Проверка наличия изменений в декларации");
            progress_win.Show();

            noarg checkNeedSave = () =>
                {
                    // largeDoc is true when no declaration is loaded or it is marked large; then
                    // freshly built XML is not trusted for saving (the flag goes back to true) and
                    // memory is collected.
                    bool largeDoc = fData == null || fData.IsLargeDoc;

                    // A document whose ID is still Guid.Empty has never been saved, so it needs
                    // saving without any comparison.
                    _isNeedSave = fData != null && fData.ID.Equals(Guid.Empty);
                    if (fDTS != null)
                    {
                        if (fDTS.ID.Equals(Guid.Empty))
                        {
                            _isNeedSave = true;
                        }
                    }
                    if (fKDT != null)
                    {
                        if (fKDT.ID.Equals(Guid.Empty))
                        {
                            _isNeedSave = true;
                        }
                    }
                    if (fKdtkts != null)
                    {
                        if (fKdtkts.ID.Equals(Guid.Empty))
                        {
                            _isNeedSave = true;
                        }
                    }
                    if (fPGC != null)
                    {
                        if (fPGC.ID.Equals(Guid.Empty))
                        {
                            _isNeedSave = true;
                        }
                    }
                    if (fKTS != null)
                    {
                        if (fKTS.ID.Equals(Guid.Empty))
                        {
                            _isNeedSave = true;
                        }
                    }

                    // Each document is compared only while no change has been found; for example,
                    // if fData.IsNeedSave() returns true, KTS, KDT, KDTKTS and PGC are never built
                    // and their flags stay true, so the callback builds them before saving.
                    if (!_isNeedSave && fData != null)
                    {
                        fData.BuildXmlProperties();
                        isNeedBuildXmlGTD = false;
                        _isNeedSave = fData.IsNeedSave();

                        if (largeDoc)
                        {
                            isNeedBuildXmlGTD = true;
                            SaveObject.GCCollect();
                        }
                    }

                    if (!_isNeedSave && fKTS != null)
                    {
                        fKTS.BuilXmlProperties();
                        isNeedBuildXmlKTS = false;
                        _isNeedSave = fKTS.isNeedSave();

                        if (largeDoc)
                        {
                            // For KTS in large mode the built XML is also discarded through
                            // xmlProperties, not only flagged.
                            fKTS.xmlProperties = null;
                            isNeedBuildXmlKTS = true;
                            SaveObject.GCCollect();
                        }
                    }

                    if (!_isNeedSave && fKDT != null)
                    {
                        fKDT.BuildXmlProperties();
                        // KDT and KDTKTS share one flag; it stays true when a KDTKTS document
                        // exists, so if the KDTKTS check below is skipped both are rebuilt at save
                        // time.
                        isNeedBuildXmlKDT = fKdtkts != null;
                        _isNeedSave = fKDT.IsNeedSave();

                        if (largeDoc)
                        {
                            isNeedBuildXmlKDT = true;
                            SaveObject.GCCollect();
                        }
                    }
                    if (!_isNeedSave && fKdtkts != null)
                    {
                        fKdtkts.BuildXmlProperties();
                        isNeedBuildXmlKDT = false;
                        _isNeedSave = fKdtkts.IsNeedSave();

                        if (largeDoc)
                        {
                            isNeedBuildXmlKDT = true;
                            SaveObject.GCCollect();
                        }
                    }
                    if (!_isNeedSave && fPGC != null)
                    {
                        fPGC.BuildXmlProperties();
                        isNeedBuildXmlPGC = false;
                        _isNeedSave = fPGC.IsNeedSave();
                        if (largeDoc)
                        {
                            isNeedBuildXmlPGC = true;
                            SaveObject.GCCollect();
                        }
                    }
                };

            // Synchronous mode runs both steps on the calling thread; otherwise checkNeedSave runs
            // through the delegate's BeginInvoke, off the UI thread, and the callback is
            // marshalled back with Dispatcher.Invoke.
            if (synchronously)
            {
                checkNeedSave();
                BeforeClosingDoc_CallBack();
            }
            else
            {
                new noarg(() =>
                {
                    checkNeedSave();
                    Dispatcher.Invoke((Action) BeforeClosingDoc_CallBack);
                }).BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Closes the progress window and ignores any error from that, then settles saving and
        /// tears down all document state.
        /// </summary>
        private void BeforeClosingDoc_CallBack()
        {
            if (progress_win != null)
            {
                try
                {
                    progress_win.Close();
                }
                catch (Exception)
                {
                }
                finally
                {
                    progress_win = null;
                }
            }

            // For a declaration with Status 1 or 3 the prompt comes from SaveGTDAsync; Cancel
            // returns at once and leaves every document, autosaver and tab as it was.
            if (fData != null && (fData.Status == 1 || fData.Status == 3))
            {
                if (_isNeedSave && isNeedBuildXmlGTD) fData.BuildXmlProperties();
                var rslt = SaveGTDAsync(true, false);
                if (rslt == MessageBoxResult.Cancel)
                    return;
                // A reserve copy is made only when there were changes, the user declined saving,
                // the option is on, NumID is non-empty and the declaration is not large.
                if (_isNeedSave && rslt == MessageBoxResult.No && AppData.Properties.SaveProperty.IsMakeReservCopy &&
                    fData.NumID != "" && !fData.IsLargeDoc)
                {
                    MakeReservCopy();
                }
                // Yes also saves each open related document, building its XML first where its flag
                // is still set, and then saves to the cloud.
                if (rslt == MessageBoxResult.Yes)
                {
                    if (fDTS != null || fDTS2 != null)
                    {
                        if (isNeedBuildXmlDTS && fDTS != null) fDTS.BuilXmlProperties();
                        SaveDTS(false);
                    }

                    if (fKDT != null || fKdtkts != null)
                    {
                        if (isNeedBuildXmlKDT && fKDT != null) fKDT.BuildXmlProperties();
                        if (isNeedBuildXmlKDT && fKdtkts != null) fKdtkts.BuildXmlProperties();
                        SaveKDT(false);
                    }
                    if (fPGC != null)
                    {
                        if (isNeedBuildXmlPGC) fPGC.BuildXmlProperties();
                        SavePGC(false);
                    }

                    if (fKTS != null)
                    {
                        if (isNeedBuildXmlKTS && fKTS != null) fKTS.BuilXmlProperties();
                        // The KTS owner is the loaded declaration's ID, or fDataID when no
                        // declaration object is loaded.
                        fKTS.OwnerID = fData == null ? fDataID : fData.ID;
                        fKTS.Save();
                        fKTSAutoSaver.ClearAutoSaveData();
                    }

                    SaveGTDToCloud();
                }
            }
            else
            {
                // In this branch a prompt appears only when something needs saving and a KDT,
                // KDTKTS, KTS or PGC document is open; a declaration with another status is closed
                // without a prompt or a save.
                if (_isNeedSave)
                {
                    if (fKDT != null || fKdtkts != null || fKTS != null || fPGC != null)
                    {
                        var rslt = MessageBox.Show(this, @"Сохранить документ?", @"Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                        if (rslt == MessageBoxResult.Cancel)
                            return;
                        if (rslt == MessageBoxResult.Yes)
                        {
                            if (isNeedBuildXmlKDT && fKDT != null) fKDT.BuildXmlProperties();
                            if (isNeedBuildXmlKDT && fKdtkts != null) fKdtkts.BuildXmlProperties();
                            if (isNeedBuildXmlKTS && fKTS != null) fKTS.BuilXmlProperties();
                            if (isNeedBuildXmlPGC && fPGC != null) fPGC.BuildXmlProperties();


                            if (fKDT != null || fKdtkts != null) SaveKDT(false);

                            if (fPGC != null)
                            {
                                SavePGC(false);
                            }

                            if (fKTS != null)
                            {
                                if (isNeedBuildXmlKTS && fKTS != null) fKTS.BuilXmlProperties();
                                fKTS.OwnerID = fData == null ? fDataID : fData.ID;
                                fKTS.Save();
                                fKTSAutoSaver.Stop();
                            }

                            SaveGTDToCloud();
                        }
                    }
                }
            }

            // From here closing is unconditional: all six autosavers are stopped and their stored
            // data cleared, so nothing is offered for restore later.
            fKDTAutoSaver.Stop();
            fKDTKTSAutoSaver.Stop();
            fKTSAutoSaver.Stop();
            fDTSAutoSaver.Stop();
            fGTDAutoSaver.Stop();
            fPGCAutoSaver.Stop();
            fKDTAutoSaver.ClearAutoSaveData();
            fKDTKTSAutoSaver.ClearAutoSaveData();
            fKTSAutoSaver.ClearAutoSaveData();
            fDTSAutoSaver.ClearAutoSaveData();
            fGTDAutoSaver.ClearAutoSaveData();
            fPGCAutoSaver.ClearAutoSaveData();

            if (fData != null)
            {
                // The declaration's lock is released, its handlers are detached and the goods'
                // back references are cleared before it is dropped, so it can be collected.
                DocLocker.Close(fData.ID);
                DoUnlinkSavingHandlers(fData);
                fData.UnregisterEventHandlers(false);
                fData.Goodys.ForEach(s => s.MainObject = null);
                fData.ListGoodys.ForEach(s => s.MainObject = null);
                fData.Goodys.Clear();
                fData.ListGoodys.Clear();
                fData = null;
                GC.Collect();
            }

            if (fKDT != null)
            {
                fKDT.UnregisterEventHandlersKDT();
            }

            fKDT = null;

            if (fKdtkts != null)
            {
                fKdtkts.UnregisterEventHandlersKDT();
            }

            fKdtkts = null;
            fKTS = null;
            fDTS = null;
            fDTS2 = null;
            fPGC = null;

            // Reset so the next close starts without a stale result.
            _isNeedSave = false;

            if (fCloudFLKWindow != null)
            {
                fCloudFLKWindow.Close();
                fCloudFLKWindow = null;
            }
            // The sync indicator is hidden and its last-sync time reset, as no declaration
            // remains.
            SyncInfo.IsVisible = false;
            SyncInfo.LastCompletedSync = DateTime.MinValue;

            // Every tab goes, not only document tabs, and a fresh start page replaces them.
            Tabs.Items.Clear();
            OpenStartPage();

            RefreshStateButtons();
            SaveObject.GCCollect();

            // A file from GTM that waited for this declaration to close is opened now.
            if (waitclosefdata)
            {
                // The flag is cleared before opening, so the waiting file is opened only once.
                waitclosefdata = false;
                OpenFileFromGTM(waitingfilefromgtm);
            }

            // With the license stopped, the window closes; the document fields are now null, so
            // the Closing handler lets the close go through.
            if (AppData.ActiveKey.IsLicenseStop)
            {
                Close();
            }
        }

        /// <summary>
        /// Builds a DocDTO from the current documents and hands it to FileService with a progress
        /// window; a failure is shown to the user instead of being thrown, and the progress window
        /// is closed in every case.
        /// </summary>
        private void MakeReservCopy()
        {
            var wnd = new ProgressWindow(false, "");
            wnd.Show();
            try
            {
                var dto = new DocDTO { fData = fData, fDTS = fDTS, fDTS2 = fDTS2, fKTS = fKTS, fKDT = fKDT };
                FileService.MakeReservCopy(wnd, dto);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось выполнить резервное сохранение.\n" +
                                "Возможно указанный в настройках путь не существует, измените его.\n" +
                                "ошибка: " + ex.Message);
            }
            finally
            {
                wnd.Close();
            }
        }

        private void bSaveToFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Unlike the other handlers, this one saves the active page's document first.
            SaveActivePageDoc();

            // The suggested name is NumID, an underscore and the short version, for example NumID
            // "123" and version "5.2" give "123_5.2".
            var wnd = new SaveFileDialog
            {
                Filter = "*.xd3|*.xd3",
                FileName = fData.NumID + string.Format("_{0}", AppData.ShortVERSION())
            };

            if (wnd.ShowDialog() == true)
            {
                CommonLib.Services.Metrics.Inc("dt_tools_save_to_file");
                string fname = wnd.FileName;
                // The extension is compared case-insensitively, so "decl" becomes "decl.xd3" while
                // "A.XD3" stays as it is.
                if (fname.Substring(fname.Length - 4).ToLower() != ".xd3")
                {
                    fname += ".xd3";
                }
                FileService.SaveToFile(fData.ID, fname);

                RefreshStateButtons();
            }
        }
    }
}
