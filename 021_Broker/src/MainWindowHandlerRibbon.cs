/*
 * Recomputes the enabled and visible state of ribbon buttons, groups and pages from two inputs:
 * the PageInfo of the selected tab and which document fields (fData, fKDT, fKTS, fKdtkts, fPGC,
 * fDTS, fDTS2) are non-null. Base rules are applied first, one per button. Later blocks then
 * override them: date-based list-goods branches, function-blocking checks from
 * BlockFunctionsService, share-key visibility, and a final read-only rule for bShare. Because a
 * later assignment silently replaces an earlier one, moving a block changes the result. When no
 * tab is selected, or the tab carries no PageInfo, the method stops early and leaves every button
 * as it was.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Grid;
using System.Windows.Shell;
using BrokerDataClasses;
using Core;
using Stat;
using CommonLib;
using Sector.Account;
using UserControl = System.Windows.Controls.UserControl;
using BrokerDataClasses.Service;

namespace Broker
{
    public partial class MainWindow
    {
        internal void RefreshStateButtons()
        {
            // These two updates run before the early return, so they still happen when no tab or
            // page info is available.
            UpdateMainExportButton();
            UpdateVersionsHistoryOnboardingAnimation();

            // The `as` cast yields null when the selected item is not a DXTabItem, and that leads
            // to the early return below.
            DXTabItem item = Tabs.SelectedItem as DXTabItem;

            PageInfo pageInfo = null;
            if (item != null)
                pageInfo = item.Tag as PageInfo;
            // This is the early exit. Every state assigned further down keeps its value from the
            // previous call.
            if (pageInfo == null)
                return;


            // Visibility depends only on authorization. Enabling also needs a loaded,
            // non-edit-restricted document, and short-circuit && keeps IsEditRestricted from being
            // read on a null fData.
            tlbVersionsHistory.IsVisible = AppData.IsAuthorized;
            tlbVersionsHistory.IsEnabled = AppData.IsAuthorized && fData != null && !fData.IsEditRestricted;


            // This is the inverse of most rules here: loading files is possible only while no
            // document is loaded.
            bLoadFiles.IsEnabled = (fData == null);
            bNTR_Check.IsEnabled = fData != null;
            bNTR_table.IsEnabled = fData != null;
            bExportEL_ASYCUDA.IsEnabled = fData != null;
            bIpmportG44fromG40.IsEnabled = (fData != null);
            bGTD.IsEnabled = (fData != null);
            bGTDGoodys.IsEnabled = (fData != null);
            // Enabled if any of five document fields is set, but PGC pages override it to false.
            // For example, with fPGC set on a PGCGoodys tab, this line yields true and the next
            // condition turns it off.
            bGoodys.IsEnabled = (fData != null || fKDT != null || fKTS != null || fKdtkts != null || fPGC != null);
            if (pageInfo.Type == PageInfo.PageType.PGC || pageInfo.Type == PageInfo.PageType.PGCGoodys || pageInfo.Type == PageInfo.PageType.PGCListGoodys)
                bGoodys.IsEnabled = false;
            bExportEL.IsEnabled = (fData != null || fKDT != null || fKTS != null || fKdtkts != null);
            bDTS1.IsEnabled = (fData != null);
            bKDT.IsEnabled = (fData != null);
            bPGC.IsEnabled = (fData != null);
            bKTS.IsEnabled = (fData != null);
            // Shown when a KTS exists, or when the KTS-hiding setting is off. Only when both fail
            // is the button hidden.
            bKTS.IsVisible = (HasKTS()) || (!AppData.Properties.KtsProperty.Hide_KTS);
            // Both auto-fill buttons require the transition-period flag in addition to their own
            // document being loaded.
            bAutoFillWin.IsEnabled = fData != null && AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT_5_8_0;
            bAutoFillWin_kdt.IsEnabled = fKdtkts != null && AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT_5_8_0;

            PageShare.IsVisible = fData != null;
            bRevision.IsEnabled = fData != null;
            bRevisionMPO.IsEnabled = fData != null;
            bNotification.IsEnabled = fData != null;
            bNotification130.IsEnabled = fData != null;
            bDocOptions.IsEnabled = fData != null;
            bCopyGraph.IsEnabled = fData != null;
            bCopyGoods.IsEnabled = fData != null;
            bSortGoodys.IsVisible = fData != null;
            bReportBuhGTM.IsEnabled = fData != null;

            // Enabled only for a loaded document viewed on a GTDMain, GTDGoodys or ListGoodys
            // page. The same three-page test recurs for several report and calculation buttons
            // below.
            bTotalTableCosts.IsEnabled = fData != null &&
                                         (pageInfo.Type == PageInfo.PageType.GTDMain ||
                                          pageInfo.Type == PageInfo.PageType.GTDGoodys ||
                                          pageInfo.Type == PageInfo.PageType.ListGoodys);

            // Format checks need one of four document fields and must not be on any of the five
            // DTS2 page types. Note that fPGC does not count here.
            bFLK.IsEnabled = (fData != null || fKDT != null || fKTS != null || fKdtkts != null) &&
                             (pageInfo.Type != PageInfo.PageType.DTS2Main) &&
                             (pageInfo.Type != PageInfo.PageType.DTS236) &&
                             (pageInfo.Type != PageInfo.PageType.DTS46) &&
                             (pageInfo.Type != PageInfo.PageType.DTS56) &&
                             (pageInfo.Type != PageInfo.PageType.DTS61);
            // The property pattern matches only a non-null fData whose IsReadOnly is true, so a
            // read-only document disables checks even when the rule above enabled them.
            if (fData is {IsReadOnly: true})
                bFLK.IsEnabled = false;

            bNR.IsEnabled = fData != null;

            bGTDG47.IsEnabled = (fData != null) && (pageInfo.Type == PageInfo.PageType.GTDMain || pageInfo.Type == PageInfo.PageType.GTDGoodys || pageInfo.Type == PageInfo.PageType.ListGoodys);
            bGTDG47_calcpersent.IsEnabled = (fData != null) && (pageInfo.Type == PageInfo.PageType.GTDMain || pageInfo.Type == PageInfo.PageType.GTDGoodys || pageInfo.Type == PageInfo.PageType.ListGoodys);
            bViewCurrencyRate.IsEnabled = (fData != null) || (fKDT != null) || (fKdtkts != null) || (fPGC != null);


            // Numbering is possible only for a saved document. Short-circuit && keeps IsNew from
            // being read when fData is null.
            bSetNum.IsEnabled = (fData != null) && (!fData.IsNew);

            // Save and Save All share the same condition: any of six document fields being loaded.
            bSave.IsEnabled = (fData != null)
                              || (fDTS != null)
                              || (fKDT != null)
                              || (fKdtkts != null)
                              || (fKTS != null)
                              || (fPGC != null);
            // This re-derives the page type from item.Tag, which gives the same result as testing
            // pageInfo.Type for GTDMain or GTDGoodys, since pageInfo already came from that tag.
            bSaveAs.IsEnabled = ((fData != null) && (item != null) && (item.Tag is PageInfo) &&
                                 ((((PageInfo) item.Tag).Type == PageInfo.PageType.GTDMain) ||
                                  (((PageInfo) item.Tag).Type == PageInfo.PageType.GTDGoodys)));

            bSaveAll.IsEnabled = (fData != null)
                                 || (fDTS != null)
                                 || (fKDT != null)
                                 || (fKdtkts != null)
                                 || (fKTS != null)
                                 || (fPGC != null);
            bSaveToFile.IsEnabled = (fData != null);
            bShareSaveToFileOld.IsEnabled = (fData != null);
            bShareSaveToFile.IsEnabled = (fData != null);

            bSaveAsTemplate.IsEnabled = (fData != null);
            bDeleteDocument.IsEnabled = (fData != null) || (fKDT != null) || (fKTS != null) || (fKdtkts != null) || (fPGC != null);

            bCreateTransit.IsEnabled = (fData != null);
            bCreateMDP.IsEnabled = (fData != null);
            bSendToMDP.IsEnabled = (fData != null);

            bRound.IsEnabled = (fData != null) && (pageInfo.Type == PageInfo.PageType.GTDMain ||
                         pageInfo.Type == PageInfo.PageType.GTDGoodys ||
                         pageInfo.Type == PageInfo.PageType.ListGoodys);
            
            bListGoodys.IsVisible = (fData != null);
            // Both operands are lifted: a null fData makes the date comparison false and
            // IsListGoodys == false also false, so the else branch runs. In that case bListGoodys
            // is already hidden above, and the in/out buttons are hidden by their fData checks. A
            // document dated on or after the fixed cutoff that is not a list-goods document gets
            // all list buttons disabled, and the in/out ones hidden.
            if (fData?.gA.Date >= new DateTime(2020, 2, 1) && fData?.IsListGoodys == false)
            {
                bListGoodys.IsEnabled = false;
                bListOutDT.IsVisible = false;
                bListInDT.IsVisible = false;
                bListOutDT.IsEnabled = false;
                bListInDT.IsEnabled = false;
            }
            else
            {
                bListGoodys.IsEnabled = true;
                bListOutDT.IsEnabled = true;
                bListInDT.IsEnabled = true;

                // Visibility of the in/out buttons is decided only in this branch. The in button
                // shows on main or goods pages, the out button only on the list page.
                bListInDT.IsVisible = ((fData != null) && (pageInfo.Type == PageInfo.PageType.GTDMain ||
                                                           pageInfo.Type == PageInfo.PageType.GTDGoodys));
                bListOutDT.IsVisible = ((fData != null) && pageInfo.Type == PageInfo.PageType.ListGoodys);
            }

            bSpec.IsEnabled = (fData != null);
            bSpec_ex.IsEnabled = (fData != null);
            bReportPdf.IsEnabled = (fData != null);
            bReportBuhPdf.IsEnabled = (fData != null);
            bReportFreeStoreGTM.IsEnabled = (fData != null) &&
                                            (pageInfo.Type == PageInfo.PageType.GTDMain ||
                                             pageInfo.Type == PageInfo.PageType.GTDGoodys ||
                                             pageInfo.Type == PageInfo.PageType.ListGoodys);

            // Called here, after the DT list-goods buttons have been set.
            ChangeButtonListGoodys();

            // Enabled always mirrors visibility for these two buttons, so each depends only on its
            // document field.
            bGTDAndKDT.IsVisible = (fKDT != null) || (fKdtkts != null);
            bGTDAndKDT.IsEnabled = bGTDAndKDT.IsVisible;
            bGTDAndKTS.IsVisible = (fKTS != null);
            bGTDAndKTS.IsEnabled = bGTDAndKTS.IsVisible;

            // Goods sorting is allowed in three cases: a DT on its main or goods page, a KDT on
            // its pages, or a KTS on its pages. Each document is checked against its own page
            // types only.
            bSortG44.IsEnabled = ((item != null) && ((fData != null) && (pageInfo.Type == PageInfo.PageType.GTDMain || pageInfo.Type == PageInfo.PageType.GTDGoodys))) ||
                                 ((fKDT != null) && (pageInfo.Type == PageInfo.PageType.KDT || pageInfo.Type == PageInfo.PageType.KDTGoodys)) ||
                                 (fKTS != null && (pageInfo.Type == PageInfo.PageType.KTS || pageInfo.Type == PageInfo.PageType.KTSGoody));
            bGoodysFromOtherDt.IsEnabled = ((item != null) && ((pageInfo.Type == PageInfo.PageType.GTDMain) || (pageInfo.Type == PageInfo.PageType.GTDGoodys) || (pageInfo.Type == PageInfo.PageType.ListGoodys)));

            // Shown only with a DTS2 whose customs cost method code is not "*", viewed on one of
            // the five DTS2 page types.
            bTableCostsDTS2.IsVisible = ((item != null) && (fDTS2 != null) && fDTS2.CustomsCostMethodCode != "*" && ((pageInfo.Type == PageInfo.PageType.DTS2Main) || (pageInfo.Type == PageInfo.PageType.DTS236) ||
                    (pageInfo.Type == PageInfo.PageType.DTS46) || (pageInfo.Type == PageInfo.PageType.DTS56) || (pageInfo.Type == PageInfo.PageType.DTS61)));

            // Printing depends only on the page type, never on which document field is loaded.
            bPrint.IsEnabled = ((item != null) && ((pageInfo.Type == PageInfo.PageType.GTDMain) || (pageInfo.Type == PageInfo.PageType.GTDGoodys) || (pageInfo.Type == PageInfo.PageType.ListGoodys) ||
                pageInfo.Type == PageInfo.PageType.KDTListGoodys || pageInfo.Type == PageInfo.PageType.DTS1 || pageInfo.Type == PageInfo.PageType.DTS2 ||
                pageInfo.Type == PageInfo.PageType.DTS3 || pageInfo.Type == PageInfo.PageType.DTS4 || pageInfo.Type == PageInfo.PageType.KTS || pageInfo.Type == PageInfo.PageType.KTSGoody ||
                pageInfo.Type == PageInfo.PageType.KTSListGoodys || pageInfo.Type == PageInfo.PageType.KDT || pageInfo.Type == PageInfo.PageType.KDTGoodys ||
                pageInfo.Type == PageInfo.PageType.KDTListGoodys || pageInfo.Type == PageInfo.PageType.DTS2Main || pageInfo.Type == PageInfo.PageType.DTS236 ||
                pageInfo.Type == PageInfo.PageType.DTS46 || pageInfo.Type == PageInfo.PageType.DTS56 || pageInfo.Type == PageInfo.PageType.DTS61 ||
                pageInfo.Type == PageInfo.PageType.KDTKTSMain || pageInfo.Type == PageInfo.PageType.KDTKTSGoodys || pageInfo.Type == PageInfo.PageType.KDTKTSListGoodys ||
                pageInfo.Type == PageInfo.PageType.PGC || pageInfo.Type == PageInfo.PageType.PGCGoodys || pageInfo.Type == PageInfo.PageType.PGCListGoodys));

            // Deleting rows is limited to DTS, KTS and KDT pages. It is overridden to false later
            // if declaration creation is blocked.
            bDelete.IsEnabled = (item != null) &&
                                (pageInfo.Type == PageInfo.PageType.DTS1 ||
                                pageInfo.Type == PageInfo.PageType.DTS2 ||
                                pageInfo.Type == PageInfo.PageType.DTS3 ||
                                pageInfo.Type == PageInfo.PageType.DTS4 ||
                                pageInfo.Type == PageInfo.PageType.KTS ||
                                pageInfo.Type == PageInfo.PageType.KTSGoody ||
                                pageInfo.Type == PageInfo.PageType.KTSListGoodys ||
                                pageInfo.Type == PageInfo.PageType.KDT ||
                                pageInfo.Type == PageInfo.PageType.KDTGoodys);

            bGoodsList.IsEnabled = (item != null) &&
                    (pageInfo.Type == PageInfo.PageType.GTDMain ||
                    pageInfo.Type == PageInfo.PageType.GTDGoodys ||
                    pageInfo.Type == PageInfo.PageType.ListGoodys ||
                    pageInfo.Type == PageInfo.PageType.KDTListGoodys ||
                    pageInfo.Type == PageInfo.PageType.KTSListGoodys);

            bGoods_TNVED_G40_Check.IsEnabled = (item != null) &&
                    (pageInfo.Type == PageInfo.PageType.GTDMain ||
                    pageInfo.Type == PageInfo.PageType.GTDGoodys ||
                    pageInfo.Type == PageInfo.PageType.ListGoodys ||
                    pageInfo.Type == PageInfo.PageType.KDTKTSGoodys ||
                    pageInfo.Type == PageInfo.PageType.KDTKTSListGoodys ||
                    pageInfo.Type == PageInfo.PageType.KDTKTSMain ||
                    pageInfo.Type == PageInfo.PageType.PGC ||
                    pageInfo.Type == PageInfo.PageType.PGCGoodys ||
                    pageInfo.Type == PageInfo.PageType.PGCListGoodys);

            // Copies the already computed goods-list state, so this line must stay after
            // bGoodsList is assigned.
            bAmountInfo.IsEnabled = bGoodsList.IsEnabled;

            bRelatedDocument.IsEnabled = (fData != null);

            bSumInfo.IsEnabled = (item != null) &&
                                 (pageInfo.Type == PageInfo.PageType.GTDMain ||
                                  pageInfo.Type == PageInfo.PageType.GTDGoodys ||
                                  pageInfo.Type == PageInfo.PageType.ListGoodys ||
                                  pageInfo.Type == PageInfo.PageType.KDT ||
                                  pageInfo.Type == PageInfo.PageType.KDTGoodys ||
                                  pageInfo.Type == PageInfo.PageType.KDTListGoodys ||
                                  pageInfo.Type == PageInfo.PageType.PGC ||
                                  pageInfo.Type == PageInfo.PageType.PGCGoodys ||
                                  pageInfo.Type == PageInfo.PageType.PGCListGoodys);
            bCreateStatementDt.IsEnabled = (fData != null);

            // Page visibility depends only on the page type. A KDT tab shows PageKDT even before
            // the document fields are checked.
            PageKDT.IsVisible = pageInfo.Type == PageInfo.PageType.KDT ||
                                pageInfo.Type == PageInfo.PageType.KDTGoodys ||
                                pageInfo.Type == PageInfo.PageType.KDTListGoodys ||
                                pageInfo.Type == PageInfo.PageType.KDTKTSMain ||
                                pageInfo.Type == PageInfo.PageType.KDTKTSGoodys ||
                                pageInfo.Type == PageInfo.PageType.KDTKTSListGoodys;

            PagePGC.IsVisible = pageInfo.Type == PageInfo.PageType.PGC ||
                                pageInfo.Type == PageInfo.PageType.PGCGoodys ||
                                pageInfo.Type == PageInfo.PageType.PGCListGoodys;


            bListGoodysKDT.IsEnabled = (fKDT != null) || (fKdtkts != null);
            bTotalTableCosts_kdtkts.IsEnabled = fKdtkts != null;
            bModifyList.IsEnabled = (fKDT != null) || (fKdtkts != null);

            bDetal.IsEnabled = ((fKDT != null) || (fKdtkts != null)) && (pageInfo.Type == PageInfo.PageType.KDT ||
                                pageInfo.Type == PageInfo.PageType.KDTGoodys ||
                                pageInfo.Type == PageInfo.PageType.KDTKTSMain ||
                                pageInfo.Type == PageInfo.PageType.KDTKTSGoodys);

            bDTS2TabWin.IsEnabled = fKdtkts != null;

            PageOtchet.IsVisible = pageInfo.Type == PageInfo.PageType.GTDMain ||
                                   pageInfo.Type == PageInfo.PageType.GTDGoodys ||
                                   pageInfo.Type == PageInfo.PageType.ListGoodys;

            PageOtchet_KDT.IsVisible = pageInfo.Type == PageInfo.PageType.KDTKTSMain ||
                                       pageInfo.Type == PageInfo.PageType.KDTKTSGoodys ||
                                       pageInfo.Type == PageInfo.PageType.KDTKTSListGoodys;

            // The main service page is hidden on every KTS, KDT and KDTKTS page type and shown on
            // all others.
            service_MAIN.IsVisible = !(pageInfo.Type == PageInfo.PageType.KTS ||
                                       pageInfo.Type == PageInfo.PageType.KTSGoody ||
                                       pageInfo.Type == PageInfo.PageType.KTSListGoodys ||
                                       pageInfo.Type == PageInfo.PageType.KDT ||
                                       pageInfo.Type == PageInfo.PageType.KDTGoodys ||
                                       pageInfo.Type == PageInfo.PageType.KDTListGoodys ||
                                       pageInfo.Type == PageInfo.PageType.KDTKTSMain ||
                                       pageInfo.Type == PageInfo.PageType.KDTKTSGoodys ||
                                       pageInfo.Type == PageInfo.PageType.KDTKTSListGoodys);

            Construktor.IsVisible = (pageInfo.Type == PageInfo.PageType.GTDMain) ||
                                    (pageInfo.Type == PageInfo.PageType.GTDGoodys) ||
                                    (pageInfo.Type == PageInfo.PageType.ListGoodys);

            PageKTS.IsVisible = pageInfo.Type == PageInfo.PageType.KTS ||
                                pageInfo.Type == PageInfo.PageType.KTSGoody ||
                                pageInfo.Type == PageInfo.PageType.KTSListGoodys;

            bDetal_kts.IsEnabled = (fKTS != null) && (pageInfo.Type == PageInfo.PageType.KTS ||
                                   pageInfo.Type == PageInfo.PageType.KTSGoody ||
                                   pageInfo.Type == PageInfo.PageType.KTSListGoodys);

            bPGCDetal.IsEnabled = (fPGC != null) && (pageInfo.Type == PageInfo.PageType.PGC || pageInfo.Type == PageInfo.PageType.PGCGoodys);
            bPGCModifyList.IsEnabled = (fPGC != null) && (pageInfo.Type == PageInfo.PageType.PGC || pageInfo.Type == PageInfo.PageType.PGCGoodys);

            b_importXMLfromASTANA.IsEnabled = (fData != null);
            b_importXMLfromASTANA_kdt.IsEnabled = (fData != null);
            // Shown only for a document with Resolution 1 on one of the three DT pages. The
            // Resolution 2 menu below is its counterpart over a wider set of pages.
            Menu_astana.IsVisible = (fData != null) && (fData.Resolution == 1) &&
                                    ((pageInfo.Type == PageInfo.PageType.GTDMain) || (pageInfo.Type == PageInfo.PageType.GTDGoodys) || (pageInfo.Type == PageInfo.PageType.ListGoodys));

            Menu_ElResolution2.IsVisible = (fData != null) && (fData.Resolution == 2) &&
                        ((pageInfo.Type == PageInfo.PageType.GTDMain) || (pageInfo.Type == PageInfo.PageType.GTDGoodys) || (pageInfo.Type == PageInfo.PageType.DTS1) ||
                        (pageInfo.Type == PageInfo.PageType.DTS2) || (pageInfo.Type == PageInfo.PageType.DTS3) || (pageInfo.Type == PageInfo.PageType.DTS4) ||
                        (pageInfo.Type == PageInfo.PageType.DTS236) || (pageInfo.Type == PageInfo.PageType.DTS56) || (pageInfo.Type == PageInfo.PageType.DTS61) ||
                        (pageInfo.Type == PageInfo.PageType.DTS2Main) || (pageInfo.Type == PageInfo.PageType.DTS46) || (pageInfo.Type == PageInfo.PageType.ListGoodys));

            pDTS_r2.IsVisible = (fData != null) && (fData.Resolution == 2);

            pElDTSResolution2.IsVisible = (fData != null) && (fData.Resolution == 2);

            // The three DTS tools need a DT together with either form of DTS document.
            bPrintDTS_r2.IsEnabled = (fData != null) && ((fDTS != null) || (fDTS2 != null));
            bDeleteDocumentDTS_r2.IsEnabled = (fData != null) && ((fDTS != null) || (fDTS2 != null));
            bExportDTSResolution2.IsEnabled = (fData != null) && ((fDTS != null) || (fDTS2 != null));

            pKDT_r2.IsVisible = (fKDT != null) || (fKdtkts != null);

            bDeleteKDT.IsEnabled = (fKDT != null) || (fKdtkts != null);

            pPGC_r2.IsVisible = (fPGC != null);

            bDeletePGC.IsEnabled = (fPGC != null);

            pDT_r2.IsVisible = (fData != null) && (fData.Resolution == 2);
            pDocument_r1.IsVisible = (fData != null) && (fData.Resolution == 1);


            // This repeats the cutoff logic for the combined document: a null fKdtkts makes both
            // comparisons false and falls into the else branch. That branch makes the list buttons
            // visible but enables them only for a loaded KDT or combined document on the matching
            // pages.
            if (fKdtkts?.gA.Date >= new DateTime(2020, 2, 1) && fKdtkts?.IsListGoodys == false)
            {
                bListGoodysKDT.IsEnabled = false;
                bListGoodysKDT.IsVisible = false;
                bListIn.IsEnabled = false;
                bListIn.IsVisible = false;
                bListOut.IsEnabled = false;
                bListOut.IsVisible = false;
            }
            else
            {
                bListIn.IsVisible = true;
                bListGoodysKDT.IsEnabled = true;
                bListGoodysKDT.IsVisible = true;
                // The list-in button works from main or goods pages, while the list-out button at
                // the else branch's end works only from list pages.
                bListIn.IsEnabled = ((fKDT != null) || (fKdtkts != null)) && (pageInfo.Type == PageInfo.PageType.KDT ||
                                     pageInfo.Type == PageInfo.PageType.KDTGoodys ||
                                     pageInfo.Type == PageInfo.PageType.KDTKTSMain ||
                                     pageInfo.Type == PageInfo.PageType.KDTKTSGoodys);
                bListOut.IsVisible = true;
                bListOut.IsEnabled = ((fKDT != null) || (fKdtkts != null)) && (pageInfo.Type == PageInfo.PageType.KDTListGoodys ||
                                     pageInfo.Type == PageInfo.PageType.KDTKTSListGoodys);
            }

            // Runs after the base rules so a blocked function wins. For example, bExportEL_ASYCUDA
            // set true for a loaded DT is switched back to false here. The out reason is
            // discarded.
            if (!BlockFunctionsService.Instance.CanExecuteFunction("CreateElCopyDeclaration", out _))
            {
                bExportEL_ASYCUDA.IsEnabled = false;
                bExportEL_ASYCUDA_ToCustomLocation.IsEnabled = false;
                bbExportELResolution2.IsEnabled = false;
                bExportDTSResolution2.IsEnabled = false;
            }

            // Blocking declaration creation overrides the enabled state of creation, saving,
            // import, deletion, report and send buttons assigned above.
            if (!BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out _))
            {
                bNew.IsEnabled = false;
                bSave.IsEnabled = false;
                bOpen.IsEnabled = false;
                bOpenFromFile.IsEnabled = false;
                bImportEL.IsEnabled = false;
                bSetNum.IsEnabled = false;
                bSaveAsTemplate.IsEnabled = false;
                bGoodys.IsEnabled = false;
                bDeleteDocument.IsEnabled = false;
                bDelete.IsEnabled = false;
                bDeleteDTS.IsEnabled = false;
                bDeleteKTS.IsEnabled = false;
                bDelete.IsEnabled = false;
                b_importXMLfromASTANA.IsEnabled = false;
                b_importXMLfromASTANA_kdt.IsEnabled = false;
                bNTR_table.IsEnabled = false;
                bNTR_Check.IsEnabled = false;
                bInstruction_astana.IsEnabled = false;
                bConvertToResolution2.IsEnabled = false;

                // Walks every category, page and group of the ribbon, picks the groups whose Name
                // equals one of the six listed names, and disables every item link in them. ToList
                // is needed because ForEach is a List method.
                ribbonControl1.Categories.SelectMany(c => c.Pages)
                    .SelectMany(p => p.Groups)
                    .Where(g => new[]
                    {
                        nameof(pDependentDocuments),
                        "CalcGtd",
                        nameof(Group_ChecksRib),
                        nameof(pService),
                        nameof(pConstructor),
                        nameof(pElResolution2)
                    }.Contains(g.Name))
                    .SelectMany(g => g.ItemLinks)
                    .ToList().ForEach(il => il.IsEnabled = false);

                bSpec_ex.IsEnabled = false;
                bSpec.IsEnabled = false;
                bKTG.IsEnabled = false;
                bReportPdf.IsEnabled = false;
                bReportBuhPdf.IsEnabled = false;
                bReportFreeStoreGTM.IsEnabled = false;
                bSEND_DT.IsEnabled = false;
                bSEND_DT_buh.IsEnabled = false;
                bSEND_DT_sector3.IsEnabled = false;
                bSEND_DT_FreeStore.IsEnabled = false;
                bShare.IsEnabled = false;
            }

            // A key that allows sharing swaps the send buttons for the share buttons, and the else
            // branch restores them. Only visibility changes here. After this, for an authorized
            // user with a loaded document, bShare's enabled state is reset to the inverse of
            // IsReadOnly, which can re-enable it after the blocking step above disabled it.
            if (AppData.ActiveKey != null && AppData.ActiveKey.IsAllowShare)
            {
                bSEND_DT.IsVisible = false;
                bSEND_DT_buh.IsVisible = false;
                bSEND_DT_sector3.IsVisible = false;
                bSEND_DT_FreeStore.IsVisible = false;
                bShareSaveToFileOld.IsVisible = false;
                bShare.IsVisible = true;
                bShareSaveToFile.IsVisible = true;
            }
            else
            {
                bSEND_DT.IsVisible = true;
                bSEND_DT_buh.IsVisible = true;
                bSEND_DT_sector3.IsVisible = true;
                bSEND_DT_FreeStore.IsVisible = true;
                bShareSaveToFileOld.IsVisible = true;
                bShare.IsVisible = false;
                bShareSaveToFile.IsVisible = false;
            }
            // РЕДАКТИРОВАНИЕ ДЕКЛАРАЦИИ ЗАПРЕЩЕНО
            if (AppData.IsAuthorized && fData != null)
                bShare.IsEnabled = !fData.IsReadOnly;
        }

    }
}
