/*
 * Copies, templates and deletes the declaration held in fData, and opens the helper windows and
 * reports for it. CreateCopy and CreateFromTemplate load a stored declaration through LoadGTD and
 * then strip its identity, so the next save makes a new record. When an ambient marker asks for
 * it, CreateCopy also converts a resolution 1 declaration to resolution 2 and copies its newest
 * DTS into fDTS or fDTS2. bDeleteDocument picks a delete handler from the PageInfo tag of the
 * selected tab. The summary and amount windows are kept as single reused instances in fields that
 * their Closed handlers reset to null.
 */
using System;
using Cat.Desktop.SDK;
using Microsoft.Win32;
using Core;
using BrokerDataClasses;
using BrokerDataClasses.DocCloud;
using BrokerDataClasses.DocCloud.Services;
using BrokerDataClasses.KDT;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using CommonLib;
using CommonLib.Extensions;
using CommonLib.Notifications;
using CommonLib.Services;
using STS.Info;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BrokerDataClasses.DTS;
using Sender;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using System.Security.Principal;
using DevExpress.Xpf.Editors;
using Application = System.Windows.Application;
using BrokerDataClasses.DTS2;

namespace Broker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NotifiableRibbonWindow, IOpenDocuments, IProgress
    {
        #region КОПИРОВАНИЕ
        /// <summary>
        /// Copies the graph groups chosen by the check flags from the given source values into
        /// goods item o. With clear set, each chosen target is emptied first. Otherwise most groups
        /// are filled only when the target is still empty, so existing data wins. G40 documents are
        /// merged without duplicates, and G37 is always assigned. For example, with clear false and
        /// o.g43.CodePlase already set, G43 is left as it is.
        /// </summary>
        private void CopyGraphsToListofKDT(GTDGoody o, G40 g40, G44 g44, string g322, Containers gContainers, G43 g43, GoodsItemDeliveryTerms2 g315, G37 g37,
            bool clear, bool chkGr31_5, bool chkG32, bool chkG37, bool ch40, bool chkG43, bool chkG44,
            bool chkContainers)
        {
            if (ch40)
            {
                if (clear)
                {
                    o.g40.List.Clear();
                }

                foreach (var d in g40.List)
                {
                    // An entry counts as a duplicate only when all ten fields match, so a source
                    // document that differs only in NetWeight is added as a new entry.
                    bool found = o.g40.List.Any(d2 => d.CodeCustom == d2.CodeCustom &&
                                                                      d.DocDate == d2.DocDate &&
                                                                      d.DocNumber == d2.DocNumber &&
                                                                      d.GoodNumber == d2.GoodNumber &&
                                                                      d.CountryCustom == d2.CountryCustom &&
                                                                      d.DocCode == d2.DocCode &&
                                                                      d.DopSostav == d2.DopSostav &&
                                                                      d.DocName == d2.DocName &&
                                                                      d.CustomsCost == d2.CustomsCost &&
                                                                      d.NetWeight == d2.NetWeight);

                    if (!found)
                    {
                        // The added entry is a new DocG40 owned by o and filled through Assign,
                        // not the source object itself.
                        var d3 = new DocG40(o);
                        d3.Assign(d);
                        o.g40.List.Add(d3);
                    }
                }
            }
            if (chkG44)
            {
                // The resolution is resolved once for the goods item and passed to every merge
                // call in the loop.
                var dtResolution = ResolveGoodyDtResolution(o);

                if (clear)
                {
                    o.g44.List.Clear();
                }
                // BeginLoad and EndLoad bracket the whole batch, and the finally block makes sure
                // EndLoad runs even if a merge throws.
                o.g44.BeginLoad();
                try
                {
                    foreach (var g in g44.List)
                    {
                        var merged = TryMergeG44Document(o, g, false, dtResolution);
                        // NDS rates are recalculated only after a merge that returned true, and
                        // only when AutoCalcG47 is on; a null fData counts as off.
                        if (merged && (fData?.AutoCalcG47 ?? false))
                        {
                            o.GetNDSRates(true);
                        }
                    }
                }
                finally
                {
                    o.g44.EndLoad();
                }
            }
            if (chkContainers)
            {
                if (clear)
                {
                    o.g31.Containers.ContainerQuantity = 0;
                    o.g31.Containers.ContainerType = "";
                    o.g31.Containers.ContainerInfo.Clear();
                }

                // All three container fields must be empty before anything is copied, so without
                // clear any existing container data blocks the whole group.
                if ((o.g31.Containers.ContainerQuantity == 0)
                    && string.IsNullOrEmpty(o.g31.Containers.ContainerType)
                    && ( o.g31.Containers.ContainerInfo.Count == 0))
                {
                    o.g31.Containers.ContainerQuantity = gContainers.ContainerQuantity;
                    o.g31.Containers.ContainerType = gContainers.ContainerType;
                    foreach (var ci in gContainers.ContainerInfo)
                    {
                        // Each ContainerInfo is recreated with o as its owner and filled through
                        // Assign.
                        var ci1 = new ContainerInfo(o);
                        ci1.Assign(ci);
                        o.g31.Containers.ContainerInfo.Add(ci1);
                    }
                }
            }
            if (chkG43)
            {
                if (clear)
                {
                    o.g43.CodePlase = "";
                    o.g43.CodeR = "";
                }
                // G43 is assigned only when both codes are empty; one filled code keeps the target
                // unchanged.
                if (string.IsNullOrEmpty(o.g43.CodePlase) && string.IsNullOrEmpty(o.g43.CodeR))
                {
                    o.g43.Assign(g43);
                }
            }
            // With clear, g32_2 is always overwritten, even with an empty source value; without
            // it, the value is filled only when the target is empty.
            if (chkG32)
            {
                if (clear)
                {
                    o.g32_2 = g322;
                }
                else
                {
                    if (string.IsNullOrEmpty(o.g32_2))
                    {
                        o.g32_2 = g322;
                    }
                }
            }

            if (chkGr31_5)
            {
                if (clear)
                {
                    o.g31.GoodsItemDeliveryTerms2.GoodsItemDeliveryTermsList.Clear();
                }

                // The delivery terms are assigned only when the target list has no entries.
                if (o.g31.GoodsItemDeliveryTerms2.GoodsItemDeliveryTermsList.Count == 0)
                {
                    o.g31.GoodsItemDeliveryTerms2.Assign(g315);
                }
            }
            if (chkG37)
            {
                // G37 is assigned whenever its flag is set, whatever the clear flag and the
                // target's current content.
                o.g37.Assign(g37);
            }
        }

        /// <summary>
        /// Loads declaration id into fData and turns it into an unsaved copy. It resets the
        /// identity, status and owner, and asks the user whether to move the dates to today and
        /// whether to clear extra charges in the cost table. A resolution conversion copy skips the
        /// date question and transforms the data instead.
        /// </summary>
        public void CreateCopy(Guid id)
        {
            LoadGTD(id);

            bool wasResolution1ConvertedToRed2Copy;

            DtResolution latestDtsResolution;
            Resolution2ConversionCopyMarker copyContextMarker;

            // The conversion path runs only when both ambient slots hold values, the marker is
            // enabled, the loaded declaration is resolution 1 and the latest DTS resolution is 2.
            // If either slot is missing, a plain copy is made.
            wasResolution1ConvertedToRed2Copy =
                Ambient.Slot<DtResolution>.TryGet(out latestDtsResolution) &&
                Ambient.Slot<Resolution2ConversionCopyMarker>.TryGet(out copyContextMarker) &&
                copyContextMarker.IsEnabled &&
                fData.Resolution == (int)DtResolution.Former &&      // Источник: резолюция 1
                latestDtsResolution == DtResolution.Modern;          // Цель: резолюция 2

            if (wasResolution1ConvertedToRed2Copy)
            {
                // This runs right after LoadGTD, before the identity reset below, so the DTS copy
                // reads the loaded ID and NumID from fData.
                PrepareDtsCopyForResolutionConversion(id);
            }

            // Clearing both fData.ID and the fDataID field makes the next save insert a new
            // declaration.
            fData.ID = fDataID = Guid.Empty;
            fData.NumID = "";
            fData.IsReadOnly = false;
            // Status 2 is the numbered state that blocks deletion, so a numbered resolution 1
            // source loses its gA number and customs office in the copy.
            if (fData.Resolution == (int) DtResolution.Former && fData.Status == 2)
            {
                fData.gA.Num = "";
                fData.gA.TO = "";
            }
            fData.Status = 1;
            fData.UserID = AppData.UserID;
            fData.fDocTypeID = 2;
            fData.DocumentCloudVersion = 0;

            if (wasResolution1ConvertedToRed2Copy)
            {
                // Only the date part is kept, so the check below reacts to a change of day, not to
                // a change of time.
                DateTime g15Before = fData.gA.Date.Date;

                GTDService.TransformDataResolution2(fData);
                GTDService.TransformDts2Graph8CompatibilityFields(fDTS2);

                // If the resolution 2 transform moved gA.Date to another day, a DTS validity check
                // is marked as pending; otherwise the flag is cleared.
                fPendingDtsValidityCheckAfterResolution2DateChange = (g15Before != fData.gA.Date.Date);
            }
            else
            {
                fPendingDtsValidityCheckAfterResolution2DateChange = false;
            }

            // yes stays false on a conversion copy, so the dates produced by the transform are not
            // overwritten with today.
            var yes = false;
            if (!wasResolution1ConvertedToRed2Copy)
            {
                yes = MessageBox.Show("Поменять дату заполнения (гр. 54) и дату расчета (гр. А) на текущую дату?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
            }
            if (yes)
            {
                fData.g50_g54.ExecutionDate = DateTime.Today;
                fData.gA.Date = DateTime.Today;
                fData.ReportDate = DateTime.Today;
                // A VTO declaration gets gA number "1", and any other gets an empty number.
                fData.gA.Num = fData.VTO_sign ? "1" : "";
                fData.gA.TO = "";
            }
            fData.DTuslovnijvipusk = 0;
            fData.KDTReport = 0;
            fData.Goodys.ForEach(s =>
            {
                s.g31.GoodsGroupDescription.List.ForEach(d =>
                {
                    // The same value is read and written back, so the OriginalInvoiceCost setter
                    // runs for every goods description entry.
                    var o = d.OriginalInvoiceCost;
                    d.OriginalInvoiceCost = o;
                });
            });

            fData.AllowShowPromotion = true;

            // The question is asked only when the cost table has content. An empty table, or a No
            // answer, takes the Reset(fData, true) branch.
            if (!fData.TableCosts.IsEmpty()
                && MessageBox.Show("Удалить из Общей таблицы расходов дополнительные доначисления и вычеты?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                fData.TableCosts.Reset(fData);
            }
            else
            {
                fData.TableCosts.Reset(fData, true);
            }
            // Goods items are recalculated after either reset.
            fData.TableCosts.RecalcGoodys();
        }

        /// <summary>
        /// Подготовка копии ДТС при конвертации декларации из резолюции 1 в резолюцию 2.
        /// </summary>
        private void PrepareDtsCopyForResolutionConversion(Guid sourceDeclarationId)
        {
            // Leaves fDTS and fDTS2 untouched when there is no declaration or no source id.
            if (fData == null || sourceDeclarationId == Guid.Empty)
            {
                return;
            }

            Guid dtsId = Guid.Empty;
            int dtsMethod = 0;
            // Picks the most recently created, not deleted DTS owned by the source declaration.
            const string sql = "select top 1 ID, Method from DTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc";
            using (var cmd = new SqlCommand())
            {
                cmd.Connection = Sector.Core.MSSQLUtils.Connection;
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("Owner", (int)DocumentType.Declaration);
                cmd.Parameters.AddWithValue("OwnerID", sourceDeclarationId);

                using (var reader = cmd.ExecuteReader())
                {
                    // A declaration without a DTS keeps the current fDTS and fDTS2.
                    if (!reader.HasRows)
                    {
                        return;
                    }

                    reader.Read();
                    // The columns are cast directly, so the query must return a non-null Guid ID
                    // and an int Method.
                    dtsId = (Guid)reader["ID"];
                    dtsMethod = (int)reader["Method"];
                }
            }
            if (dtsId == Guid.Empty)
            {
                return;
            }

            // Method 1 is loaded as DTS1 into fDTS. Every other method value is loaded as
            // DTSout_CUType into fDTS2.
            if (dtsMethod == 1)
            {
                var dts = new BrokerDataClasses.DTS.DTS1((BrokerDataClasses.BrokerSaveObject)null, 1, false, this, null);
                dts.ID = dtsId;
                dts.Load();

                // Clearing the loaded ID turns it into a new DTS, and it is re-owned by the
                // current declaration and user.
                dts.ID = Guid.Empty;
                dts.Owner = (int)DocumentType.Declaration;
                dts.OwnerID = fData.ID;
                dts.UserID = AppData.UserID;
                dts.GTDDocumentID = fData.NumID;

                // Only one of fDTS and fDTS2 is left set, matching the method that was loaded.
                fDTS2 = null;
                fDTS = dts;

                // SetReferenceDTS runs before the customs value is taken from fData into the new
                // DTS1.
                SetReferenceDTS();
                ((BrokerDataClasses.DTS.DTS1)fDTS).AssignCustomsValue(fData);
            }
            else
            {
                // DT is set before Load and again after it, so the loaded object points at fData
                // after Load as well.
                var dts = new DTSout_CUType((Sector.Core.SaveObject)null)
                {
                    ID = dtsId,
                    DT = fData
                };
                dts.Load();

                dts.ID = Guid.Empty;
                dts.OwnerID = fData.ID;
                dts.UserID = AppData.UserID;
                dts.DT = fData;
                dts.GTDDocumentID = fData.NumID;

                // The graph 8 compatibility fields are brought to the resolution 2 form on the
                // copy before it becomes fDTS2.
                GTDService.TransformDts2Graph8CompatibilityFields(dts);

                fDTS = null;
                fDTS2 = dts;
            }
        }
        #endregion



        /// <summary>
        /// Saves the open declaration as a template. Under template doc type 1000 it gets an empty
        /// identity, status 1 and the name typed in the dialog as its comment. The real identity,
        /// number, doc type, comment and status are put back afterwards.
        /// </summary>
        private void bSaveAsTemplate_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            SaveFocusedElement();
            CloseGraphs();

            CreateTemplateWindow w = new CreateTemplateWindow();
            w.Owner = this;
            // The suggested name is the direction name, the regime code and today's date in
            // dd.MM.yyyy format.
            w.Value = $"{fData.Regime.DirectionName} {fData.Regime.RegimeCode} {DateTime.Today.ToString("dd.MM.yyyy")}";
            if ((bool)w.ShowDialog())
            {
                Metrics.Inc("dt_tools_save_as_template");

                // These values are saved first so the finally block can restore the open
                // declaration after the template save.
                Guid id = fData.ID;
                string numIdSaved = fData.NumID;
                int docTypeId = fData.DocTypeID;
                string commentSaved = fData.Comment;
                int status = fData.Status;
                fData.ID = Guid.Empty;
                fData.NumID = "";
                fData.Status = 1;
                fData.fDocTypeID = 1000;
                fData.Comment = w.Value;
                // The finally block restores fData, including the fDataID field, even when
                // BuildXmlProperties or Save throws. The success message is then skipped.
                try
                {
                    fData.BuildXmlProperties();
                    fData.Save();
                }
                finally
                {
                    fData.fDocTypeID = docTypeId;
                    fData.ID = fDataID = id;
                    fData.NumID = numIdSaved;
                    fData.Comment = commentSaved;
                    fData.Status = status;
                }
                MessageBox.Show(this, "Декларация доступна в списке шаблонов.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Loads template id and turns it into a new working declaration. It sets doc type 2,
        /// clears the identity and number, and sets status 1 and the current user. If the user
        /// agrees, the gA and graph 54 dates move to today.
        /// </summary>
        public void CreateFromTemplate(Guid id)
        {
            LoadGTD(id);
            fData.fDocTypeID = 2;
            fData.ID = fDataID = Guid.Empty;
            fData.NumID = "";

            if (MessageBox.Show(this, "Установить текущую дату в гр.А и гр.54 ?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                fData.gA.Date = DateTime.Today;
                fData.g50_g54.ExecutionDate = DateTime.Today;
                // Moving to today also clears the gA number and customs office.
                fData.gA.Num = "";
                fData.gA.TO = "";
            }
            fData.IsReadOnly = false;
            fData.Status = 1;
            fData.UserID = AppData.UserID;
            fData.AllowShowPromotion = true;
        }

        /// <summary>
        /// Picks a delete handler from the PageInfo type of the selected tab. Nothing happens when
        /// no tab is selected, the tab has no PageInfo, or its type is not listed.
        /// </summary>
        private void bDeleteDocument_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            SaveFocusedElement();
            DXTabItem tab = Tabs.SelectedItem as DXTabItem;
            if (tab == null)
            {
                return;
            }

            PageInfo info = tab.Tag as PageInfo;
            if (info == null)
            {
                return;
            }

            switch (info.Type)
            {
                case PageInfo.PageType.GTDMain:
                case PageInfo.PageType.GTDGoodys:
                case PageInfo.PageType.ListGoodys:
                    // Declaration pages count no metric here, because Delete_DT_ItemClick counts
                    // its own.
                    Delete_DT_ItemClick(null, null);
                    break;
                case PageInfo.PageType.DTS1:
                case PageInfo.PageType.DTS2:
                case PageInfo.PageType.DTS2Main:
                case PageInfo.PageType.DTS46:
                case PageInfo.PageType.DTS56:
                case PageInfo.PageType.DTS236:
                case PageInfo.PageType.DTS3:
                case PageInfo.PageType.DTS61:
                case PageInfo.PageType.DTS4:
                    bDeleteDTS_ItemClick(null, null);
                    Metrics.Inc("dt_tools_delete_document_dts");
                    break;
                case PageInfo.PageType.KTSListGoodys:
                case PageInfo.PageType.KTSGoody:
                case PageInfo.PageType.KTS:
                    bDeleteKTS_ItemClick(null, null);
                    Metrics.Inc("dt_tools_delete_document_kts");
                    break;
                case PageInfo.PageType.KDT:
                case PageInfo.PageType.KDTGoodys:
                case PageInfo.PageType.KDTListGoodys:
                case PageInfo.PageType.KDTKTSGoodys:
                case PageInfo.PageType.KDTKTSListGoodys:
                case PageInfo.PageType.KDTKTSMain:
                    bDeleteKDT_ItemClick(null, null);

                    // If no declaration remains open after the KDT deletion, the start page is
                    // shown.
                    if (fData == null)
                    {
                        OpenStartPage();
                    }
                    Metrics.Inc("dt_tools_delete_document_kdt");
                    break;
                case PageInfo.PageType.PGC:
                case PageInfo.PageType.PGCGoodys:
                case PageInfo.PageType.PGCListGoodys:
                    bDeletePGC_ItemClick(null, null);

                    // Same rule as for KDT: with no declaration left open, the start page is
                    // shown.
                    if (fData == null)
                    {
                        OpenStartPage();
                    }
                    Metrics.Inc("dt_tools_delete_document_pgc");
                    break;
            }
        }

        /// <summary>
        /// Deletes the open declaration only for its creator and only while it is not numbered
        /// (status 2). If the user is authorized, the cloud copy is deleted first. A cloud error
        /// stops the method before anything local is touched.
        /// </summary>
        private void Delete_DT_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (!fData.UserID.Equals(AppData.UserID))
            {
                MessageBox.Show("Невозможно удалить декларацию созданную другим пользователем!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (fData.Status == 2)
            {
                MessageBox.Show("Невозможно удалить декларацию с присвоенным номером декларации!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var r = MessageBox.Show("Удалить декларацию на товары?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (r == MessageBoxResult.OK)
            {
                using (var sc = Bootstrap.Container.CreateScope())
                {
                    ICloudService cloud = sc.Resolve<ICloudService>();
                    if (AppData.IsAuthorized)
                    {
                        try
                        {
                            // The async cloud call runs on a pool thread and the UI thread blocks
                            // until it ends, so its continuation does not need the blocked UI
                            // thread.
                            Task.Run(async () => { await cloud.DeleteDeclaration(fData.ID); }).GetAwaiter().GetResult();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Произошла ошибка при удалении декларации (" + ex.Message + ")", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                    }

                    // Останавливаем авто-сохранение перед удалением
                    fGTDAutoSaver.Stop();
                    fDTSAutoSaver.Stop();
                    fKTSAutoSaver.Stop();
                    fKDTAutoSaver.Stop();
                    fPGCAutoSaver.Stop();

                    // The document lock is released before the declaration is moved to the trash
                    // and the sync info is reset.
                    DocLocker.Close(fData.ID, DocumentType.Declaration);
                    BrokerDataClasses.GTD.DeleteToTrash(fData.ID);
                    InitSyncInfo();

                    // Handlers are unregistered before fData is dropped, and the buttons and tabs
                    // are then rebuilt for the empty state.
                    fData.UnregisterEventHandlers();
                    fData = null;
                    RefreshStateButtons();
                    Tabs.Items.Clear();
                    OpenStartPage();
                }
            }
            // The metric is counted on every call that gets past the two checks, including a
            // cancelled confirmation.
            Metrics.Inc("dt_tools_delete_document_gtd");
        }

        private void SummaryWindow_Closed(object sender, EventArgs e)
        {
            // Dropping the reference makes the next bSumInfo click create a fresh window.
            fSummaryWindow = null;
        }

        /// <summary>
        /// Shows the single summary window, creating it on first use. It is placed 20 pixels from
        /// the right edge of the primary screen, 50 pixels from the top.
        /// </summary>
        private void bSumInfo_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_sum_info");
            SaveFocusedElement();
            if (fSummaryWindow == null)
            {
                fSummaryWindow = new SummaryWindow();
                fSummaryWindow.Closed += SummaryWindow_Closed;
                fSummaryWindow.Left = SystemParameters.PrimaryScreenWidth - fSummaryWindow.Width - 20;
                fSummaryWindow.Top = 50;
                fSummaryWindow.Owner = this;
            }
            UpdateSumInfo();
            fSummaryWindow.Show();
        }

        /// <summary>
        /// Points the summary window at the data of the active tab and refreshes it. Nothing is
        /// done when the window is closed or no tab or PageInfo is found.
        /// </summary>
        private void UpdateSumInfo()
        {
            if (fSummaryWindow == null)
            {
                return;
            }

            DXTabItem tab = Tabs.SelectedItem as DXTabItem;
            if (tab == null)
            {
                return;
            }

            PageInfo info = tab.Tag as PageInfo;
            if (info == null)
            {
                return;
            }
            switch (info.Type)
            {
                case PageInfo.PageType.GTDMain:
                case PageInfo.PageType.GTDGoodys:
                case PageInfo.PageType.ListGoodys:
                    fSummaryWindow.DataSource = fData;
                    break;
                case PageInfo.PageType.DTS1:
                case PageInfo.PageType.DTS2:
                case PageInfo.PageType.DTS3:
                case PageInfo.PageType.DTS4:

                    // DTS pages return here, so the window is not refreshed and keeps its previous
                    // data.
                    return;
                case PageInfo.PageType.KTS:
                case PageInfo.PageType.KTSGoody:

                    // KTS pages also return without a refresh.
                    return;
                case PageInfo.PageType.KDT:
                case PageInfo.PageType.KDTGoodys:
                case PageInfo.PageType.KDTListGoodys:
                    fSummaryWindow.DataSource = fKDT;
                    break;
            }

            // Page types not listed in the switch still reach this refresh, using whatever
            // DataSource was set before.
            fSummaryWindow.RefreshContent();
        }

        /// <summary>
        /// Asks which goods to include, then builds the revision act report from the indexes of the
        /// selected goods. A cancelled dialog builds nothing.
        /// </summary>
        private void bRevision_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_revision");
            SaveFocusedElement();
            if (fData == null)
            {
                return;
            }
            var w = new Wares(fData, true);
            w.Title = "Укажите товары которые следует выгружать в Акт";
            w.ShowDialog();
            ActRevision r = null;
            if (w.DialogResult==true)
            { 
            r = new ActRevision(fData, w.WareDatas.Where(s => s.IsSelected).Select(s => s.Index).ToList());     
            r.GetReport();
            }

        }

        /// <summary>
        /// Same selection flow as bRevision_ItemClick, but builds the MPO form of the act.
        /// </summary>
        private void bRevisionMPO_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_revision_mpo");
            SaveFocusedElement();
            if (fData == null)
            {
                return;
            }
            var w = new Wares(fData, true);
            w.Title = "Укажите товары которые следует выгружать в Акт";
            w.ShowDialog();
            ActRevision r = null;
            if (w.DialogResult == true)
            {
                r = new ActRevision(fData, w.WareDatas.Where(s => s.IsSelected).Select(s => s.Index).ToList());
                r.GetReportMPO();
            }
        }

        /// <summary>
        /// Runs a two-step dialog loop: goods selection, then the notification details. The details
        /// window can send the user back to goods selection.
        /// </summary>
        private void bNotification130_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_notification130");
            SaveFocusedElement();
            if (fData == null)
            {
                return;
            }

            var rows = Notification130GoodsWindow.LoadRows(fData);
            var notification = new NotificationResolution130();
            notification.Declarant = NotificationResolution130.GetDeclarantG14(fData);
            // A declaration without g14 gives a null organization name.
            notification.OrganizationName = fData.g14 is null ? null : fData.g14.OrganizationName;
            // The notification date is today, formatted as dd.MM.yyyy.
            notification.DateText = DateTime.Now.ToString("dd.MM.yyyy");

            var groupingUpdated = false;
            var isFirstStep = true;

            while (true)
            {
                if (isFirstStep)
                {
                    var goodsWindow = new Notification130GoodsWindow(rows);
                    var dialogResult = goodsWindow.ShowDialog();
                    if (dialogResult == true)
                    {
                        // Selected rows are keyed by good id, so a repeated id keeps the subpoint
                        // of the last selected row.
                        var groupingByGoodId = new Dictionary<Guid, string>();
                        foreach (var row in rows)
                        {
                            if (row.IsSelected)
                            {
                                groupingByGoodId[row.id] = row.Subpoint;
                            }
                        }

                        notification.Blocks = NotificationResolution130.BuildBlocks(fData, groupingByGoodId);
                        notification.SelectedGoodsCount = groupingByGoodId.Count;
                        groupingUpdated = true;
                    }
                    else if (!groupingUpdated)
                    {
                        return;
                    }

                    isFirstStep = false;
                }

                var detailsWindow = new Notification130DetailsWindow(notification);
                detailsWindow.ShowDialog();
                // The loop ends unless the details window asked to return to goods selection.
                if (!detailsWindow.GoToGoodsSelection)
                {
                    break;
                }

                isFirstStep = true;
            }
        }

        /// <summary>
        /// Opens the goods list as a non-modal window owned by the main window.
        /// </summary>
        private void bGoodsList_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_goods_list");
            SaveFocusedElement();
            var w = new Wares(fData, false);
            w.Owner = this;
            w.Show();
        }

        private void AmountWindow_Closed(object sender, EventArgs e)
        {
            // Dropping the reference makes the next amount click create a new window.
            fAmountWindow = null;
        }

        /// <summary>
        /// Shows the single amount window, creating it on first use at 100 pixels from the top. Its
        /// data source is reset and Init runs again on every click.
        /// </summary>
        private void bAmountInfo_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_amount_info");
            SaveFocusedElement();
            if (fAmountWindow == null)
            {
                fAmountWindow = new AmountWindow();
                fAmountWindow.Closed += AmountWindow_Closed;
                fAmountWindow.Left = SystemParameters.PrimaryScreenWidth - fAmountWindow.Width - 20;
                fAmountWindow.Top = 100;
                fAmountWindow.Owner = this;
            }
            fAmountWindow.DataSource = fData;
            fAmountWindow.Init();
            fAmountWindow.Show();
        }

        /// <summary>
        /// Builds the Excel report from the td_Report.xlsx template in the Templates folder under
        /// GetPath and opens the saved file through the shell.
        /// </summary>
        private void bSpec_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "*.xlsx|*.xlsx";
            string path = GetPath();
            if ((bool)sfd.ShowDialog())
            {
                try
                {
                    Metrics.Inc("dt_tools_spec_excel");
                    string tpath = path + "Templates\\td_Report.xlsx";
                    SaveToExcelFile(sfd.FileName, tpath);
                }
                catch (Exception ex)
                {
                    // A report error is shown and ends the method, so the file is not opened.
                    MessageBox.Show(this, $"Во время создания отчета произошла ошибка: \"{ex.Message}\"");
                    return;
                }
                try
                {
                    // Starting the saved .xlsx path lets the shell open it in its associated
                    // program. Errors here are reported separately from report errors.
                    ProcessStartInfo pi = new ProcessStartInfo(sfd.FileName);
                    Process pr = System.Diagnostics.Process.Start(pi);
                }
                catch (Exception ex2)
                {
                     MessageBox.Show(this, $"Ошибка открытия файла в Excel: \"{ex2.Message}\"");
                }
            }
        }

    }
}
