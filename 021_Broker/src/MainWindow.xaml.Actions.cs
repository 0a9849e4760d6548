/*
 * Runs the main window's ribbon commands on the open customs declaration. Help and delete are
 * routed by the PageInfo type stored in the selected tab's Tag. Goods are replaced by importing an
 * .se1 copy, and chosen graphs are copied from one goods item to others. CopyGraphs drives the
 * graph copy by walking the goods list by index, and hands graph 44 to TryMergeG44Document, which
 * asks ResolveExistingG44CountryCopyBehavior how the resolution treats country codes. Several
 * paths switch document flags such as AutoCalcG47 or AutoCalcGB off for a bulk change and put the
 * saved value back afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Broker.GTD;
using Broker.KDTKTS;
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using CommonLib;
using CommonLib.Notifications;
using CommonLib.Services;
using Core;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;

namespace Broker {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, IOpenDocuments {

        /// <summary>
        /// Routes help to the page in the selected tab: GTD pages open their own help, and all
        /// three KDTKTS page types show the shared instruction. Nothing happens when no tab is
        /// selected, when the tab carries no PageInfo, or when the control does not have the type
        /// its page type implies.
        /// </summary>
        private void ShowHelp() {
            var tab = Tabs.SelectedItem as DXTabItem;
            if (tab == null)
                return;

            var t = tab.Tag as PageInfo;
            if (t == null)
                return;

            if (t.Type == PageInfo.PageType.GTDMain) {
                if (t.UC is GTDMain) {
                    var main = (GTDMain)t.UC;
                    main.OpenHelp();
                }
            }

            if (t.Type == PageInfo.PageType.GTDGoodys) {
                if (t.UC is GTDGoods) {
                    var goodys = (GTDGoods)t.UC;
                    goodys.OpenHelp();
                }
            }

            if (t.Type == PageInfo.PageType.ListGoodys) {
                if (t.UC is GTDGoodsList) {
                    var goodys = (GTDGoodsList)t.UC;
                    goodys.OpenHelp();
                }
            }

            if (t.Type == PageInfo.PageType.KDTKTSMain) {
                if (t.UC is KDTKTS_Main) {
                    ShowInstruction();
                }
            }

            if (t.Type == PageInfo.PageType.KDTKTSGoodys) {
                if (t.UC is KDTGoods) {
                    ShowInstruction();
                }
            }
            if (t.Type == PageInfo.PageType.KDTKTSListGoodys) {
                if (t.UC is KDTGoodsList) {
                    ShowInstruction();
                }
            }
        }

        /// <summary>
        /// Saves the focused element first, as the other commands here do, then opens the KDT with
        /// both flags false.
        /// </summary>
        private void bKDT_ItemClick(object sender, ItemClickEventArgs e) {
            SaveFocusedElement();
            OpenKDT(false, sender, false);
        }



        /// <summary>
        /// Sends the generic delete button to the document-specific handler for the current page.
        /// Main, goods and list-of-goods pages of one document all go to the same handler. Null
        /// sender and args are passed, so those handlers must not depend on them. Page types not
        /// listed do nothing.
        /// </summary>
        private void bDelete_ItemClick(object sender, ItemClickEventArgs e) {
            Metrics.Inc("dt_tools_delete");
            SaveFocusedElement();
            var tab = Tabs.SelectedItem as DXTabItem;
            if (tab == null)
                return;

            var t = tab.Tag as PageInfo;
            if (t == null)
                return;

            switch (t.Type) {
                case PageInfo.PageType.DTS1:
                case PageInfo.PageType.DTS2:
                case PageInfo.PageType.DTS3:
                case PageInfo.PageType.DTS4:
                    bDeleteDTS_ItemClick(null, null);
                    break;
                case PageInfo.PageType.KTS:
                case PageInfo.PageType.KTSGoody:
                case PageInfo.PageType.KTSListGoodys:
                    bDeleteKTS_ItemClick(null, null);
                    break;
                case PageInfo.PageType.KDT:
                case PageInfo.PageType.KDTGoodys:
                case PageInfo.PageType.KDTListGoodys:
                    bDeleteKDT_ItemClick(null, null);
                    break;
                case PageInfo.PageType.PGC:
                case PageInfo.PageType.PGCGoodys:
                case PageInfo.PageType.PGCListGoodys:
                    bDeletePGC_ItemClick(null, null);
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Replaces the goods of the current declaration with those from a chosen .se1 file.
        /// IsDTElCopy classifies the file: -1 aborts before anything changes, and 1 or 2 selects
        /// one of two import routines. Graph 44 of the first goods item is kept aside and written
        /// back after import. AutoCalcG47 is switched off during import and restored at the end.
        /// fData.Goodys must have at least one item.
        /// </summary>
        private void bCopyGoods_ItemClick(object sender, ItemClickEventArgs e) {
            Metrics.Inc("dt_tools_copy_goods");
            SaveFocusedElement();
            if (fData == null)
                return;
            var d = new Microsoft.Win32.OpenFileDialog() { Filter = "*.se1|*.se1", DefaultExt = "*.se1|*.se1" };

            if (d.ShowDialog() != true)
                return;

            // Saved so that both the success path and the catch block can restore the user's
            // setting.
            var isauto = fData.AutoCalcG47;

            try {
                var resultT = BrokerDataClasses.Service.GTDService.IsDTElCopy(d.FileName);
                if (resultT == -1)
                    return;

                // List goods and total-goods marks are dropped before import, so the declaration
                // has no list-of-goods structure afterwards.
                fData.ListGoodys.Clear();
                fData.IsListGoodys = false;
                foreach (var gt in fData.Goodys.Where(s => s.IsTotalGoody != false))
                    gt.IsTotalGoody = false;

                Mouse.OverrideCursor = Cursors.Wait;

                fData.AutoCalcG47 = false;
                // A separate G44 snapshot of item 1 is taken before import and assigned back
                // afterwards, so its documents survive the goods replacement.
                var g44t = new G44(fData);
                g44t.Assign(fData.Goodys[0].g44);

                if (resultT != -1) {
                    Mouse.OverrideCursor = Cursors.Wait;
                    try {
                        if (resultT == 1) {
                            this.ImportGTDELCopy(d.FileName, (DtResolution)fData.Resolution);
                        }
                        else if (resultT == 2) {
                            this.ImportGTDELCopy_GTM(d.FileName, (DtResolution)fData.Resolution);
                        }
                    }
                    finally {
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }
                }
                fData.Goodys[0].g44.Assign(g44t);

                Mouse.OverrideCursor = Cursors.Arrow;

                // Rate messages are suppressed only while AutoCalcG47 is set back, and the finally
                // turns them on again even if that assignment throws.
                fData.DontShowMessageRates = true;
                try {
                    fData.AutoCalcG47 = isauto;
                }
                finally {
                    fData.DontShowMessageRates = false;
                }

                // After costs are recalculated, all tabs are closed and rebuilt. The goods tab
                // opens only when there is more than one item, and the first tab is then selected.
                fData.TableCosts.RecalcGoodys();
                SaveStartPageState();
                Tabs.Items.Clear();


                OpenGTDMain();
                if (fData.Goodys.Count > 1) {
                    OpenGTDGoodys();
                    Tabs.SelectedIndex = 0;
                }
            }
            catch (Exception ex) {
                fData.AutoCalcG47 = isauto;
                Mouse.OverrideCursor = Cursors.Arrow;
                SendErrorWindow.ShowError("Ошибка импорта данных", ex, this);
                return;
            }

            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void bCopyGraph_DT_ItemClick(object sender, ItemClickEventArgs e) {
            CopyGraphs(fData);
        }

        /// <summary>
        /// fKDT takes priority when both KDT documents are loaded; the type string picks the copy
        /// mode and the metrics key in CopyGraphs.
        /// </summary>
        private void bCopyGraph_KDT_ItemClick(object sender, ItemClickEventArgs e) {
            if (fKDT != null) {
                CopyGraphs(fKDT, "KDT");
                return;
            }
            if (fKdtkts != null) {
                CopyGraphs(fKdtkts, "KDTKTS");
                return;
            }
            MessageBox.Show("Документ КДТ не обнаружен");
        }

        /// <summary>
        /// Returns the distinct, trimmed, non-blank document codes of graph 44 in first-seen order;
        /// a null graph or list gives an empty array. Example: codes ' 01', '01', null, '02' give
        /// ['01','02'].
        /// </summary>
        private static string[] GetDocCodes(G44 g44) {
            if (g44?.List == null)
                return Array.Empty<string>();

            return g44.List
                .Select(d => d?.DocumentCode)
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Select(c => c.Trim())
                .Distinct(StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>
        /// Builds an order-independent key for a set of codes: blanks are removed, the rest
        /// trimmed, de-duplicated, sorted ordinally and joined with '|'. Example: ['02','01','02']
        /// gives '01|02', the same as ['01','02'], so CopyGraphs can tell whether a merge changed
        /// the set of codes.
        /// </summary>
        private static string GetDocCodesSignature(IEnumerable<string> documentCodes) {
            if (documentCodes == null)
                return string.Empty;

            return string.Join("|", documentCodes
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Select(c => c.Trim())
                .Distinct(StringComparer.Ordinal)
                .OrderBy(c => c, StringComparer.Ordinal));
        }

        /// <summary>
        /// How a merge treats a graph 44 document that already exists on the target goods item.
        /// </summary>
        private enum ExistingG44CountryCopyBehavior {
            /// <summary>Код страны у уже имеющегося документа не обновляется.</summary>
            KeepExistingCountryCode,
            /// <summary>Код страны у уже имеющегося документа обновляется из копируемого.</summary>
            UpdateExistingCountryCode
        }

        /// <summary>
        /// Maps the declaration's resolution to that behavior. Any value other than Before493 or
        /// After493 throws, so a merge never proceeds under an unknown rule.
        /// </summary>
        private static ExistingG44CountryCopyBehavior ResolveExistingG44CountryCopyBehavior(DtResolution resolution) {
            switch (resolution) {
                case DtResolution.Before493:
                    return ExistingG44CountryCopyBehavior.KeepExistingCountryCode;
                case DtResolution.After493:
                    return ExistingG44CountryCopyBehavior.UpdateExistingCountryCode;
                default:
                    throw new InvalidOperationException(
                        string.Format("Неподдерживаемое постановление ДТ для копирования графы 44: {0} ({1}).", resolution, (int)resolution));
            }
        }

        /// <summary>
        /// Reads the resolution from the GTD that owns the goods item and throws when there is no
        /// such parent.
        /// </summary>
        private static DtResolution ResolveGoodyDtResolution(GTDGoody goody) {
            var doc = goody.GetParentObject<BrokerDataClasses.GTD>();
            if (doc != null)
                return (DtResolution)doc.Resolution;
            throw new InvalidOperationException("Не удалось определить постановление ДТ для копирования графы 44.");
        }

        /// <summary>
        /// Copies one graph 44 document onto the target goods item and returns true only when a new
        /// document was appended. When copyFullyEqualDocuments is set, a document that matches by
        /// EqualsShot is appended anyway. Otherwise the existing one is kept and, under After493,
        /// only its country code is taken from the source. Null arguments return false, and an
        /// unsupported resolution throws before the list is touched.
        /// </summary>
        private static bool TryMergeG44Document(GTDGoody targetGoody, G44_Data sourceDocument, bool copyFullyEqualDocuments, DtResolution resolution) {
            if (targetGoody == null || sourceDocument == null)
                return false;

            var behavior = ResolveExistingG44CountryCopyBehavior(resolution);
            // Only the first match is considered when several existing documents compare equal.
            var existing = targetGoody.g44.List.FirstOrDefault(d2 => d2.EqualsShot(sourceDocument));
            var found = existing != null;

            if (copyFullyEqualDocuments || !found) {
                var doc = new G44_Data(targetGoody);
                doc.Assign(sourceDocument);
                targetGoody.g44.List.Add(doc);
                return true;
            }

            // Example: existing code 'A' and source code 'B': After493 sets 'B' and Before493
            // leaves 'A'. Either way false is returned because nothing was added.
            if (behavior == ExistingG44CountryCopyBehavior.UpdateExistingCountryCode &&
                !string.Equals(existing.CountryCode, sourceDocument.CountryCode, StringComparison.Ordinal))
                existing.CountryCode = sourceDocument.CountryCode;

            return false;
        }

        /// <summary>
        /// Copies the graphs ticked in CopyGraphWindow from one source goods item to other items of
        /// _data. The source index comes from the dialog's combo box, and the targets are either
        /// the 1-based numbers in pagestocopy or every item. Total goods items of a list-of-goods
        /// are handled separately: for GTD they receive only graph 37 and are reported in a closing
        /// message, and for KDT and KDTKTS the graphs go to their list goods through
        /// CopyGraphsToListofKDT.
        /// </summary>
        private void CopyGraphs(BrokerDataClasses.GTD _data, string t = "GTD") {
            SaveFocusedElement();
            var frm = new CopyGraphWindow(_data.Goodys.Count, t);
            frm.Owner = this;
            var addeg = new List<string>();

            if (frm.ShowDialog() != true)
                return;
            Metrics.Inc("dt_tools_copy_graph_" + t.ToLower());
            var currindex = frm.cb_good.SelectedIndex;
            // Source graphs are read once from the chosen item, indexed by the combo's zero-based
            // position.
            var g40 = _data.Goodys[currindex].g40;
            var g44 = _data.Goodys[currindex].g44;
            var g32_2 = _data.Goodys[currindex].g32_2;
            var gContainers = _data.Goodys[currindex].g31.Containers;
            var g43 = _data.Goodys[currindex].g43;
            var g31_5 = _data.Goodys[currindex].g31.GoodsItemDeliveryTerms2;
            var g37 = _data.Goodys[currindex].g37;
            var gr31 = _data.Goodys[currindex].g31;
            var gGoodsGroupDescription = _data.Goodys[currindex].g31.GoodsGroupDescription;
            var gpalleteInformation = _data.Goodys[currindex].g31.GoodsPacking.PalleteInformationList;
            int igood = _data.Goodys[currindex].GoodyNum;
            bool autocalcGB = false; ;
            var clear = frm.chkClearBeforeCopy.IsChecked == true;
            // KDT-type documents send total goods items on to their list goods instead of skipping
            // them.
            var isclear = t == "KDT" || t == "KDTKTS";
            var goodsCondition = _data.Goodys[currindex].g31.GoodsCondition;
            var RestrictionSign = _data.Goodys[currindex].RestrictionSign;
            var RestrictionSign_lorlavio = _data.Goodys[currindex].RestrictionSign_lorlavio;
            var RestrictionSign_r2 = _data.Goodys[currindex].RestrictionSign_r2;
            var g33_1_4 = _data.Goodys[currindex].g33_1_4;
            var CIMSign = _data.Goodys[currindex].CIMSign;
            var chkG40 = frm.chkG40.IsChecked == true;
            var chkG37 = frm.chkG37.IsChecked == true;
            var chkG44 = frm.chkG44.IsChecked == true;
            var chkContainers = frm.chkContainers.IsChecked == true;
            var chkG43 = frm.chkG43.IsChecked == true;
            var chkG32 = frm.chkG32.IsChecked == true;
            var chkGr31_5 = frm.chkGr31_5.IsChecked == true;
            var chkGr31_6 = frm.chkGr31_6.IsChecked == true;
            var chkGr31_7 = frm.chkGr31_7.IsChecked == true;
            var chkG31_11 = frm.chkG31_11.IsChecked == true;
            var chkG33_clsftr = frm.chkG33_clsftr.IsChecked == true;
            var chkG33_p = frm.chkG33_p.IsChecked == true;
            var chkG33_m = frm.chkG33_m.IsChecked == true;

            // True when graph 37 is the only graph selected; in that case total goods items get
            // graph 37 and are left out of the closing warning.
            bool allbanCopy = chkG37 && !(chkGr31_5 || chkGr31_6 || chkGr31_7 || chkG31_11 || chkG32 || chkG40 ||
                                chkG43 || chkG44 || chkContainers || chkG33_clsftr || chkG33_p || chkG33_m);

            // VAT rate recalculation after a graph 44 merge is considered only with AutoCalcG47
            // on. The cache, keyed by the graph 33 code, avoids repeating the rate lookup for
            // goods with the same code.
            bool g44RecalcNeeded = chkG44 ? (_data?.AutoCalcG47 == true) : false;
            var g44RateCalculationCache = g44RecalcNeeded
                ? new Dictionary<string, bool>(StringComparer.Ordinal)
                : null;
            // Automatic GB calculation is paused while graph 37 is copied and restored from the
            // saved value after the loop.
            if (chkG37) {
                autocalcGB = _data.AutoCalcGB;
                _data.AutoCalcGB = false;
                _data.DontShowStoimSir = true;
            }
            // With the 'copy selected' option checked and a non-empty page list, targets come from
            // pagestocopy, converted from 1-based numbers. With it unchecked, every item from
            // index 0 is visited. Example: pagestocopy [2,5] visits indexes 1 and 4.
            var seclect = !(frm.rbCopySelected.IsChecked.HasValue &&
                            (frm.rbCopySelected == null || !frm.rbCopySelected.IsChecked.Value || frm.pagestocopy.Count <= 0));
            int i1 = 0;
            int i = seclect ? frm.pagestocopy[i1] - 1 : 0;
            var pr = new ProgressWindow(false, "Идет копирование граф ...");
            var maxpr = _data.Goodys.Count;
            // Progress per index: with 4 goods each step is 25, so reaching index 2 shows 50.
            var stepsPR = 100d / (maxpr);
            pr.Show();
            while (i < maxpr) {
                // The IPO registry number is copied before any skip check, so it also reaches the
                // source and total goods items, with null written as an empty string.
                if (frm.chkGr31_1_IPO.IsChecked == true)
                    _data.Goodys[i].g31.GoodsGroupDescription.IPORegistryNumber = _data.Goodys[currindex].g31.GoodsGroupDescription.IPORegistryNumber ?? "";
                // Total goods items and the source item leave the loop body early through the
                // continue branches below. The one exception: under KDT types, a total item that
                // is not the source falls through to the normal copy.
                if (_data.Goodys[i].IsTotalGoody || _data.Goodys[i].GoodyNum == igood) {
                    if (_data.Goodys[i].IsTotalGoody) {
                        if (!isclear) {
                            if (chkG37) {
                                _data.Goodys[i].g37.Assign(g37);
                                // List goods linked to this total item through TotalGoodyID get
                                // graph 37 as well.
                                _data.ListGoodys.Where(s => s.TotalGoodyID == _data.Goodys[i].ID)
                                    .ForEach(s => {
                                        s.g37.Assign(g37);
                                    });
                            }
                            if (!allbanCopy) {
                                var numg = _data.Goodys[i].GoodyNum;
                                // Numbers are stored once each as invariant strings for the
                                // closing warning.
                                if (addeg.All(d => d != numg.ToString(CultureInfo.InvariantCulture)))
                                    addeg.Add(numg.ToString(CultureInfo.InvariantCulture));
                            }
                        }
                        if (isclear) {
                            Guid id = _data.Goodys[i].ID;
                            // List goods are processed in parallel with PLINQ, so
                            // CopyGraphsToListofKDT runs concurrently for different list goods.
                            _data.ListGoodys.AsParallel()
                                .Where(s => s.TotalGoodyID == id)
                                .ForAll(s => {
                                    CopyGraphsToListofKDT(s, g40, g44, g32_2, gContainers, g43, g31_5,
                                        g37, clear, chkGr31_5, chkG32, chkG37, chkG40, chkG43, chkG44,
                                        chkContainers);
                                });
                        }
                    }

                    // The advance step shared by every exit counts the visited target and stops
                    // when the index has passed the end or the selection is used up. Otherwise it
                    // moves to the next selected index or to i + 1. These skip paths do not update
                    // the progress bar.
                    if (!isclear) {
                        i1++;
                        if (i >= _data.Goodys.Count || (seclect && i1 >= frm.pagestocopy.Count)) {
                            break;
                        }
                        else
                            i = seclect ? frm.pagestocopy[i1] - 1 : i += 1;
                        continue;
                    }
                    // Under KDT types only the source item is skipped here.
                    if (isclear && _data.Goodys[i].GoodyNum == igood) {
                        i1++;
                        if (i >= _data.Goodys.Count || (seclect && i1 >= frm.pagestocopy.Count)) {
                            break;
                        }
                        else
                            i = seclect ? frm.pagestocopy[i1] - 1 : i += 1;
                        continue;
                    }
                }

                // Graph 40 documents are appended unless the target already holds one equal in
                // every compared field. The check runs against the growing list, so duplicates
                // within the source are added once.
                if (chkG40) {
                    if (clear)
                        _data.Goodys[i].g40.List.Clear();
                    foreach (var d1 in g40.List) {
                        var sec1 = _data.Goodys[i].g40.List.Any(d2 =>
                                (d1.CodeCustom == d2.CodeCustom) && (d1.DocDate == d2.DocDate) &&
                                (d1.DocNumber == d2.DocNumber) && (d1.GoodNumber == d2.GoodNumber) &&
                                (d1.CountryCustom == d2.CountryCustom) && (d1.DocCode == d2.DocCode) &&
                                (d1.DopSostav == d2.DopSostav) && (d1.DocName == d2.DocName) &&
                                (d1.CustomsCost == d2.CustomsCost) && (d1.NetWeight == d2.NetWeight) &&
                                (d1.NetWeightQuantity == d2.NetWeightQuantity) &&
                                d1.SupplementaryGoodsQuantity.Equals(d2.SupplementaryGoodsQuantity));
                        if (!sec1) {
                            var dt = new DocG40(_data.Goodys[i]);
                            dt.Assign(d1);
                            _data.Goodys[i].g40.List.Add(dt);
                        }
                    }
                }
                if (chkG44) {
                    var dest = _data.Goodys[i];
                    var resolution = (DtResolution)_data.Resolution;

                    // The code signature is taken before clearing, so a clear-and-copy that yields
                    // the same set of codes does not count as a change.
                    string[] destCodes = GetDocCodes(dest.g44);
                    string destCodesSig = GetDocCodesSignature(destCodes);

                    if (clear)
                        dest.g44.List.Clear();

                    // BeginLoad and EndLoad bracket the batch of additions, with EndLoad in
                    // finally so it runs even when a merge throws.
                    dest.g44.BeginLoad();
                    try {
                        foreach (var d1 in g44.List) {
                            TryMergeG44Document(dest, d1, G44Property.IsCopyFullyEqualDocumentsToOtherGoodys, resolution);
                        }
                    }
                    finally {
                        dest.g44.EndLoad();
                    }
                    
                    // Rates are recalculated only when three things hold: the code set changed,
                    // the goods item has a graph 33 code with known rates at DateCalculate, and
                    // the rate signatures for the old and new code lists differ. Example: codes
                    // '01|02' becoming '01|02|03' changes the set, but if '03' leaves the rates
                    // signature unchanged, GetNDSRates is not called.
                    if (g44RecalcNeeded) {
                        string[] destCodes2 = GetDocCodes(dest.g44);
                        string destCodesSig2 = GetDocCodesSignature(destCodes2);
                        bool sigChanged = !string.Equals(destCodesSig, destCodesSig2, StringComparison.Ordinal);

                        // если после merge список кодов документов изменился — пересчитать ставки ндс
                        if (sigChanged) {
                            string act = (dest.g33 ?? "").Trim();
                            if (!string.IsNullOrEmpty(act)) {
                                if (!g44RateCalculationCache.TryGetValue(act, out bool actIsNeed)) {
                                    actIsNeed = NdsRatesContext.HasRatesForTnved(_data.DateCalculate, act);
                                    g44RateCalculationCache[act] = actIsNeed;
                                }

                                if (actIsNeed) {
                                    string needSigBefore = NdsRatesContext.GetRatesSignature(_data.DateCalculate, act, destCodes);
                                    string needSigAfter = NdsRatesContext.GetRatesSignature(_data.DateCalculate, act, destCodes2);

                                    if (!string.Equals(needSigBefore, needSigAfter, StringComparison.Ordinal)) {
                                        _data.Goodys[i].GetNDSRates(true);
                                    }
                                }
                            }
                        }
                    }
                }
                // Graph 31.1 is merged by CopyGraph; the clear option empties the target group
                // description first.
                if (frm.chkGr31_1.IsChecked == true) {

                    if (clear) {
                        _data.Goodys[i].g31.GoodsGroupDescription.Clear();
                        _data.Goodys[i].g31.GoodsGroupDescription.CopyGraph(gGoodsGroupDescription);
                    }
                    else
                        _data.Goodys[i].g31.GoodsGroupDescription.CopyGraph(gGoodsGroupDescription);
                }
                // Without clear, pallet entries are appended to those already present.
                if (frm.chkGr31_2.IsChecked == true) {

                    if (clear) {
                        _data.Goodys[i].g31.GoodsPacking.PalleteInformationList.Clear();
                        _data.Goodys[i].g31.GoodsPacking.PalleteInformationListAddRange(gpalleteInformation);
                    }
                    else
                        _data.Goodys[i].g31.GoodsPacking.PalleteInformationListAddRange(gpalleteInformation);
                }
                if (chkContainers) {
                    // A single container entry with no number counts as empty and is reset like a
                    // cleared block.
                    if (clear || (_data.Goodys[i].g31.Containers.ContainerInfo.Count == 1 &&
                                  string.IsNullOrEmpty(_data.Goodys[i].g31.Containers.ContainerInfo[0].ContainerNumber))) {
                        _data.Goodys[i].g31.Containers.ContainerQuantity = 0;
                        _data.Goodys[i].g31.Containers.ContainerType = "";
                        _data.Goodys[i].g31.Containers.ContainerInfo.Clear();
                    }
                    // Containers are copied only into an empty block, so without clear a target
                    // with its own containers keeps them.
                    if (_data.Goodys[i].g31.Containers.ContainerQuantity == 0 && string.IsNullOrEmpty(_data.Goodys[i].g31.Containers.ContainerType) &&
                        _data.Goodys[i].g31.Containers.ContainerInfo.Count == 0) {
                        _data.Goodys[i].g31.Containers.ContainerQuantity = gContainers.ContainerQuantity;
                        _data.Goodys[i].g31.Containers.ContainerType = gContainers.ContainerType;
                        foreach (ContainerInfo d in gContainers.ContainerInfo) {
                            var newcontain = new ContainerInfo(_data.Goodys[i]);
                            newcontain.Assign(d);
                            _data.Goodys[i].g31.Containers.ContainerInfo.Add(newcontain);
                        }
                    }
                }
                if (chkG43) {
                    if (clear) {
                        _data.Goodys[i].g43.CodePlase = "";
                        _data.Goodys[i].g43.CodeR = "";
                    }
                    // Graph 43 is copied only when both codes are empty, which is always the case
                    // after clear.
                    if (string.IsNullOrEmpty(_data.Goodys[i].g43.CodePlase) && string.IsNullOrEmpty(_data.Goodys[i].g43.CodeR))
                        _data.Goodys[i].g43.Assign(g43);
                }
                // Clear overwrites graph 32.2; otherwise only a blank value is filled.
                if (chkG32) {
                    if (clear) {
                        _data.Goodys[i].g32_2 = g32_2;
                    }
                    else {
                        if (string.IsNullOrEmpty(_data.Goodys[i].g32_2))
                            _data.Goodys[i].g32_2 = g32_2;
                    }
                }
                if (chkGr31_5) {
                    if (clear)
                        _data.Goodys[i].g31.GoodsItemDeliveryTerms2.GoodsItemDeliveryTermsList.Clear();
                    // Delivery terms are assigned only into an empty list.
                    if (_data.Goodys[i].g31.GoodsItemDeliveryTerms2.GoodsItemDeliveryTermsList.Count == 0) {
                        _data.Goodys[i].g31.GoodsItemDeliveryTerms2.Assign(g31_5);
                    }
                }

                // The remaining graphs are overwritten whenever they are selected; the graph 31.7
                // dates keep only their date part.
                if (chkGr31_6) {
                    _data.Goodys[i].g31.GoodsCondition.Assign(goodsCondition);
                }
                if (chkGr31_7) {
                    _data.Goodys[i].g31.StartDate317 = gr31.StartDate317.Date;
                    _data.Goodys[i].g31.EndDate317 = gr31.EndDate317.Date;
                }
                if (chkG31_11) {
                    _data.Goodys[i].g31.GoodsSTZ.Assign(gr31.GoodsSTZ);
                }
                if (chkG33_clsftr) {
                    _data.Goodys[i].RestrictionSign = RestrictionSign;
                    _data.Goodys[i].RestrictionSign_r2 = RestrictionSign_r2;
                }
                if (chkG33_p) {
                    _data.Goodys[i].g33_1_4 = g33_1_4;
                }
                if (chkG33_m)
                    _data.Goodys[i].CIMSign = CIMSign;

                if (chkG37) {
                    _data.Goodys[i].g37.Assign(g37);
                }



                // Normal advance for copied targets, followed by a progress update.
                i1++;
                if (i >= _data.Goodys.Count || (seclect && i1 >= frm.pagestocopy.Count)) {
                    break;
                }
                else
                    i = seclect ? frm.pagestocopy[i1] - 1 : i += 1;
                pr.DoProgressBar(stepsPR * i);
            }

            // Once all targets are done, DontShowStoimSir is cleared and the saved AutoCalcGB is
            // put back.
            if (chkG37) {
                _data.DontShowStoimSir = false;
                _data.AutoCalcGB = autocalcGB;
            }
            pr.Close();
            // Lists, joined by ', ', the total goods numbers that received no graphs other than
            // 37.
            if (addeg.Any())
                MessageBox.Show(
                    this,
                    $"Следующие товары являются общими для товаров в списках, поэтому на них не были скопированы графы (кроме графы 37):\n\n\t{addeg.Aggregate((agreg, next) => agreg + ", " + next)}",
                    "Внимание", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
