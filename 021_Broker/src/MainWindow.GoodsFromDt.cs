/*
 * Exports the open declaration (fData) to XML through ElDocSave templates, copies goods from
 * another saved declaration into the open one, and runs several toolbar actions: opening
 * SelectSborWin, a ТНВЭД check of column 40 and opening the PGC view. Both exports check access,
 * save everything, build the XML file, write any template errors beside it, optionally pass the
 * text to ExecFLK, and then copy the result to My Documents. Both goods imports follow one order.
 * The user picks and loads a source document and picks goods in SelectGoodyFromDT_win. The goods
 * are attached to fData under a cap of 999 items, then auto-calculation is restored and the views
 * are relinked and reopened.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using System.Windows.Interop;
using CommonLib;
using Sector.Core;
using CommonLib.Notifications;
using BrokerDataClasses;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using System.ComponentModel;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using System.Windows.Documents;
using HtmlAgilityPack;
using System.Windows.Threading;
using CommonLib.Services;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using Microsoft.Win32;
using Stat.Contract;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using System.Security.AccessControl;


namespace Broker
{
    /// <inheritdoc cref="CommonLib.Notifications.NotifiableRibbonWindow" />
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, Core.IProgress, IOpenDocuments
    {
        private void EldocSaveManual_ASYCUDA(bool isSaveToCustomLocation, bool isRunFLK)
        {
            // This fixed name is both the dialog's suggested file name and the target of the copy
            // to My Documents.
            const string SAVE_FILE_NAME = @"DT_eecXML_выгружен.xml";
            // Nothing is exported without an open declaration, and the access check on
            // "CreateElCopyDeclaration" can also stop the export.
            if (fData == null) return;
            if (!BlockFunctionsService.CheckAccessLogic("CreateElCopyDeclaration", true, null))
                return;
            // Сохраняем всё
            bSaveAll_ItemClick(null, null);
            // Dts2Astana is cleared on the document before it is serialized.
            fData.Dts2Astana = null;
            var path = "";
            if (isSaveToCustomLocation)
            {
                var dialog = new SaveFileDialog
                {
                    FileName = SAVE_FILE_NAME,
                    Filter = "*.xml|*.xml"
                };
                // Cancelling the dialog ends the export before any file is written.
                if (dialog.ShowDialog() != true)
                    return;
                path = dialog.FileName;
            }
            else
            {
                path = AppData.Properties.ElCopyProperty.ElCopyPath;
            }

            string toSaveFile;
            if (isSaveToCustomLocation)
            {
                toSaveFile = path;
            }
            else
            {
                // Each default-location export gets a new name in the ElCopy folder: "DT_eec_", an
                // 8-digit date, an underscore and a 9-digit time with milliseconds. Repeated
                // exports therefore do not overwrite each other unless two fall in the same
                // millisecond.
                toSaveFile = new FileInfo(Path.Combine(AppData.Properties.ElCopyProperty.ElCopyPath, 
                    "DT_eec_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".xml")).FullName;
            }
            // saveto is always computed, but it is used only by the background copy when no custom
            // location was chosen.
            var saveto = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), SAVE_FILE_NAME)).FullName;

            // Используем ElDoc для создания xml. Указываем шаблон xml, Объект Gtd, куда сохранить файл
            string XMLTemplate = Core.FileUtils.GetPath() + @"Templates\DT_5_12_0_asycuda.xml";

            BrokerDataClasses.ElDoc.ElDocSave ElDocExport = new BrokerDataClasses.ElDoc.ElDocSave();
            // TemplateName names the same template as the file path set above.
            ElDocExport.TemplateName = "DT_5_12_0_asycuda";

            var list = new List<SaveObject> { fData };

            ElDocExport.XMLTemplate = XMLTemplate;
            // CreateDocument writes the XML to toSaveFile. The text is then read back from disk
            // for ExecFLK, so ReadAllText throws if no file was written.
            bool res = ElDocExport.CreateDocument(list, toSaveFile, false, 0, false, false, false);

            // Запишим падла!
            var text = File.ReadAllText(toSaveFile);
            // Template errors go to a UTF-8 sidecar file named after the export with ".txt"
            // appended, and the XML file itself is kept.
            if (ElDocExport.ErrorCount > 0)
            {
                string errorsTxt = ElDocExport.GetErorrList();
                System.IO.File.WriteAllText(toSaveFile + ".txt", errorsTxt, Encoding.UTF8);
            }

            if (isRunFLK)
            {
                // The user's answer is passed inverted into ExecFLK, together with the exported
                // text and the template's error list. ExecFLK is therefore called whenever
                // isRunFLK is set, even if the user answers No.
                var runFLK = MessageBox.Show(this, "Запустить форматно-логический контроль?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                ExecFLK(FunctionsID.GTDВыгрузка, ELTemplateID.GTD, text, fData, false, "", null, ElDocExport.ErrorList, !runFLK,
                    false, false, false);
            }

            if (!isSaveToCustomLocation)
            {
                var fi = new FileInfo(toSaveFile);

                // The copy to My Documents runs on a thread pool thread and swallows every
                // exception. The confirmation message below can appear before the copy finishes,
                // and a failed copy is not reported.
                ThreadPool.QueueUserWorkItem(q =>
                {
                    try
                    {
                        if (fi.Exists)
                        {
                            // An earlier copy with the same fixed name is overwritten.
                            fi.CopyTo(saveto, true);
                        }

                        // After every ElCopy-folder export, a file with this fixed name in My
                        // Documents is deleted if it exists.
                        var fiAst1 = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DT_АСТАНА-1_выгружен.xml"));
                        if (fiAst1.Exists)
                        {
                            fiAst1.Delete();
                        }
                    }
                    catch { }
                });
            }
            // For a default-location export, the message names the My Documents copy rather than
            // the timestamped file in the ElCopy folder.
            MessageBox.Show($"Файл сформирован в папке \n{(isSaveToCustomLocation ? path : @"Мои документы\DT_eecXML_выгружен.xml""")}", "", 
                MessageBoxButton.OK, MessageBoxImage.Asterisk);

            // Forces a full garbage collection once the export objects are out of use.
            GC.Collect();
        }

        /// <summary>
        /// Follows the same export flow as the ASYCUDA variant, with three differences. The
        /// template is chosen by date, the file is named after the declaration's GetNumID, and the
        /// copy to My Documents runs synchronously.
        /// </summary>
        private void EldocSaveManual_r2(bool isSaveToCustomLocation, bool isRunFLK)
        {
            if (fData == null)
                return;
            if (!BlockFunctionsService.CheckAccessLogic("CreateElCopyDeclaration", true, null))
                return;
            // Сохраняем всё
            bSaveAll_ItemClick(null, null);
            fData.Dts2Astana = null;
            var path = "";
            if (isSaveToCustomLocation)
            {
                // The dialog suggests the declaration number as the file name and opens in My
                // Documents.
                var dialog = new SaveFileDialog
                {
                    FileName = fData.GetNumID(),
                    Filter = "*.xml|*.xml",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                };


                if (dialog.ShowDialog() != true)
                    return;
                path = dialog.FileName;
            }
            else
            {
                path = AppData.Properties.ElCopyProperty.ElCopyPath;
            }

            string toSaveFile;
            if (isSaveToCustomLocation)
            {
                toSaveFile = path;
            }
            else
            {
                toSaveFile = new FileInfo(Path.Combine(AppData.Properties.ElCopyProperty.ElCopyPath,
                    "DT_eec_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".xml")).FullName;
            }

            // Without a custom location, the export is also copied to My Documents under the
            // declaration number.
            var saveto = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fData.GetNumID() + ".xml")).FullName;

            // res starts as true, so CreateDocument receives true for its last two flags, where
            // the ASYCUDA export passes false.
            var res = true;

            // Используем ElDoc для создания xml. Указываем шаблон xml, Объект Gtd, куда сохранить файл 
            string XMLTemplate = Core.FileUtils.GetPath() + @ResolveElDocXmlTemplateNameR2();

            BrokerDataClasses.ElDoc.ElDocSave ElDocExport = new BrokerDataClasses.ElDoc.ElDocSave();

            var list = new List<SaveObject> { fData };

            ElDocExport.XMLTemplate = XMLTemplate;
            res = ElDocExport.CreateDocument(list, toSaveFile, false, 0, false, res, res);

            // Запишим падла!
            var text = File.ReadAllText(toSaveFile);
            if (ElDocExport.ErrorCount > 0)
            {
                string errors = ElDocExport.GetErorrList();
                System.IO.File.WriteAllText(toSaveFile + ".txt", errors, Encoding.UTF8);
            }

            if (isRunFLK)
            {
                var runFLK = MessageBox.Show(this, "Запустить форматно-логический контроль?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                ExecFLK(FunctionsID.GTDВыгрузка, ELTemplateID.GTD, text, fData, false, "", null, ElDocExport.ErrorList, !runFLK,
                    false, false, false);
            }

            // The copy runs on the UI thread. A failure is ignored, and the message below still
            // names the My Documents file.
            if (!isSaveToCustomLocation && File.Exists(toSaveFile))
            {
                try { File.Copy(toSaveFile, saveto, true); }
                catch { }
            }

            // For a default-location export, the message shows My Documents with the declaration
            // number plus ".xml".
            MessageBox.Show($"Файл сформирован в папке \n{(isSaveToCustomLocation ? path : @"Мои документы\" + fData.GetNumID() + @".xml""")}", "", 
                MessageBoxButton.OK, MessageBoxImage.Asterisk);

            GC.Collect();
        }

        /// <summary>
        /// определим версия шаблона зависит от времени выгрузки!!!!
        /// </summary>
        /// <returns></returns>
        private string ResolveElDocXmlTemplateNameR2()
        {
            // Uses local time. An export at or after Solution21SwitchDateTemp gets the v1_2
            // template, and an earlier one gets v1_0; the switch moment itself already picks v1_2.
            var now = DateTime.Now;

            if (now >= AppData.Properties.DTProperty.Solution21SwitchDateTemp)
                return @"Templates\GoodsDeclaration_v1_2.xml";

            return @"Templates\GoodsDeclaration_v1_0.xml";
        }

        /// <summary>
        /// Copies the selected goods from another saved declaration into the open one and keeps
        /// their structure: totals stay totals, and their selected list goods go to ListGoodys
        /// linked to them.
        /// </summary>
        private void bAddGoodysFromOtherDTClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (fData == null)
                return;
            SaveFocusedElement();
            // The loop focuses the row of LastOpenedDocument in the picker if that document is in
            // the list.
            var openWindow = new OpenDocumentWindow(true) { Owner = this };
            if (openWindow.DocList != null && LastOpenedDocument != Guid.Empty)
                for (int i = 0; i < openWindow.DocList.Count; i++)
                {
                    var idItem = openWindow.DocList[i].ID;
                    if (idItem == LastOpenedDocument)
                    {
                        openWindow.view.FocusedRow = openWindow.DocList[i];
                        break;
                    }
                }
            if (openWindow.ShowDialog() == true)
            {
                // The source is loaded from storage by its ID as a separate GTD object, not as
                // fData.
                var dTG = new BrokerDataClasses.GTD(null, null);
                dTG.ID = openWindow.SelectedDocument.ID;
                dTG.Load();

                // Логика новой ДТ
                int goodysCount = 999;
                // Before goods are added, costs switch to user-entered values and both
                // auto-calculations are turned off. After the loop only the auto-calculations are
                // turned back on, and the final message asks the user to fill in the cost table.
                fData.TableCosts.CalcCostMode = CalcCostMode.dmUserCostValues;
                fData.AutoCalcG47 = false;
                fData.AutoCalcGB = false;

                // The currency codes are compared now, but the result is only reported in the
                // final message.
                var differCurrency = fData.g22.Currency.Code != dTG.g22.Currency.Code;

                // goodysCount becomes the number of free slots under 999. For example, 990
                // existing goods leave 9.
                goodysCount -= fData.GoodyCount;

                var selectWindow = new SelectGoodyFromDT_win(dTG, fData.GoodyCount) { Owner = this };

                selectWindow.ShowDialog();
                if (selectWindow.DialogResult != true)
                {
                    // On cancel, the loaded source's handlers are unregistered and no goods are
                    // added.
                    dTG.UnregisterEventHandlers(false);
                    dTG = null;
                    return;
                }

                Metrics.Inc("dt_tools_goodys_from_other_dt");

                // Различим тотал и одиночные (не тотал) товары
                // Сгенерить тотал , Генерить нумерацию , Генерация Ключей, обработка в случае одно общего товара в Тотал , 
                // выбор ea redundantны после выбора
                foreach (var item in selectWindow.GoodyList.Where(s => s.IsSelected || s.GoodyList?.Any(d => d.IsSelected) == true))
                {
                    // An item reaches this point if it is selected itself or if any of its list
                    // goods is selected. Each such item uses one slot.
                    var good = item.goody;

                    if (goodysCount <= 0)
                        break;

                    goodysCount--;

                    // A total uses its own slot and needs at least two slots left afterwards,
                    // otherwise the whole loop ends. For example, with 3 slots and 4 selected list
                    // goods, 2 slots remain, so the total is added, two list goods fit, and the
                    // inner loop stops at the third.
                    if (good.IsTotalGoody)
                    {
                        good.ID = Guid.NewGuid();
                        if (goodysCount < 2)
                            break;
                        good.MainObject = fData;
                        // g37 is copied from the first goods item of the open declaration, so
                        // fData.Goodys must not be empty here.
                        good.g37.Assign(fData.Goodys[0].g37);
                        // Only top-level goods get keys. List goods are linked to their total
                        // through TotalGoodyID instead.
                        good.Key = fData.GetNextGoodsKey();
                        fData.Goodys.Add(good);

                        foreach (var gd in item.GoodyList.Where(s => s.IsSelected).Select(s => s.goody))
                        {
                            if (goodysCount <= 0)
                                break;
                            goodysCount--;
                            gd.MainObject = fData;
                            gd.g37.Assign(fData.Goodys[0].g37);
                            gd.ID = Guid.NewGuid();
                            // The link uses the new ID that the total was given above, not its ID
                            // in the source.
                            gd.TotalGoodyID = good.ID;
                            fData.ListGoodys.Add(gd);
                        }
                        // continue skips the single-goods code below, which would otherwise add
                        // the total a second time.
                        continue;
                    }
                    good.ID = Guid.NewGuid();
                    good.MainObject = fData;
                    good.g37.Assign(fData.Goodys[0].g37);
                    good.Key = fData.GetNextGoodsKey();
                    fData.Goodys.Add(good);

                }

                // IsListGoodys is recomputed from whether any list goods now exist.
                fData.IsListGoodys = fData.ListGoodys.Any();
                fData.GoodyCount = 0;
                // AutoCalcGB is switched back on while IsLoaded is false, and AutoCalcG47 only
                // after IsLoaded is true again.
                fData.IsLoaded = false;
                fData.AutoCalcGB = true;
                fData.IsLoaded = true;
                fData.AutoCalcG47 = true;
                // After relinking, the goods tab is reopened only when there is more than one
                // goods item, and the list tab only when list goods exist.
                ReLinkGTD();
                OpenGTDMain();
                if (fData.Goodys.Count > 1)
                    OpenGTDGoodys();
                if (fData.IsListGoodys)
                    OpenListGoodys();

                var differCurrencyMessage = "";
                if (differCurrency)
                    differCurrencyMessage = $"\nКоды валют в гр. 22 разные. Проверьте гр. 42 добавленных товаров.";


                MessageBox.Show($"Добавление товаров прошло успешно.\nАвторасчет в Общей таблице расходов отключен, необходимо ее заполнить!{differCurrencyMessage}\nПроверьте гр. 36 добавленных товаров.",
                    "Внимание", MessageBoxButton.OK);
            }

            
        }
        
        /// <summary>
        /// Imports goods for a change of procedure. Totals are split so that their selected list
        /// goods become ordinary goods. Every added item gets the source regime's code in g37 and a
        /// column 40 row pointing at the source declaration.
        /// </summary>
        private void bAddGoodysFromOtherDTWithPeregime_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (fData == null)
                return;
            SaveFocusedElement();
            var openWindow = new OpenDocumentWindow(true) { Owner = this };
            if (openWindow.DocList != null && LastOpenedDocument != Guid.Empty)
                for (int i = 0; i < openWindow.DocList.Count; i++)
                {
                    var idItem = openWindow.DocList[i].ID;
                    if (idItem == LastOpenedDocument)
                    {
                        openWindow.view.FocusedRow = openWindow.DocList[i];
                        break;
                    }
                }
            if (openWindow.ShowDialog() == true)
            {
                var dTG = new BrokerDataClasses.GTD(null, null);
                dTG.ID = openWindow.SelectedDocument.ID;
                dTG.Load();

                // Логика новой ДТ
                int goodysCount = 999;
                fData.TableCosts.CalcCostMode = CalcCostMode.dmUserCostValues;
                fData.AutoCalcG47 = false;
                fData.AutoCalcGB = false;

                var differCurrency = fData.g22.Currency.Code != dTG.g22.Currency.Code;

                goodysCount -= fData.GoodyCount;
                var addedGoods = new List<GTDGoody>();

                var selectWindow = new SelectGoodyFromDT_win(dTG, fData.GoodyCount) { Owner = this };

                selectWindow.ShowDialog();


                if (selectWindow.DialogResult != true)
                {
                    dTG.UnregisterEventHandlers(false);
                    dTG = null;
                    return;
                }

                Metrics.Inc("dt_tools_goodys_from_other_dt_2");
                // Различим тотал и одиночные (не тотал) товары
                var G37 = fData.Goodys[0].g37;
                // Сгенерить тотал , Генерить нумерацию , Генерация Ключей, обработка в случае одно общего товара в Тотал , 
                // выбор ea redundantны после выбора
                foreach (var item in selectWindow.GoodyList.Where(s => s.IsSelected || s.GoodyList?.Any(d => d.IsSelected) == true))
                {
                    var good = item.goody;

                    string goodyNumber;
                    // The "#" format turns goods number 5 into "5" and 0 into an empty string.
                    // List goods of a total get the total's number.
                    int goodNumber = good.GoodyNum;
                    goodyNumber = goodNumber.ToString("#");

                    

                    // костыли для удаления Заглушки
                    if (fData.Goodys.Count == 1 && fData.ListGoodys.Count == 0 && string.IsNullOrEmpty(fData.Goodys[0].g33))
                    {
                        // A lone goods item with an empty g33 and no list goods counts as a
                        // placeholder. It is removed, detached and unsubscribed, and its slot is
                        // returned to goodysCount.
                        goodysCount++;
                        // G37 was taken before the loop, so the placeholder's g37 is still copied
                        // after the placeholder is removed.
                        var goody = fData.Goodys[0];
                        fData.Goodys.Remove(goody);
                        goody.MainObject = null;
                        goody.UnregisterEventHandlers();
                    }

                    if (goodysCount <= 0)
                        break;

                    goodysCount--;

                    // The total uses a slot but is not added itself. Only its selected list goods
                    // are added, each as an ordinary item with no link to a total.
                    if (good.IsTotalGoody)
                    {
                        foreach (var gd in item.GoodyList.Where(s => s.IsSelected).Select(s => s.goody))
                        {
                            if (goodysCount <= 0)
                                break;
                            goodysCount--;
                            gd.MainObject = fData;
                            gd.IsListGoodys = false;
                            gd.TotalGoodyID = Guid.Empty;
                            gd.SetDefaultPreferency();
                            // Preference defaults and the column 43 default follow the direction
                            // and code of the source declaration's regime.
                            gd.SetDefaultG43ByProcedure(dTG.Regime.Direction, dTG.Regime.RegimeCode);
                            gd.g37.Assign(G37);
                            gd.g37.G37_2 = dTG.Regime.RegimeCode;
                            gd.ID = Guid.NewGuid();

                            // The column 40 row records the source's customs office, date and
                            // number, the source goods number, and the net weight taken from g38.
                            gd.g40.List.Add(new DocG40(gd)
                            {
                                CodeCustom = dTG.gA.TO,
                                DocDate = dTG.gA.Date,
                                DocNumber = dTG.gA.Num,
                                GoodNumber = goodyNumber,
                                NetWeightQuantity = gd.g38
                            });
                            // Each flattened list good gets its own key as a top-level item.
                            gd.Key = fData.GetNextGoodsKey();
                            fData.Goodys.Add(gd);
                        }
                        continue;
                    }
                    good.ID = Guid.NewGuid();
                    good.MainObject = fData;
                    good.SetDefaultPreferency();
                    good.SetDefaultG43ByProcedure(dTG.Regime.Direction, dTG.Regime.RegimeCode);
                    good.g37.Assign(G37);
                    good.g37.G37_2 = dTG.Regime.RegimeCode;
                    // For single goods, the row is filled between BeginLoad and EndLoad and added
                    // to the list before EndLoad.
                    var g40 = new DocG40(good);
                    g40.BeginLoad();
                    g40.CodeCustom = dTG.gA.TO;
                    g40.DocDate = dTG.gA.Date;
                    g40.DocNumber = dTG.gA.Num;
                    g40.GoodNumber = goodyNumber;
                    g40.NetWeightQuantity = good.g38;
                    good.g40.List.Add(g40);
                    g40.EndLoad();
                    
                    good.Key = fData.GetNextGoodsKey();
                    fData.Goodys.Add(good);

                }

                // This import adds nothing to ListGoodys, so IsListGoodys reflects only list goods
                // that already existed.
                fData.IsListGoodys = fData.ListGoodys.Any();
                fData.GoodyCount = 0;
                fData.IsLoaded = false;
                fData.AutoCalcGB = true;
                fData.IsLoaded = true;
                fData.AutoCalcG47 = true;
                // Unlike the other import, only the goods and list tabs are reopened here, not the
                // main tab.
                ReLinkGTD();
                if (fData.Goodys.Count > 1)
                    OpenGTDGoodys();
                if (fData.IsListGoodys)
                    OpenListGoodys();

                var differCurrencyMessage = "";
                if (differCurrency)
                    differCurrencyMessage = $"\nКоды валют в гр. 22 разные. Проверьте гр. 42 добавленных товаров.";


                MessageBox.Show($"Добавление товаров прошло успешно.\nАвторасчет в Общей таблице расходов отключен, необходимо ее заполнить!{differCurrencyMessage}\nПроверьте гр. 36 добавленных товаров.",
                    "Внимание", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Opens SelectSborWin for the document behind the active tab. Each group of page types
        /// picks fData, fKdtkts or fPGC with its own caption. A missing document or any other page
        /// type ends the handler without a window, and the metric is counted only when the window
        /// is confirmed.
        /// </summary>
        private void bSelectSbor_click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            var item = Tabs.SelectedItem as DXTabItem;
            if (item == null)
                return;
            var pageinfo = item.Tag as PageInfo;
            if (pageinfo == null)
                return;
            string path = GetPath();
            List<SaveObject> list = new List<SaveObject>();
            string sfile = AppData.Properties.TransitionPeriodProperty.GetPathDT();

            switch (pageinfo.Type)
            {
                case PageInfo.PageType.GTDMain:
                case PageInfo.PageType.GTDGoodys:
                case PageInfo.PageType.ListGoodys:
                    if (fData == null) return;
                    var win = new SelectSborWin(fData,"ДТ") { Owner = this };
                    if (win.ShowDialog() == true)
                        Metrics.Inc("dt_tools_view_sbor_dt");
                    break;
                case PageInfo.PageType.KDTKTSMain:
                case PageInfo.PageType.KDTKTSGoodys:
                case PageInfo.PageType.KDTKTSListGoodys:
                    if (fKdtkts == null) return;
                    var winkdtkts = new SelectSborWin(fKdtkts,"КДТ") { Owner = this };
                    if (winkdtkts.ShowDialog() == true)
                        Metrics.Inc("dt_tools_view_sbor_kdt");
                    break;
                case PageInfo.PageType.PGC:
                case PageInfo.PageType.PGCGoodys:
                case PageInfo.PageType.PGCListGoodys:
                    if (fPGC == null) return;
                    var winpgc = new SelectSborWin(fPGC,"Расчет обеспечения") { Owner = this };
                    if (winpgc.ShowDialog() == true)
                        Metrics.Inc("dt_tools_view_sbor_pgc");
                    break;
            }
        }

        /// <summary>
        /// Checks every ТНВЭД code in column 40 rows of all goods against the ТНВЭД dictionary.
        /// Each code that is not valid on its row's date is reported as an error in ELFLKWindow.
        /// </summary>
        private void bGoods_TNVED_G40_Check_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_goods_tnved_g40_check");
            const string function_name = "Проверка графы 40..";
            BeginProgressBar(function_name);
            BindingList<ELFunctionResult> findlist = new BindingList<ELFunctionResult>();
            BrokerDataClasses.GTD gtd = fData;
            double progressvalue = 0;
            DoProgressBar(progressvalue, function_name);
            double perOne = 100 / gtd.Goodys.Count;
            try
            {
                // When no row has a code, the check is skipped and the "no errors" message is
                // shown.
                if (gtd.Goodys.SelectMany(a => a.g40.List).Any(a => !string.IsNullOrWhiteSpace(a.TNVEDCode)))
                {
                    // The dictionary date is the latest DocDate among the rows, capped at the
                    // declaration date gA.Date. For example, rows dated the 10th and 20th with a
                    // declaration dated the 15th load the dictionary for the 15th.
                    DateTime dateRow =
                        gtd.Goodys.Where(a => a.g40.List.Count > 0).Max(a => a.g40.List.Max(x => x.DocDate));

                    if (dateRow > gtd.gA.Date)
                        dateRow = gtd.gA.Date;

                    sprTnved dictobj =
                        (sprTnved)AppData.Dictionarys.GetDictionary((int)DictionaryTypes.sprTnved, dateRow);

                    // Rows are grouped by their (DocDate, TNVEDCode) pair, so each pair is looked
                    // up once. GetDictTnvedCodesValidOnDate returns a validity flag for each pair
                    // key.
                    var groupedG40List = gtd.Goodys.Where(a => a.g40.List.Any()).SelectMany(a => a.g40.List)
                        .Where(a => !string.IsNullOrWhiteSpace(a.TNVEDCode))
                        .GroupBy(a => (a.DocDate, a.TNVEDCode))
                        .Distinct()
                        .ToDictionary(a => a.Key, b => b.ToList());

                    var tuples = groupedG40List.Keys.ToList();

                    var validCodes = dictobj.GetDictTnvedCodesValidOnDate(tuples);

                    var incorrectValidCodes = validCodes.Where(a => a.Value == false);

                    // Every row under an invalid pair is reported with its goods number and its
                    // 1-based position in that goods item's column 40.
                    foreach (var validCode in incorrectValidCodes)
                    {
                        if(groupedG40List.TryGetValue(validCode.Key, out var g40List))
                        {
                            foreach (var g40 in g40List)
                            {
                                // Rows whose MainObject is not a GTDGoody are not reported.
                                if (g40?.MainObject is GTDGoody good)
                                {
                                    var message = $"Товар №{good.GoodyNum} в графе 40 в строке №{good.g40.List.IndexOf(g40) + 1}";
                                    var error = new ELFunctionResult
                                    {
                                        GoodyNum = good.GoodyNum,
                                        Message = $"{message} код ТНВЭД {g40.TNVEDCode} не найден в справочнике на указанную дату - {g40.DocDate.ToShortDateString()}",
                                        CriticalLevel = ELCriticalLevel.clError
                                    };

                                    findlist.Add(error);
                                }
                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any exception during the check becomes a single error entry, so it appears in
                // the same results window.
                var frlist = new ELFunctionResult();
                frlist.Message = $"Не удалось выполнить проверку G40TNVED - ошибка: {ex.Message}";
                frlist.CriticalLevel = ELCriticalLevel.clError;
                findlist.Add(frlist);
            }

            // The results window is modal, so the progress bar ends only after it closes.
            if (findlist.Count > 0)
            {
                ELFLKWindow Win = new ELFLKWindow();
                Win.Owner = this;
                Win.DataSource = findlist;
                Win.ShowDialog();
            }
            else
            { MessageBox.Show("В процессе проверки \nошибки  не обнаружены.", "Внимание"); }
            EndProgressBar();
        }

        private void bPGC_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // The focused element is saved before the PGC view opens.
            SaveFocusedElement();
            OpenPGC(false);
        }
    }
}
