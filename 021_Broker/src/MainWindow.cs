/*
 * Opens the goods-list tabs for KDT and KTS documents and runs FLK checks on whichever document is
 * in the selected tab. Each tab opener first reuses a tab whose PageInfo already has the wanted
 * type. Otherwise it builds a ScrollViewer, Canvas and LayerManager around a goods-list control
 * bound to fKDT or fKTS. OpenDTFLK picks the document from the selected tab's PageInfo.Type and
 * serialises it to XML with ElDocSave; for KDT, KDT-KTS and KTS pages it can also serialise a
 * declaration merged with that document. ExecFLK then gathers object checks, electronic-template
 * checks, serialisation errors and merged-document results into one list shown in ELFLKWindow, or
 * hands the XML to OpenCloudFLK for the cloud check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Diagnostics;
using BrokerDataClasses;
using BrokerDataClasses.ElDoc;
using BrokerDataClasses.Spr;
using CommonLib;
using CommonLib.Notifications;

using System.Windows.Documents.Serialization;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Printing;
using System.ComponentModel;
using System.Collections.Concurrent;
using HtmlAgilityPack;
using BrokerDataClasses.Service;
using System.Media;
using CommonLib.Controls;
using System.Windows.Interop;
using Ionic.Zip;
using System.Xml.Serialization;
using CommonLib.Services;
using Core;
using RepoLibrary;
using Sector.Account;
using Sector.Core;
using Mouse = System.Windows.Input.Mouse;
using Point = System.Windows.Point;
using Stat.Client;
using STS.Info;

namespace Broker
{
	public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, IDisposable, ILoader, IProgress, IOpenDocuments
	{
        #region [+] static + событие OpenDocument ...

        public void OpenKDTListGoodys()
        {
            // A second call does not create a duplicate tab: it selects and rescales the existing
            // KDT goods-list tab, then returns.
            foreach (DXTabItem tab in Tabs.Items)
            {
                if ((tab.Tag as PageInfo).Type == PageInfo.PageType.KDTListGoodys)
                {
                    Tabs.SelectedItem = tab;
                    SetPageScale(tab);
                    return;
                }
            }

            // New tab, built only when no existing tab has the KDTListGoodys page type.
            DXTabItem item = new DXTabItem();
            item.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            item.Header = "КДТ (списки товаров)";
            // Each new tab gets the shared page_IsVisibleChanged handler, just like the other
            // pages this window creates.
            item.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tabs.Items.Add(item);

            ScrollViewer scroll = new ScrollViewer();
            // The scroll viewer keeps the scale factor that was current when the tab was created.
            scroll.Tag = fScaleFactor;
            scroll.HorizontalAlignment = HorizontalAlignment.Stretch;
            scroll.VerticalAlignment = VerticalAlignment.Stretch;

            scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            item.Content = scroll;

            PageInfo pi = new PageInfo();
            pi.Type = PageInfo.PageType.KDTListGoodys;
            // The goods list is a single page, so the index stays 0.
            pi.Index = 0;
            Canvas canvas = new Canvas();
            scroll.Content = canvas;

            Broker.KDT.KDTGoodsList fr = new Broker.KDT.KDTGoodsList();

            pi.UC = fr;
            pi.LayerManager = new LayerManager(canvas);
            // The goods-list control is the only layer and sits at the canvas origin (0, 0). The
            // control keeps a reference back to the same LayerManager, and the manager's owner is
            // this window.
            pi.LayerManager.AddLayer(0, 0, fr, null);
            fr.LayerManager = pi.LayerManager;
            pi.LayerManager.Owner = this;
            // The list edits the window's KDT document in place, so its changes are visible to
            // OpenDTFLK, which checks fKDT.
            fr.DataSource = fKDT;
            Canvas.SetTop(fr, 0);
            item.Tag = pi;
            // Fixed page size for this tab (927 × 320, smaller than the KTS list's 953 × 390).
            // PageInfo keeps it alongside the layer manager.
            pi.Width = 927;
            pi.Height = 320;

            // The new tab is selected and scaled only after its Tag holds the PageInfo.
            Tabs.SelectedItem = item;
            SetPageScale(item);
        }

        public void OpenKTSListGoodys()
        {
            // Same reuse rule as the KDT list: an existing KTSListGoodys tab is selected and
            // rescaled instead of creating a second one.
            foreach (DXTabItem tab in Tabs.Items)
            {
                if ((tab.Tag as PageInfo).Type == PageInfo.PageType.KTSListGoodys)
                {
                    Tabs.SelectedItem = tab;
                    SetPageScale(tab);
                    return;
                }
            }

            DXTabItem item = new DXTabItem();
            item.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            item.Header = "КТС (списки товаров)";
            item.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tabs.Items.Add(item);

            ScrollViewer scroll = new ScrollViewer();
            scroll.Tag = fScaleFactor;
            scroll.HorizontalAlignment = HorizontalAlignment.Stretch;
            scroll.VerticalAlignment = VerticalAlignment.Stretch;

            scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            item.Content = scroll;

            PageInfo pi = new PageInfo();
            pi.Type = PageInfo.PageType.KTSListGoodys;
            pi.Index = 0;
            Canvas canvas = new Canvas();
            scroll.Content = canvas;

            // The KTS goods list is bound to fKTS and laid out the same way as the KDT list.
            Broker.KTS.KTSGoodsList fr = new Broker.KTS.KTSGoodsList();

            pi.UC = fr;
            pi.LayerManager = new LayerManager(canvas);
            pi.LayerManager.AddLayer(0, 0, fr, null);
            fr.LayerManager = pi.LayerManager;
            pi.LayerManager.Owner = this;
            fr.DataSource = fKTS;
            Canvas.SetTop(fr, 0);
            item.Tag = pi;
            pi.Width = 953;
            pi.Height = 390;

            Tabs.SelectedItem = item;
            SetPageScale(item);
        }

        #endregion

        #region [+] Методы - ФЛК ...

        private void CheckDocsFromParticipantsVED()
        {
            // Reads the foreign-trade participants dictionary by its numeric id and looks up the
            // declarant from graph 14 by BIN. When no participant matches, nothing is offered.
            var participantsVED = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(20);
            var participant = participantsVED.GetParticipantByBIN(((Declarant)fData.g14).ITN.BIN);
            if (participant != null)
            {
                // A code is checked only when the participant's flag for it is set; otherwise an
                // empty list stands in, so the count test below treats that code as having nothing
                // missing.
                var goodsesWithout08034Code = participant.IsG44ExportSet34 ? fData.GetGoodysWithoutDocCode("08034") : new List<GTDGoody>();
                var goodsesWithout08035Code = participant.IsG44ExportSet35 ? fData.GetGoodysWithoutDocCode("08035") : new List<GTDGoody>();
                if (goodsesWithout08034Code.Count != 0 || goodsesWithout08035Code.Count != 0)
                {
                    // Builds the question's wording from what is missing. With goods lacking both
                    // codes the text reads "документы ... с кодами 08034 и 08035". With only 08035
                    // missing, the first code and the " и " drop out, leaving "документ ... с
                    // кодом 08035".
                    bool plural = goodsesWithout08034Code.Count > 0 && goodsesWithout08035Code.Count > 0;
                    string text = string.Format("Хотите добавить документ{0} СЭЗ с код{1} {2}{3}{4} в графу 44 из справочника участников ВЭД?",
                        plural ? "ы" : "", plural ? "ами" : "ом", goodsesWithout08034Code.Count > 0 ? "08034" : "", plural ? " и " : "", goodsesWithout08035Code.Count > 0 ? "08035" : "");
                    if (MessageBox.Show(text, "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Both calls run on "Yes". A list that is empty for its code is passed as
                        // well.
                        fData.AddDocsFromParticipantsVED(goodsesWithout08034Code, participant, "08034");
                        fData.AddDocsFromParticipantsVED(goodsesWithout08035Code, participant, "08035");
                    }
                }

                // The representative document 11002 is offered only when the participant is not
                // IsSvidet and its contract is set for export to graph 44. This prompt is
                // independent of the answer to the previous one.
                var goodsesWithout11002Code = !participant.IsSvidet && participant.ContractIsExportToG44 ? fData.GetGoodysWithoutDocCode("11002") : new List<GTDGoody>();
                if (goodsesWithout11002Code.Count == 0) return;
                if (MessageBox.Show("Хотите добавить документ таможенного представителя с кодом 11002 в графу 44 из справочника участников ВЭД?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    fData.AddDocsFromParticipantsVED(goodsesWithout11002Code, participant, "11002");
                }
            }
        }

        public void ExecFLK(FunctionsID fId, ELTemplateID tId, string XMLValue, SaveObject obj,
            bool execMergedDocumentFLK, string mergedDocumentXml, List<ElDocError> mergedElDocErrors, List<ElDocError> errors,
            bool execElFLKOnly, bool isCloudFLK = false, bool needSave = false, bool isSaveToCustomLocation = false)
        {
            // Runs before every branch, the cloud branch included.
            LocalFLKConfig.EnableAll();

            // The participants-dictionary prompt runs only for a GTD check, when no
            // accounting-report copy is being made and Status is not 2. Any documents it adds are
            // already in fData, but not in the XMLValue the caller built earlier.
            if (tId == ELTemplateID.GTD && !fData.El_IsMakingBuhReportElCopy && fData != null && fData.Status != 2)
                CheckDocsFromParticipantsVED();

            // The cloud check replaces the whole local pipeline. No local results are gathered or
            // shown.
            if (isCloudFLK)
            {
                OpenCloudFLK(XMLValue, needSave, isSaveToCustomLocation);
                return;
            }

            var temp = new FLKResultList();

            // Object-level checks run on the SaveObject through the function registered under fId.
            // This happens only for GTD, KDT, KTS and GTDS templates, and not in template-only
            // mode.
            if ((!execElFLKOnly) &&
                ((tId == BrokerDataClasses.ELTemplateID.GTD) || (tId == BrokerDataClasses.ELTemplateID.KDT) || (tId == BrokerDataClasses.ELTemplateID.KTS) || (tId == BrokerDataClasses.ELTemplateID.GTDS)))
            {
                temp.AddList(AppData.FLK.GetFunction((int)fId).Exec(obj));
            }

            BindingList<ELFunctionResult> temp2;
            // The template check on XMLValue is skipped while an accounting-report copy is being
            // made or in template-only mode. An empty list then takes its place so the steps below
            // can still append to it.
            if ((fData == null || !fData.El_IsMakingBuhReportElCopy) && (!execElFLKOnly))
                temp2 = AppData.ELFLK.Exec((int)tId, XMLValue);
            else
                temp2 = new BindingList<ELFunctionResult>();


            // Serialisation errors are always added, even in template-only mode, and each one is
            // marked critical. The list must not be null.
            foreach (var err in errors)
            {
                var item = new ELFunctionResult();
                item.Component = err.Component;
                item.Message = err.Message;
                item.GoodyNum = err.GoodNum;
                item.CriticalLevel = ELCriticalLevel.Критическая;
                temp2.Add(item);
            }

            // Results from the object-level checks are converted to the same result type. Their
            // status becomes the critical level, and goods index, graph name and TNVED are carried
            // over.
            if (!execElFLKOnly)
            {
                foreach (var flkRes in temp)
                {
                    var item = new ELFunctionResult();
                    item.Message = flkRes.Description;
                    item.GoodyNum = flkRes.GoodyIndex;
                    item.Component = flkRes.GraphName;
                    item.TNVED = flkRes.TNVED;
                    item.IsListGoodys = flkRes.IsListGoodys;
                    item.CriticalLevel = flkRes.Status.ConvertStatusToCriticalLevel();
                    temp2.Add(item);
                }
            }

            // Labels every result gathered so far with the short name of the checked document. A
            // tId outside these four leaves the labels as they are. The merged-document results
            // are added after this loop and are labelled "ДТ" on their own.
            for (int i = 0; i < temp2.Count; i++)
            {
                if (tId == BrokerDataClasses.ELTemplateID.GTD) temp2[i].DocumentTypeName = "ДТ";
                else if (tId == BrokerDataClasses.ELTemplateID.GTDS) temp2[i].DocumentTypeName = "ДТС";
                else if (tId == BrokerDataClasses.ELTemplateID.KDT) temp2[i].DocumentTypeName = "КДТ";
                else if (tId == BrokerDataClasses.ELTemplateID.KTS) temp2[i].DocumentTypeName = "КТС";
            }

            // Merged checking adds two sources. First come the errors from serialising the merged
            // declaration. Then the GTD template check is run on mergedDocumentXml, so problems
            // the merge brings in are reported under "ДТ".
            if (execMergedDocumentFLK && (!execElFLKOnly))
            {
                foreach (var err in mergedElDocErrors)
                {
                    var item = new ELFunctionResult();
                    item.Component = err.Component;
                    item.Message = err.Message;
                    item.GoodyNum = err.GoodNum;
                    item.CriticalLevel = ELCriticalLevel.Критическая;
                    item.DocumentTypeName = "ДТ";
                    temp2.Add(item);
                }
                var temp3 = AppData.ELFLK.Exec((int)BrokerDataClasses.ELTemplateID.GTD, mergedDocumentXml);
                for (int i = 0; i < temp3.Count; i++)
                {
                    temp3[i].DocumentTypeName = "ДТ";
                    temp2.Add(temp3[i]);
                }
            }

            // The results window is modal and gets the combined list. Only an empty list leads to
            // the "no errors" message.
            if ((temp2 != null) && (temp2.Count > 0))
            {
                var wnd = new ELFLKWindow();
                wnd.Owner = this;
                wnd.DataSource = temp2;
                wnd.ShowDialog();
            }
            else
            {
                MessageBox.Show("В процессе проверки ФЛК\nошибки  не обнаружены.", "Внимание");
            }

        }

        private void OpenDTFLK(bool isCloudFLK = false, bool needSave = false, bool isSaveToCustomLocation = false)
        {
            DXTabItem item = Tabs.SelectedItem as DXTabItem;
            if (item == null) 
                return;

            if (!(item.Tag is PageInfo pi))
                return;

            string path = GetPath();
            var objects = new List<SaveObject>();
            // For the cloud check the template comes from the application path: the resolution-2
            // template name or the fixed ASYCUDA template. Otherwise it is the transition-period
            // DT path. This path serves the GTD pages and the merged declarations.
            string templatePath = isCloudFLK ? FileUtils.GetPath() + (fData.Resolution == 2 ? ResolveElDocXmlTemplateNameR2() : "Templates\\DT_5_12_0_asycuda.xml") : AppData.Properties.TransitionPeriodProperty.GetPathDT();
            
            // Counts this check under a metric name that depends on whether the declaration's
            // Resolution is 2.
            CommonLib.Services.Metrics.Inc(((fData != null && fData.Resolution == 2) ? "dt_tools_flk_r2" : "dt_tools_flk"));
            switch (pi.Type)
            {
                case PageInfo.PageType.GTDMain:
                case PageInfo.PageType.GTDGoodys:
                case PageInfo.PageType.ListGoodys:
                    {
                        var elDocSave = new ElDocSave();
                        elDocSave.XMLTemplate = templatePath;
                        objects.Add(fData);
                        // Only the GTD pages pass the cloud and save flags on. The serialiser's
                        // ErrorList is read after CreateDocument has run, so it holds that
                        // document's errors.
                        ExecFLK(FunctionsID.GTD, BrokerDataClasses.ELTemplateID.GTD, elDocSave.CreateDocument(objects, false).OuterXml, fData, false, "", null, elDocSave.ErrorList, false, isCloudFLK, needSave, isSaveToCustomLocation);
                        break;
                    }
                case PageInfo.PageType.DTS1:
                case PageInfo.PageType.DTS2:
                case PageInfo.PageType.DTS3:
                case PageInfo.PageType.DTS4:
                    {
                        // DTS pages are checked by ExecFLKDTS, with true for DTS1–DTS4 and false
                        // for the other DTS page types below.
                        ExecFLKDTS(true);
                        break;
                    }
                case PageInfo.PageType.DTS2Main:
                case PageInfo.PageType.DTS236:
                case PageInfo.PageType.DTS46:
                case PageInfo.PageType.DTS56:
                case PageInfo.PageType.DTS61:
                    {
                        ExecFLKDTS(false);
                        break;
                    }
                case PageInfo.PageType.KDT:
                case PageInfo.PageType.KDTGoodys:
                case PageInfo.PageType.KDTListGoodys:
                    {
                        // Merged checking needs both the setting and a loaded declaration. The KDT
                        // is merged into the object returned by GTDService.GetClone, not into
                        // fData itself.
                        if ((AppData.Properties.FLKProperty.EnabledFLKMergedKDT) && (fData != null))
                        {
                            var clone = BrokerDataClasses.Service.GTDService.GetClone(fData, false);
                            BrokerDataClasses.Service.GTDService.MergeWithKDT(clone, fKDT);

                            var temp3 = new List<Sector.Core.SaveObject>();
                            temp3.Add(clone);
                            var elDocSave3 = new ElDocSave();
                            elDocSave3.XMLTemplate = templatePath;
                            var xmlDoc3 = elDocSave3.CreateDocument(temp3, false);
                            string mergedDocumentXml = xmlDoc3.OuterXml;
                            var mergedElDocErrors = new List<ElDocError>();
                            foreach (var err in elDocSave3.ErrorList)
                                mergedElDocErrors.Add(err);
                            // The merged-declaration errors are copied out before the list is
                            // cleared. The same ElDocSave then serialises the KDT, and without the
                            // clear its ErrorList would mix both documents' errors.
                            elDocSave3.ErrorList.Clear();

                            objects.Add(fKDT);
                            // The template is switched to the KDT one only after the merged
                            // declaration has been serialised with the DT template.
                            elDocSave3.XMLTemplate = AppData.Properties.TransitionPeriodProperty.GetPathKDT();


                            string XMLDoc = elDocSave3.CreateDocument(objects, true).OuterXml;
                            ExecFLK(BrokerDataClasses.FunctionsID.KDT, BrokerDataClasses.ELTemplateID.KDT, XMLDoc, fKDT, true,
                                mergedDocumentXml, mergedElDocErrors, elDocSave3.ErrorList, false);

                            // Runs after ExecFLK returns, which is after the modal results window
                            // has closed.
                            clone.UnregisterEventHandlers(false);
                        }
                        else
                        {
                            var elDocSave3 = new ElDocSave();
                            objects.Add(fKDT);
                            elDocSave3.XMLTemplate = AppData.Properties.TransitionPeriodProperty.GetPathKDT();


                            string XMLDoc = elDocSave3.CreateDocument(objects, true).OuterXml;
                            // Without merging, the KDT is serialised alone and no merged results
                            // are gathered.
                            ExecFLK(BrokerDataClasses.FunctionsID.KDT, BrokerDataClasses.ELTemplateID.KDT, XMLDoc, fKDT, false, "", null, elDocSave3.ErrorList, false, false, false, false);
                        }
                        break;
                    }
                case PageInfo.PageType.KDTKTSMain:
                case PageInfo.PageType.KDTKTSGoodys:
                case PageInfo.PageType.KDTKTSListGoodys:
                    {
                        if ((AppData.Properties.FLKProperty.EnabledFLKMergedKDT) && (fData != null))
                        {
                            var clone = BrokerDataClasses.Service.GTDService.GetClone(fData, false);
                            // KDT-KTS pages follow the same merge steps as KDT, using fKdtkts and
                            // its own template. The check still runs under the KDT function and
                            // template ids.
                            BrokerDataClasses.Service.GTDService.MergeWithKDT(clone, fKdtkts);

                            var temp3 = new List<Sector.Core.SaveObject>();
                            temp3.Add(clone);
                            var elDocSave3 = new ElDocSave();
                            elDocSave3.XMLTemplate = templatePath;
                            var xmlDoc3 = elDocSave3.CreateDocument(temp3, false);
                            string mergedDocumentXml = xmlDoc3.OuterXml;
                            var mergedElDocErrors = new List<ElDocError>();
                            foreach (var err in elDocSave3.ErrorList)
                                mergedElDocErrors.Add(err);
                            elDocSave3.ErrorList.Clear();


                            objects.Add(fKdtkts);
                            elDocSave3.XMLTemplate = AppData.Properties.TransitionPeriodProperty.GetPathKDTKTS();


                            string XMLDoc = elDocSave3.CreateDocument(objects, true).OuterXml;
                            ExecFLK(BrokerDataClasses.FunctionsID.KDT, BrokerDataClasses.ELTemplateID.KDT, XMLDoc, fKdtkts, true,
                                mergedDocumentXml, mergedElDocErrors, elDocSave3.ErrorList, false);

                            clone.UnregisterEventHandlers(false);
                        }
                        else
                        {
                            objects.Add(fKdtkts);
                            var elDocSave3 = new ElDocSave();
                            elDocSave3.XMLTemplate = AppData.Properties.TransitionPeriodProperty.GetPathKDTKTS();

                            string XMLDoc = elDocSave3.CreateDocument(objects, true).OuterXml;
                            ExecFLK(BrokerDataClasses.FunctionsID.KDT, BrokerDataClasses.ELTemplateID.KDT, XMLDoc, fKdtkts, false, "", null, elDocSave3.ErrorList, false);
                        }
                        break;
                    }

                case PageInfo.PageType.KTS:
                case PageInfo.PageType.KTSGoody:
                case PageInfo.PageType.KTSListGoodys:
                    {
                        if ((AppData.Properties.FLKProperty.EnabledFLKMergedKTS) && (fData != null))
                        {
                            var clone = BrokerDataClasses.Service.GTDService.GetClone(fData, false);
                            // A mismatch in goods counts between DT and KTS only warns. The merge
                            // and check go on.
                            if (fKTS.Goodys.Count != fData.Goodys.Count)
                                MessageBox.Show("Количество товаров в ДТ не соответствует количеству товаров в КТС.",
                                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                            BrokerDataClasses.Service.GTDService.MergeWithKTS(clone, fKTS);

                            var temp3 = new List<Sector.Core.SaveObject>();
                            temp3.Add(clone);
                            var elDocSave3 = new ElDocSave();
                            elDocSave3.XMLTemplate = templatePath;
                            var xmlDoc3 = elDocSave3.CreateDocument(temp3, false);
                            string mergedDocumentXml = xmlDoc3.OuterXml;
                            var mergedElDocErrors = new List<ElDocError>();
                            foreach (var err in elDocSave3.ErrorList)
                                mergedElDocErrors.Add(err);
                            elDocSave3.ErrorList.Clear();

                            objects.Add(fKTS);
                            // Template choice runs in order: the DT3 transition date wins over
                            // DT2, and with neither set the oldest KTS template is used. The path
                            // comes from GetPath(), not from the DT template path.
                            if (AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT3)
                                elDocSave3.XMLTemplate = path + "Templates\\KTS_5_1_0.xml";
                            else if (AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
                                elDocSave3.XMLTemplate = path + "Templates\\kts_5_0_6.xml";
                            else
                                elDocSave3.XMLTemplate = path + "Templates\\ktstesadout3.xml";


                            string XMLDoc = elDocSave3.CreateDocument(objects, true).OuterXml;
                            ExecFLK(BrokerDataClasses.FunctionsID.KTS, BrokerDataClasses.ELTemplateID.KTS, XMLDoc, fKTS, true,
                                mergedDocumentXml, mergedElDocErrors, elDocSave3.ErrorList, false);

                            clone.UnregisterEventHandlers(false);
                        }
                        else
                        {
                            var elDocSave3 = new ElDocSave();

                            objects.Add(fKTS);
                            if (AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT3)
                                elDocSave3.XMLTemplate = path + "Templates\\KTS_5_1_0.xml";
                            else if (AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
                                elDocSave3.XMLTemplate = path + "Templates\\kts_5_0_6.xml";
                            else
                                elDocSave3.XMLTemplate = path + "Templates\\ktstesadout3.xml";

                            string XMLDoc = elDocSave3.CreateDocument(objects, true).OuterXml;
                            ExecFLK(BrokerDataClasses.FunctionsID.KTS, BrokerDataClasses.ELTemplateID.KTS, XMLDoc, fKTS, false, "", null, elDocSave3.ErrorList, false);
                        }
                        break;
                    }
                default:
                    // A selected tab whose page type has no FLK branch raises an exception, not a
                    // silent return.
                    throw new Exception("Не определена вкладка");
            }
        }

        #endregion

        /// <summary>
        /// The check with every step (not only the electronic-template ones). makeCommand2: the
        /// declaration merged with the checked document (mergedDocumentXml) is checked as well.
        /// </summary>
        public void ExecFLK(FunctionsID fId, ELTemplateID tId, string XMLValue, SaveObject obj,
            bool makeCommand2, string mergedDocumentXml, List<ElDocError> mergedElDocErrors, List<ElDocError> errors)
        {
            // Keeps template-only mode off. The cloud and save flags take their default false
            // values.
            ExecFLK(fId, tId, XMLValue, obj, makeCommand2, mergedDocumentXml, mergedElDocErrors, errors, false);
        }

        /// <summary>
        /// Opens the cloud check of the declaration's electronic copy. When there is something
        /// to save, the declaration and its documents are saved first, silently. From the window
        /// the copy can be exported (without a new check) or the check run again.
        /// </summary>
        private void OpenCloudFLK(string xmlValue, bool needSave, bool isSaveToCustomLocation)
        {
            if (fData == null)
                return;
            // Saving comes before the window is built, so the window works with the declaration as
            // saved. Without needSave, unsaved changes are not written.
            if (needSave)
                SaveWithoutMessages();
            var window = new CloudFLKWindow(fData, GetDeclarationSyncContext(), xmlValue, new BoxNavigator(this),
                () =>
                {
                    // The export callback picks the resolution-2 or ASYCUDA export from Resolution
                    // at the moment it runs. Its second argument is false, and the custom-location
                    // flag is passed through.
                    if (fData.Resolution == 2)
                        ExportEl_r2(isSaveToCustomLocation, false);
                    else
                        ExportEl_ASYCUDA(isSaveToCustomLocation, false);
                },
                () => bFLK_ItemClick(isSaveToCustomLocation, null))
            {
                // Unlike the modal local results window, the cloud window is shown modeless and is
                // owned by this window.
                Owner = this
            };
            window.Show();
        }
	}
}
