/*
 * Handles main-window toolbar commands for the open documents: duplicating a goods item in KDT and
 * KDTKTS documents, showing the DTS2 costs table, importing an electronic declaration copy,
 * starting the calculator, and moving goods items into and out of summary lists. The import
 * command picks one of three paths from the code returned by GTDService.IsDTElCopy. Both
 * single-document paths follow the same steps: they stop the autosavers, release the document lock
 * and unlink handlers. They then drop every document field, build a new GTD, fill it from the
 * file, relink, restart autosaving and rebuild the tabs. Recalculation after import is queued on
 * the Dispatcher, so it runs after the tabs exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CommonLib.Notifications;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KTS;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.R2;
using BrokerDataClasses.R2.Utility;
using BrokerDataClasses.Service;
using CommonLib;
using CommonLib.Extensions;
using CommonLib.Services;
using Core;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.Printing;
using Microsoft.Win32;
using Sector;
using Sector.Account;
using Sector.Core;
using Stat.Contract;
using Broker.DTS;
using Broker.DTS2;
using Broker.GTD;
using Broker.KDTKTS;
using Broker.KTS;
using W = System.Windows;
using Stat;
using ProxySettingsProvider;
using BaseDict;
using Application = System.Windows.Application;
using MessageBox = DevExpress.Xpf.Core.DXMessageBox;

namespace Broker
{
    public partial class MainWindow : INotifyPropertyChanged, IProgress, IOpenDocuments
    {
        #region Обработка событий кнопок

        /// <summary>
        /// Asks for confirmation, then duplicates one goods item of the active KDT or KDTKTS
        /// document, chosen by the type of the selected tab. Main-form tabs use the first goods
        /// item, and goods tabs use the item at the tab's 1-based GoodyIndex. When
        /// G47RecalcRouting.UseNewMechanism is set, the async variant runs and its exceptions are
        /// logged and swallowed; otherwise the synchronous DetailGoody runs. Any other tab type
        /// does nothing.
        /// </summary>
        private async void bDetal_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_detal");

            if (System.Windows.MessageBox.Show("По данной команде будет создана копия товара и помещена в конце КДТ. Продолжить?", "Внимание!", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.OK)
            {
                return;
            }

            // Returns silently when no tab is selected or the tab carries no PageInfo.
            if (Tabs.SelectedItem is not DevExpress.Xpf.Core.DXTabItem selectedTabItem || selectedTabItem.Tag is not PageInfo tab)
            {
                return;
            }

            switch (tab.Type)
            {
                case PageInfo.PageType.KDT:
                    // Captured before duplication: if the document had exactly one item and now
                    // has more, the goods tab did not exist before, so it is opened and the main
                    // form is opened again afterwards.
                    bool needOpenGoody = fKDT.Goodys.Count == 1;
                    KDTGoody goody = (KDTGoody)fKDT.Goodys[0];
                    if (BrokerDataClasses.Service.G47Recalc.G47RecalcRouting.UseNewMechanism)
                    {
                        try
                        {
                            // The handler is async void, so an exception escaping here would reach
                            // the dispatcher unobserved; it is logged and the handler carries on.
                            await fKDT.DetailGoodyNewAsync(goody);
                        }
                        catch (Exception ex)
                        {
                            BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(ex);
                        }
                    }
                    else
                    {
                        fKDT.DetailGoody(goody);
                    }

                    // These open calls go to the window that owns the tab's layer manager, not
                    // necessarily to this instance.
                    if (needOpenGoody && fKDT.Goodys.Count > 1 && tab.LayerManager.Owner is MainWindow window)
                    {
                        window.OpenKDTGoody();
                        window.OpenKDTForm();
                    }

                    break;
                case PageInfo.PageType.KDTGoodys:
                    KDT.KDTGoods g = (KDT.KDTGoods)tab.UC;
                    // GoodyIndex is 1-based, so a tab showing item 3 duplicates Goodys[2].
                    KDTGoody k = (KDTGoody)fKDT.Goodys[g.GoodyIndex - 1];
                    if (BrokerDataClasses.Service.G47Recalc.G47RecalcRouting.UseNewMechanism)
                    {
                        try
                        {
                            await fKDT.DetailGoodyNewAsync(k);
                        }
                        catch (Exception ex)
                        {
                            BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(ex);
                        }
                    }
                    else
                    {
                        fKDT.DetailGoody(k);
                    }

                    break;
                case PageInfo.PageType.KDTKTSMain:
                    bool needOpenGoody2 = fKdtkts.Goodys.Count == 1;
                    KDTKTSGoody kdtktsGoody1 = (KDTKTSGoody)fKdtkts.Goodys[0];
                    if (BrokerDataClasses.Service.G47Recalc.G47RecalcRouting.UseNewMechanism)
                    {
                        try
                        {
                            await fKdtkts.DetailGoodyNewAsync(kdtktsGoody1);
                        }
                        catch (Exception ex)
                        {
                            BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(ex);
                        }
                    }
                    else
                    {
                        fKdtkts.DetailGoody(kdtktsGoody1);
                    }

                    // Same rule as the KDT case: when the count goes from one to more, the goods
                    // tab is opened, then the main form again.
                    if (needOpenGoody2 && fKdtkts.Goodys.Count > 1)
                    {
                        OpenKDTKTSGoody();
                        OpenKDTKTSMain();
                    }
                    break;
                case PageInfo.PageType.KDTKTSGoodys:
                    var kdtktsGoods = (KDTKTS.KDTGoods)tab.UC;
                    var kdtktsGoody = (KDTKTSGoody)fKdtkts.Goodys[kdtktsGoods.GoodyIndex - 1];
                    if (BrokerDataClasses.Service.G47Recalc.G47RecalcRouting.UseNewMechanism)
                    {
                        try
                        {
                            await fKdtkts.DetailGoodyNewAsync(kdtktsGoody);
                        }
                        catch (Exception ex)
                        {
                            BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(ex);
                        }
                    }
                    else
                    {
                        fKdtkts.DetailGoody(kdtktsGoody);
                    }

                    break;
            }
        }

        private void bTableCostsDTS2_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_table_costs_dts2");

            // The costs table wraps the current DTS2 document and is shown modally over this
            // window.
            var tc = new BrokerDataClasses.DTS2.TableCosts(fDTS2);
            var w = new TableCostsWindow(tc) { Owner = this };
            w.ShowDialog();
        }

        private void bDTS2TabWin_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Only records the metric; no other action is taken.
            Metrics.Inc("dt_tools_dts2_tab_win");
        }

        /// <summary>
        /// The declaration settings are requested before the file dialog, and cancelling either one
        /// ends the command. IsDTElCopy returns -1 for a file that is not an electronic copy, which
        /// shows an error. Code 1 shows a warning window and then runs a fresh import. Code 3 runs
        /// a bulk import after a Yes/No question. Any other code runs a fresh import when no
        /// document is open, or an import into the open document (the GTM path) otherwise.
        /// </summary>
        private void bImportEL_ItemClick(object sender, ItemClickEventArgs e)
        {
            var documentCreationResult = DocumentCreationWorkflow.CreateDeclaration();

            if (documentCreationResult.Status != DocumentCreationStatus.Success)
                return;

            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "*.xml|*.xml|*.dat|*.dat|*.*|*.*"
            };

            if (ofd.ShowDialog() != true)
                return;
                                  
            Metrics.Inc("dt_tools_import_el");

            int resultCode = GTDService.IsDTElCopy(ofd.FileName);

            // The wait cursor set here is always reset to the arrow in the finally block,
            // including on early returns.
            if (resultCode != -1)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Records that the user backed out of the warning, so the finally block skips
                // resolution setup.
                bool warningDeclined = false;
                try
                {
                    if (resultCode == 1)
                    {
                        Metrics.Inc("DT_new_importElectronka");
                        // The cursor is switched to the arrow while a dialog waits for input, then
                        // back to wait for the import itself.
                        Mouse.OverrideCursor = Cursors.Arrow;

                        if (new WarningImportElCopyWindow { Owner = this }.ShowDialog() != true)
                        {
                            warningDeclined = true;
                            return;
                        }

                        Mouse.OverrideCursor = Cursors.Wait;

                        ImportGTDELCopy(ofd.FileName, documentCreationResult.Resolution.Value);
                    }
                    else if (resultCode == 3)
                    {
                        Mouse.OverrideCursor = Cursors.Arrow;
                        // Answering No returns; the finally block still runs, but code 3 never
                        // applies the resolution anyway.
                        if (DevExpress.Xpf.Core.DXMessageBox.Show("Выполнить массовую загрузку деклараций?",
                            "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
                            return;

                        Mouse.OverrideCursor = Cursors.Wait;
                        ImportGTDELCopy_APM(ofd.FileName, documentCreationResult.IntResolution);
                    }
                    else if (fData == null)
                    {
                        Metrics.Inc("DT_new_importElectronka");

                        ImportGTDELCopy(ofd.FileName, documentCreationResult.Resolution.Value);
                    }
                    else
                    {
                        Metrics.Inc("DT_new_importGTM");

                        ImportGTDELCopy_GTM(ofd.FileName, documentCreationResult.Resolution.Value);
                    }

                    if (fData != null)
                    {
                        // After any single-document import, the g31 string value of every main
                        // goods item is recomputed from its current data.
                        fData.Goodys.ForEach(s => s.g31.ReCalcStringValue());
                    }

                    // When the imported label code equals this fixed marker, the AutoCalcGB flag
                    // is switched on.
                    if (null != fData && fData.g50_g54.ImportProtectedLabelCode == "AS1AS1")
                    {
                        fData.AutoCalcGB = true;
                    }
                }
                finally
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                    // This is skipped when the user declined the warning, so the open
                    // document keeps its resolution.
                    if (resultCode != 3 && !warningDeclined)
                    {
                        // The bulk path is excluded because it does not load into fData; fData may
                        // be null here when an import threw before creating it.
                        SetResolution(documentCreationResult.IntResolution);
                        ApplyIpoRegistryDefaultsForKeden(fData);
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show(this, "Выбранный файл не является файлом электронной копии декларации на товары!", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);    
            }
        }

        /// <summary>
        /// Runs only when the AutofillG44DocPriznacByZeroEnabled property is on and the declaration
        /// has resolution 2. The service returns a list of actions for argument 1, and each is
        /// invoked in list order.
        /// </summary>
        internal void SetAutoFillDocFeatures()
        {
            if (DTProperty.AutofillG44DocPriznacByZeroEnabled && fData.Resolution == 2)
            {
                var autoFillDocFeatureService = new AutoFillDocFeatureService(fData, null);

                var autoFillDocActions = autoFillDocFeatureService.GetSetDocFeatureActions(1);

                foreach (var action_SetDocFeature in autoFillDocActions)
                {
                    action_SetDocFeature();
                }
            }
        }

        /// <summary>
        /// Does nothing for a null declaration or a resolution other than 2. Otherwise it walks
        /// both the main goods and the list goods; null items or missing g31 or group-description
        /// parts are skipped by the null-conditional chain.
        /// </summary>
        public static void ApplyIpoRegistryDefaultsForKeden(BrokerDataClasses.GTD gtd)
        {
            if (gtd == null || gtd.Resolution != 2)
                return;

            if (gtd.Goodys != null)
            {
                foreach (var goody in gtd.Goodys)
                {
                    goody?.g31?.GoodsGroupDescription?.ApplyIpoRegistryDefaultsForKeden();
                }
            }

            if (gtd.ListGoodys != null)
            {
                foreach (var goody in gtd.ListGoodys)
                {
                    goody?.g31?.GoodsGroupDescription?.ApplyIpoRegistryDefaultsForKeden();
                }
            }
        }

        /// <summary>
        /// Instance shortcut that applies the same defaults to the currently open declaration.
        /// </summary>
        public void ApplyIpoRegistryDefaultsForKeden()
        {
            ApplyIpoRegistryDefaultsForKeden(fData);
        }

        /// <summary>
        /// Replaces the open declaration with the file's contents while carrying chosen parts over.
        /// It requires a non-null fData, and it requires at least one goods item when column 44 is
        /// kept. Identity fields, g7, g20, g24, g50_g54 and the customs delegate are always kept.
        /// The dialog's combo boxes decide whether g2/g8/g9/g14, g18/g21, g29/g30/g30_2 and the
        /// first item's column 44 documents are kept; index 0 means keep. Snapshots are copied into
        /// fresh objects because fData is replaced before they are written back.
        /// </summary>
        internal void ImportGTDELCopy_GTM(string elCopyFile, DtResolution resolution)
        {
            var currentCursor = Mouse.OverrideCursor;
            string comment = fData.Comment;
            string numID = fData.NumID;
            Guid savedId = fData.ID;

            Mouse.OverrideCursor = Cursors.Arrow;
            // The cursor is saved and restored around the dialog so the caller's wait cursor comes
            // back afterwards.
            PreImportProperties wPreImportProperties = new PreImportProperties { Owner = this };
            wPreImportProperties.ShowDialog();
            Mouse.OverrideCursor = currentCursor;

            int savedCustomsDelegateID = fData.CustomsDelegateID;

            BrokerDataClasses.G2 g2 = new BrokerDataClasses.G2();
            string g7 = fData.g7;
            BrokerDataClasses.G8 g8 = new BrokerDataClasses.G8();
            BrokerDataClasses.G9 g9 = new BrokerDataClasses.G9();
            BrokerDataClasses.G14 g14 = new BrokerDataClasses.G14();
            // When the selection is not 0, these new objects stay empty, and the restore later is
            // guarded by the same condition, so they are never written back.
            if (wPreImportProperties.cb_g2.SelectedIndex == 0){
                g2.Assign(fData.g2); g8.Assign(fData.g8); g9.Assign(fData.g9); g14.Assign(fData.g14);
            }

            // g21 is also held as a G18 and snapshotted together with g18.
            G18 g18 = new G18(fData); G18 g21 = new G18(fData);
            if (wPreImportProperties.cb_g18.SelectedIndex == 0){
                g18.Assign(fData.g18); g21.Assign(fData.g21);
            }

            G20 g20 = new G20(fData);
            g20.Assign(fData.g20);

            G24 g24 = new G24(fData);
            g24.Assign(fData.g24);

            G29 g29 = new G29(null); BrokerDataClasses.G30 g30 = new BrokerDataClasses.G30(null); BrokerDataClasses.G30_2 g30_2 = new BrokerDataClasses.G30_2(null);
            if (wPreImportProperties.cb_g29.SelectedIndex == 0)
            {
                g29.Assign(fData.g29); g30.Assign(fData.g30); g30_2.Assign(fData.g30_2);
            }

            // Only the first goods item's column 44 list is snapshotted; documents on other items
            // come solely from the file.
            G44 g44 = new G44(null);
            if (wPreImportProperties.cb_g44.SelectedIndex == 0)
            {
                g44.Assign(fData.Goodys[0].g44);
            }

            G54 g50_g54 = new G54(fData);
            g50_g54.Assign(fData.g50_g54);

            // Autosaving is stopped and the lock released before the old document is dropped. The
            // other document kinds lose their autosavers and references as well, leaving only the
            // new declaration active.
            fGTDAutoSaver.Stop();
            DocLocker.Close(fData.ID, DocumentType.GTD);
            DoUnlinkSavingHandlers(fData);
            fDTSAutoSaver.Stop();
            fKTSAutoSaver.Stop();
            fKDTAutoSaver.Stop();
            InitSyncInfo();

            fKTS = null;
            fDTS = null; fDTS2 = null; fKDT = null;
            fKdtkts?.UnregisterEventHandlersKDT();
            fKdtkts = null; fPGC?.UnregisterEventHandlersKDT(); fPGC = null;
            fData?.UnregisterEventHandlers(false);
             
            // The new declaration stays in loading state, with currency-list loading off, while
            // defaults are loaded and then overwritten by the import.
            fData = new BrokerDataClasses.GTD(null, this);
            fData.PropertyChanged += fData_PropertyChanged;
            fData.NeedCloseTabListGoodys += fData_NeedCloseTabListGoodys;
            fData.IsDataLoading = true;
            fData.IsLoadCurrencyList = false;
            fData.LoadDefaultsGTD();
          	         
            // Import errors are collected in the result rather than thrown and are shown at the
            // end.
            var importResult = BrokerDataClasses.Service.GTDService.ImportElCopy(elCopyFile, fData, resolution);

            ApplyIpoRegistryDefaultsForKeden(fData);

            // Auto-fill of column 44 documents runs on main goods only, while the document is
            // still flagged as loading.
            fData.Goodys.ForEach(s =>
                {
                    s.g44.List.ForEach(d =>
                    {
                        d.G44_AutoFill(true);
                    });
                });
            fData.IsDataLoading = false;
            DoLinkSavingHandlers(fData);
            fData.Goodys.ListChanged += Goodys_ListChanged;

            // The saved ID, comment and number are reapplied, so the imported data takes the
            // identity of the declaration it replaces; the plain import instead clears the ID.
            fData.ID = this.fDataID = savedId;
            fData.Comment = comment;
            fData.NumID = numID;
            fData.IsReadOnly = false;
            fData.Status = 1;
            fData.UserID = AppData.UserID;
            fData.fDocTypeID = 2;
            // Autosaving restarts only after the identity and status fields are set.
            fGTDAutoSaver.Start(fData);

            SaveStartPageState();
            Tabs?.Items.Clear();
            // The main tab is always opened; the goods and list tabs are opened only when they
            // hold more than one item.
            OpenGTDMain();

            if (fData.Goodys.Count > 1)
                OpenGTDGoodys();

            if (fData.ListGoodys.Count > 1)
                OpenListGoodys();

            // Snapshotted sections are written back over whatever the import produced, using
            // Assign on the new document's objects.
            if (wPreImportProperties.cb_g2.SelectedIndex == 0)
            {
                fData.g2.Assign(g2); fData.g8.Assign(g8); fData.g9.Assign(g9); fData.g14.Assign(g14);
            }
            fData.g7 = g7;

            if (wPreImportProperties.cb_g18.SelectedIndex == 0)
            {
                fData.g18.Assign(g18); fData.g21.Assign(g21);
            }

            fData.g20.Assign(g20);

            fData.g24.Assign(g24);

            if (wPreImportProperties.cb_g29.SelectedIndex == 0)
            {
                fData.g29.Assign(g29); fData.g30.Assign(g30); fData.g30_2.Assign(g30_2);
            }

          
            if (wPreImportProperties.cb_g44.SelectedIndex == 0)
            {
                // BeginLoad/EndLoad bracket the additions, and the finally block ends loading even
                // if a copy throws. Kept entries are appended after the imported ones, each as a
                // new G44_Data owned by the new first item's collection.
                fData.Goodys[0].g44.BeginLoad();
                try
                {
                    foreach (G44_Data item in g44.List)
                    {
                        G44_Data g = new G44_Data(fData.Goodys[0].g44);
                        g.Assign(item);
                        fData.Goodys[0].g44.List.Add(g);
                    }
                }
                finally
                {
                    fData.Goodys[0].g44.EndLoad();
                }
            }
            
            // Column 54 is replaced by the snapshot object itself rather than copied in, and its
            // execution date is then taken from gA.
            fData.g50_g54 = g50_g54;
            fData.g50_g54.ExecutionDate = fData.gA.Date;

            fData.CustomsDelegateID = savedCustomsDelegateID;
            RefreshStateButtons();
            // Queued so it runs after this handler finishes and the tabs are built. For data that
            // came from GTM, it enables automatic calculation and switches cost mode to
            // AddotionalOnly. It then requests a G47 rate recalculation through whichever
            // mechanism is routed, and relinks. IsLoaded is held false while the flags change.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (fData.isThisImportFromGTM)
                {
                    OpenGTDMain();
                    fData.IsLoaded = false;                 
                    fData.AutoCalcGB = true;
                    fData.TableCosts.CalcCostMode = CalcCostMode.AddotionalOnly;
                    fData.AutoCalcG47 = true;
                    fData.IsLoaded = true;
                    if (BrokerDataClasses.Service.G47Recalc.G47RecalcRouting.UseNewMechanism)
                    {
                        fData.RequestG47RecalcNew(true);
                    }
                    else
                    {
                        fData.ReSelectG47Rates(false);
                    }
                    ReLinkGTD();
                }
            }));
            
            // The caller left a wait cursor set, so it is switched to the arrow before the modal
            // error list opens.
            if (importResult.Errors.Count > 0)
            {
                Mouse.OverrideCursor = Cursors.Arrow;

                ImportElCopyErrorsWindow formErrors = new ImportElCopyErrorsWindow(importResult.Errors)
                {
                    Owner = this
                };
                formErrors.ShowDialog();
            }
        }

        /// <summary>
        /// Loads the file into a new declaration, whether or not one is open. From an open document
        /// only the comment and number carry over, and the ID is cleared, so the result has no
        /// record identity. The costs mode is set before import. The queued block enables automatic
        /// calculation when the data came from GTM or a container, or when the
        /// G47EnableAutocalcAfterImportingXmlFromAstana setting is on.
        /// </summary>
        public void ImportGTDELCopy(string elCopyFile, DtResolution resolution)
        {
            // These stay empty when no document is open, so the new declaration then has an empty
            // number and comment.
            string nomDt = "";
            string comment = "";

            if (fData != null)
            {
                fGTDAutoSaver.Stop();
                DocLocker.Close(fData.ID, DocumentType.GTD);
                DoUnlinkSavingHandlers(fData);
                fData.UnregisterEventHandlers(false);
                comment = fData.Comment;
                nomDt = fData.NumID;
            }

            fDTSAutoSaver.Stop();
            fKTSAutoSaver.Stop();
            fKDTAutoSaver.Stop();
            InitSyncInfo();

            fKTS = null;
            fDTS = null; fDTS2 = null; fKDT = null;
            fKdtkts?.UnregisterEventHandlersKDT();
            fKdtkts = null; fPGC?.UnregisterEventHandlersKDT(); fPGC = null;
           
            fData = new BrokerDataClasses.GTD(null, this);
            fData.Comment = comment;
            fData.PropertyChanged += fData_PropertyChanged;
            fData.NeedCloseTabListGoodys += fData_NeedCloseTabListGoodys;
            fData.IsDataLoading = true;
            fData.IsLoadCurrencyList = false;
            fData.LoadDefaultsGTD();

            // Import runs with CalcMergeIfExceptsFields; the queued block may later switch to
            // AddotionalOnly.
            fData.TableCosts.CalcCostMode = CalcCostMode.CalcMergeIfExceptsFields;

            var importResult = BrokerDataClasses.Service.GTDService.ImportElCopy(elCopyFile, fData, resolution);

            ApplyIpoRegistryDefaultsForKeden(fData);
            fData.IsDataLoading = false;
            DoLinkSavingHandlers(fData);
            fData.Goodys.ListChanged += Goodys_ListChanged;

            // Guid.Empty marks the declaration as having no stored record yet.
            fData.ID = this.fDataID = System.Guid.Empty;
            fData.NumID = nomDt;
            fData.IsReadOnly = false;
            fData.Status = 1;
            fData.UserID = AppData.UserID;
            fData.fDocTypeID = 2;
            fGTDAutoSaver.Start(fData);

            SaveStartPageState();
            Tabs?.Items.Clear();
            OpenGTDMain();

           if (fData.Goodys.Count > 1)
                OpenGTDGoodys();

            if (fData.ListGoodys.Count > 1)
                OpenListGoodys();

            RefreshStateButtons();

            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (fData.isThisImportFromGTM || fData.isThisImportFromContainer || AppData.Properties.G47.G47EnableAutocalcAfterImportingXmlFromAstana)
                {
                    OpenGTDMain();
                    fData.IsLoaded = false;
                    fData.AutoCalcGB = true;
                    fData.TableCosts.CalcCostMode = CalcCostMode.AddotionalOnly;
                    // Unlike the GTM path, column 44 auto-fill here covers both main and list
                    // goods, and runs after loading has finished.
                    var gtdGoods = new List<GTDGoody>();
                    gtdGoods.AddRange(fData.Goodys);
                    gtdGoods.AddRange(fData.ListGoodys);
                    gtdGoods.ForEach(s =>
                    {
                        s.g44.List.ForEach(d =>
                        {
                            d.G44_AutoFill(true);
                        });
                    });
                    fData.IsLoaded = true;
                    fData.AutoCalcG47 = true;
                }
            }));

            if (importResult.Errors.Count > 0)
            {
                Mouse.OverrideCursor = Cursors.Arrow;

                ImportElCopyErrorsWindow formErrors = new ImportElCopyErrorsWindow(importResult.Errors)
                {
                    Owner = this
                };

                formErrors.ShowDialog();
            }
        }

        /// <summary>
        /// Shows the bulk import window without blocking and then starts its import; the resolution
        /// is passed as its integer code.
        /// </summary>
        public void ImportGTDELCopy_APM(string file, int resolution)
        {
            ImportDtCollectionWindow idcol = new ImportDtCollectionWindow(file, resolution)
            {
                Owner = this
            };

            idcol.Show();

            idcol.DoImportAPM();
        }

        private void bCalc_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_calc");

            // The process is started by the name "calc" and is not tracked after start.
            Process calc = new Process();
            ProcessStartInfo calcStart = new ProcessStartInfo("calc");
            calc.StartInfo = calcStart;
            calc.Start();
        }

        /// <summary>
        /// Moves the list item shown on the current list tab back into the main goods. It runs only
        /// on a ListGoodys tab of a declaration that has list goods.
        /// </summary>
        private void bListOutTD_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_list_out_dt");

            if (Tabs.SelectedItem is not DevExpress.Xpf.Core.DXTabItem selectedTab || selectedTab.Tag is not PageInfo tab ||
                tab.Type != PageInfo.PageType.ListGoodys)
            {
                return;
            }

            if (!fData.IsListGoodys)
            {
                return;
            }

            bool isBeginScrollOut;
            // True when only one main item exists, meaning the goods tab is not open; after the
            // move there are two, so the goods tab is opened at the end.
            if (fData.Goodys.Count() == 1)
            {
                isBeginScrollOut = true;
            }
            else
            {
                isBeginScrollOut = false;
            }

            if (System.Windows.MessageBox.Show("Вывести дополнительное наименование из списка?", "Внимание!",
                MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                int index = ((GTDGoodsList)tab.UC).GoodyIndex;
                // The item is added to the main goods before leaving the list. Its former total ID
                // is saved first so that CalcSumListGoodys recomputes the total it belonged to.
                fData.Goodys.Add(fData.ListGoodys[index - 1]);

                var saveTotalGoodyID = fData.ListGoodys[index - 1].TotalGoodyID;

                fData.ListGoodys[index - 1].IsListGoodys = false;
                fData.ListGoodys[index - 1].TotalGoodyID = System.Guid.Empty;
                fData.ListGoodys.RemoveAt(index - 1);
                fData.CalcSumListGoodys(saveTotalGoodyID);

                // An empty list closes its tab. Otherwise the tab moves to the last item; for
                // example, removing item 2 of 3 leaves 2 items and shows item 2.
                if (fData.ListGoodys.Count == 0)
                {
                    Tabs.Items.Remove(Tabs.SelectedItem);
                }
                else
                {
                    ((GTDGoodsList)tab.UC).GoodyIndex = fData.ListGoodys.Count;
                }

                // Relinking happens before any new tabs open, so they see the updated collections.
                ReLinkGTD();

                if (isBeginScrollOut)
                {
                    OpenGTDGoodys();
                    if (fData.ListGoodys.Any())
                    {
                        OpenListGoodys();
                    }
                }
            }
        }

        /// <summary>
        /// Moves the current goods item into the summary list of a matching total item. A match
        /// needs the same code, additional code (two empty codes count as equal), column 34, all
        /// rate codes in column 36, and the combined-duty flag. Tabs other than the main form or
        /// goods list are ignored.
        /// </summary>
        private void bListInTD_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_list_in_dt");

            if (fData == null)
            {
                return;
            }

            var tab = Tabs.SelectedItem as DevExpress.Xpf.Core.DXTabItem;
            GTDGoody g72Goody = null;
            var tapInfo = tab?.Tag as PageInfo;
            if (tapInfo == null)
            {
                return;
            }

            switch (tapInfo.Type)
            {
                case PageInfo.PageType.GTDMain:
                    // On the main form the first goods item is the candidate.
                    g72Goody = fData.Goodys[0];
                    break;
                case PageInfo.PageType.GTDGoodys:
                    g72Goody = fData.Goodys[((GTDGoods)tapInfo.UC).GoodyIndex - 1];
                    break;
                default:
                    return;
            }

            // A total item cannot itself be placed into a list.
            if (g72Goody.IsTotalGoody)
            {
                System.Windows.MessageBox.Show("Этот товар не может быть помещен в список", "Внимание!");
                return;
            }

            Guid totalGoodId = Guid.Empty;

            // Scans the main goods in order. A declined match sets totalGoodId but does not break,
            // so the user is asked again for any later matching total.
            for (int i = 0; i < fData.Goodys.Count; i++)
            {
                var totalGoody = fData.Goodys[i];

                if (totalGoody.IsTotalGoody && totalGoody.g33 == g72Goody.g33
                    && (totalGoody.TnvedDopCode == g72Goody.TnvedDopCode || string.IsNullOrEmpty(totalGoody.TnvedDopCode) && string.IsNullOrEmpty(g72Goody.TnvedDopCode))
                    && totalGoody.g34.Code == g72Goody.g34.Code && totalGoody.g36.Tax.Code == g72Goody.g36.Tax.Code
                    && totalGoody.g36.Duty.Code == g72Goody.g36.Duty.Code && totalGoody.g36.Excise.Code == g72Goody.g36.Excise.Code
                    && totalGoody.g36.NDS.Code == g72Goody.g36.NDS.Code && totalGoody.g47.IsCombineDutyAdvalor == g72Goody.g47.IsCombineDutyAdvalor)
                {
                    totalGoodId = totalGoody.ID;

                    if (System.Windows.MessageBox.Show("Есть список для товара. Включить?", "Внимание!", MessageBoxButton.OKCancel,
                                   MessageBoxImage.Question) == MessageBoxResult.OK)
                    {

                        bool isBeginScrollOut;
                        // True when the list was empty, meaning no list tab exists yet; it is
                        // opened after the move.
                        if (fData.ListGoodys.Count == 0)
                        {
                            isBeginScrollOut = true;
                        }
                        else
                        {
                            isBeginScrollOut = false;
                        }

                        // The item is flagged and linked to its total before moving between
                        // collections, then the total's sums are recomputed.
                        g72Goody.IsListGoodys = true;
                        g72Goody.TotalGoodyID = totalGoodId;
                        fData.ListGoodys.Add(g72Goody);
                        fData.Goodys.Remove(g72Goody);
                        fData.CalcSumListGoodys(totalGoodId);

                        // When only one main goods item remains, the goods-list tab is no longer
                        // needed, so that tab is closed.
                        if (fData.Goodys.Count == 1)
                        {
                            var goodsTab = Tabs.Items.OfType<DevExpress.Xpf.Core.DXTabItem>()
                                .FirstOrDefault(t => (t.Tag as PageInfo)?.Type == PageInfo.PageType.GTDGoodys);
                            if (goodsTab != null)
                                Tabs.Items.Remove(goodsTab);
                        }

                        if (isBeginScrollOut)
                        {
                            OpenListGoodys();
                        }

                        ReLinkGTD();
                        break;
                    }
                }
            }

            // Shown only when no matching total was found at all; declining a match leaves the ID
            // set and shows nothing.
            if (totalGoodId == Guid.Empty)
            {
                System.Windows.MessageBox.Show("Списков для товара НЕТ", "Внимание!");
            }
        }

        #endregion
    }
}
