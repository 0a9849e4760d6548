/*
 * Ribbon tool commands of the main window for the KTS, KDT/KTS and main declaration documents held
 * in the fields fKTS, fKDT, fKdtkts and fData. The handlers add or copy goods, force a box 47
 * recalculation, open the total cost tables and autofill dialogs, export accountant reports and
 * electronic copies, and open declaration files handed over by GTM. Most handlers first check that
 * the document they need is open and then pick a variant by its Resolution: 2 selects the R2
 * window, and any other value selects the classic one. Exports commit the focused element and
 * close graphs before they read fData.
 */
using BrokerDataClasses;
using BrokerDataClasses.ElDoc;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KTS;
using CommonLib;
using CommonLib.Services;
using Core;
using Sector.Core;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using Microsoft.Win32;
using Sender;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Broker.KTS;
using Broker.Stat;
using FileService = Broker.Services.FileService;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.G47Recalc;
using Broker.GTD.R2.G44Components;
using System.Windows.Media.TextFormatting;
using CommonLib.Notifications;
using DevExpress.Data;
using System.Diagnostics.CodeAnalysis;

namespace Broker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : CommonLib.Notifications.NotifiableRibbonWindow, INotifyPropertyChanged, Core.IProgress, BrokerDataClasses.IOpenDocuments
    {
        #region сервисные методы

        /// <summary>
        /// Asks for confirmation, then appends one new KTSGoody2 to fKTS.Goodys, but only on a KTS
        /// or KTSGoody tab. On any other tab type nothing is added, yet the rate refresh below
        /// still runs.
        /// </summary>
        private void baddDop_kts_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {

            if (System.Windows.MessageBox.Show("Добавить новый  товар?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            var tabItem = Tabs.SelectedItem as DXTabItem;
            if (tabItem == null)
            {
                return;
            }

            var pageInfo = tabItem.Tag as PageInfo;
            if (pageInfo == null)
            {
                return;
            }
            
            // GoodyNum is 1-based and follows the current count: with 3 goods, the new one gets
            // number 4.
            var newG = new KTSGoody2(fKTS);
            newG.GoodyNum = fKTS.Goodys.Count+1;
            switch (pageInfo.Type)
            {
                case PageInfo.PageType.KTS:
                    fKTS.Goodys.Add(newG);
                    // On the KTS summary page, the main window that owns the page's layer manager
                    // opens a goody tab through OpenKTSGoody(false), so the new goody becomes
                    // visible.
                    if (fKTS.Goodys.Count >= 1)
                    {
                        var securityParent = pageInfo.LayerManager.Owner as MainWindow;
                        if (securityParent != null)
                            securityParent.OpenKTSGoody(false);
                    }
                    break;
                case PageInfo.PageType.KTSGoody:
                    fKTS.Goodys.Add(newG);
                    break;

            }
            // The current AutoCalcG47 value is saved and forced off while rates are refreshed,
            // then restored at the end, so the flag ends as it began.
            var autoCalc = fKTS.AutoCalcG47;
            fKTS.AutoCalcG47 = false;

            // Only the older recalculation path refreshes rates here, by calling GetRates(false)
            // on a ToList snapshot of every goody.
            if(!G47RecalcRouting.UseNewMechanism)
                fKTS.Goodys.ToList().ForEach(s => s.GetRates(false));

            // Static rate state is reset after the refresh: the auto-rate list is emptied and
            // information messages are allowed again.
            Rates.list_autorate.Clear();
            Rates.HideInformationMsg = false;

            fKTS.AutoCalcG47 = autoCalc;
        }

        /// <summary>
        /// Copies one goody to the end of the KTS through fKTS.DetaleKtsGoody. On the KTS page the
        /// copy is of the first goody, on a goody tab it is of the goody at that tab's GoodyIndex,
        /// and on a list tab it is of the ListGoodys entry at its index. Total goods are refused on
        /// the first two tab types only.
        /// </summary>
        private void bDetal_kts_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_detal_kts");

            if (System.Windows.MessageBox.Show("По данной команде будет создана копия товара и помещена в конце КТС." +
                    " Продолжить?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }

            var tabItem = Tabs.SelectedItem as DXTabItem;
            if (tabItem == null)
            {
                return;
            }
            var pageInfo = tabItem.Tag as PageInfo;
            if (pageInfo == null)
            {
                return;
            }

            var detailed = false;
            var needOpenGoody = fKTS.Goodys.Count == 1;
            switch (pageInfo.Type)
            {
                case PageInfo.PageType.KTS:
                    var firstGoodys = fKTS.Goodys[0];

                    // A total goody cannot be copied; the user is told and the command ends before
                    // anything changes.
                    if (firstGoodys.IsTotalGoody)
                    {
                        System.Windows.MessageBox.Show("Невозможно детализировать общий товар", "Операция отменена!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                        
                    detailed = fKTS.DetaleKtsGoody(firstGoodys);

                    break;
                case PageInfo.PageType.KTSGoody:
                    var ktsGoods2 = (Broker.KTS.KTSGoods2)pageInfo.UC;

                    var ktsGoodys = fKTS.Goodys[ktsGoods2.GoodyIndex];
                    if (ktsGoodys.IsTotalGoody)
                    {
                        System.Windows.MessageBox.Show("Невозможно детализировать общий товар", "Операция отменена!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    detailed = fKTS.DetaleKtsGoody(ktsGoodys);

                    break;
                case PageInfo.PageType.KTSListGoodys:
                    var ktsGoodsList = (Broker.KTS.KTSGoodsList)pageInfo.UC;

                    var ktsGoodys2 = fKTS.ListGoodys[ktsGoodsList.GoodyIndex];
                    detailed = fKTS.DetaleKtsGoody(ktsGoodys2);

                    break;
            }

            // Stops when DetaleKtsGoody reported false or the tab type matched no case, so rates
            // are refreshed and tabs reopened only after a copy was made.
            if ( ! detailed)
                return;

            var autoCalc = fKTS.AutoCalcG47;
            fKTS.AutoCalcG47 = false;

            if(!G47RecalcRouting.UseNewMechanism)
                fKTS.Goodys.ToList().ForEach(s => s.GetRates(false));

            Rates.list_autorate.Clear();
            Rates.HideInformationMsg = false;

            fKTS.AutoCalcG47 = autoCalc;
            

            // OpenKTSGoody(true) runs only after the flag has been restored.
            OpenKTSGoody(true);
        }
        /// <summary>
        /// When box 47 autocalculation is off, the user is asked to turn it on. Yes sets it to true
        /// inside TriggerG47RecalcByButton; No leaves it off and recalculates nothing. When it is
        /// already on, the flag is set to false and then to true, so it goes through a change to
        /// true even though it was already on.
        /// </summary>
        private void bKTSG47_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_kts_g47");
            if (!fKTS.AutoCalcG47)
            {
                var res = System.Windows.MessageBox.Show("Авторасчет графы 47 отключен. Для пересчета необходимо его включить.\nВключить авторасчет графы 47?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                if (res == MessageBoxResult.Yes)
                    TriggerG47RecalcByButton(() =>
                    {
                        fKTS.AutoCalcG47 = true;
                    });
                return;
            }
            TriggerG47RecalcByButton(() =>
            {
                fKTS.AutoCalcG47 = false;
                fKTS.AutoCalcG47 = true;
            });
        }


        /// <summary>
        /// Refuses when no KTS is open, or when the KTS has no TableCosts (an older KTS has none),
        /// and only then opens the dialog.
        /// </summary>
        private void bTotalTableCosts_kts_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_total_table_costs_kts");

            if (fKTS == null)
            {
                System.Windows.MessageBox.Show("Для открытия общей таблицы расходов необходимо создать КТС!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (fKTS.TableCosts == null)
            {
                System.Windows.MessageBox.Show("У вас старая КТС (без таблицы расходов).\nЧтобы таблица расходов была доступна, пересоздайте КТС", "Внимание");
                return;
            }
            OpenKTSTotalTableCostsDialog();
            
        }

        /// <summary>
        /// The table window is chosen by the main declaration's Resolution, not by the KTS: 2 gives
        /// the R2 window, and any other value gives the classic one.
        /// </summary>
        private void OpenKTSTotalTableCostsDialog()
        {
            if (fData.Resolution == 2)
            {
                OpenKTSTotalTableCostsResolutionTwo();
            }
            else
            {
                OpenKTSTotalTableCostsResolutionOne();
            }
        }

        private void OpenKTSTotalTableCostsResolutionOne()
        {
            // A modal window owned by the main window, bound directly to fKTS.TableCosts.
            var dialog = new TotalTableCostsWindow(false) { Owner = this, Title = "Общая таблица расходов (КТС)", DataSource = fKTS.TableCosts };
            dialog.ShowDialog();
        }

        private void OpenKTSTotalTableCostsResolutionTwo()
        {
            var dialog = new Broker.R2.TotalTableCostsWindow_R2(false, null) { Owner = this, Title = "Общая таблица расходов (КТС)", DataSource = fKTS.TableCosts };
            dialog.ShowDialog();
        }



        private void bWinCurrencyRate_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_currency_rate_view");
            ShowCurrency();
        }

        /// <summary>
        /// With no declaration open, the GTM file is opened at once. Otherwise the user is warned,
        /// and the path and the waiting flag are only stored; nothing is opened in this call.
        /// </summary>
        public void OpenFileFromGTM_timed(string fileFromGtm)
        {
            if (fData == null)
            {
                OpenFileFromGTM(fileFromGtm);
                return;
            }
            
            //show message
            System.Windows.MessageBox.Show("Перед открытием файла GTM необходимо вначале закрыть открытый файл ДТ," +
                " сохранив его при необходимости.", "Внимание! Есть открытая Декларация", MessageBoxButton.OK,
                MessageBoxImage.Warning);

            waitingfilefromgtm = fileFromGtm;
            waitclosefdata = true;
        }

        #endregion

        #region Формирование ЭЛ. бух отчета

        /// <summary>
        /// Commits the focused element and closes graphs before building the report from fData.
        /// </summary>
        private void bbReportBuhGTM_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            CloseGraphs();
            EldocSave_buhGTM();
        }
        /// <summary>
        /// Builds the accountant report (.sbuh) for the main declaration. A declaration that is not
        /// Prepared is saved first. The XML comes from the dt_buh_otchet.xml template and is
        /// written to a temporary file. Any errors go to a .txt file, format-logical control may
        /// run, and the temporary content is then written into the chosen file.
        /// </summary>
        private void EldocSave_buhGTM()
        {
            if (fData == null)
                return;
            // Status is compared with GTDStatus.Prepared; any other status triggers
            // bSaveAll_ItemClick before the export.
            if (fData != null && fData.Status != (int)GTDStatus.Prepared) //если декларация открыта и не сформирована
            {
                bSaveAll_ItemClick(null, null);
            }
            SaveFileDialog dlg = new SaveFileDialog()
            {
                Filter = "Отчет бухгалтеру (.sbuh)|*.sbuh",
                DefaultExt = ".sbuh",
                Title = "Отчет бухгалтеру - укажите имя файла куда сохранить отчет",
                FileName = "Отчёт бухгалтеру SBUH " + fData.NumID
            };

            if (dlg.ShowDialog() != true)
                return;

            // The metric is counted only after the user has confirmed a file name.
            Metrics.Inc("dt_tools_report_sbuh");

            var path = GetPath();
            string filename = dlg.FileName;

            // If the selected tab is missing or its Tag is not a PageInfo, the export stops
            // silently even though a file was chosen.
            var tabItem = Tabs.SelectedItem as DXTabItem;
            if (tabItem == null)
            {
                return;
            }
            var pageInfo = tabItem.Tag as PageInfo;
            if (pageInfo == null)
            {
                return;
            }
            SaveObject obj = null;
            // GetPath() is joined to the template path by plain string concatenation, so its
            // result has to end with a directory separator.
            var templateFilename = path + @"Templates\dt_buh_otchet.xml";
            obj = fData;

            // Path.GetTempFileName creates an empty temporary file; CreateDocument writes the XML
            // into it, and the finally block removes it.
            var contentFileName = Path.GetTempFileName();
           
            // An existing file at the chosen path is deleted before the new report is produced.
            if (File.Exists(filename)) File.Delete(filename);
            var docu = new ElDocSave();
            docu.XMLTemplate = templateFilename;
            
            // El_IsMakingBuhReportElCopy stays true only while the document is built and checked;
            // the finally block resets it even when an exception escapes.
            fData.El_IsMakingBuhReportElCopy = true;
            try
            {
                var ids = new List<SaveObject> { obj };
                // The SbuhMarkingExportScope opened for the same list is disposed as soon as
                // CreateDocument returns.
                using (GTDGoody.SbuhMarkingExportScope.Begin(ids))
                {
                    docu.CreateDocument(ids, contentFileName, false /*isGive0409108Error*/, (byte) ProgramMode.Debug,
                        false, false);
                }

                string el_sbuh = File.ReadAllText(contentFileName);

                // Errors do not stop the export. They are saved in UTF-8 next to the report with a
                // .txt extension, so "report.sbuh" gets "report.txt".
                if (docu.ErrorCount > 0)
                {
                    var list_err = docu.GetErorrList();

                    File.WriteAllText(Path.ChangeExtension(filename, "txt"), list_err, Encoding.UTF8);
                }

                // flk_off is true only when the user answers No. The question is asked after the
                // XML already exists.
                var flk_off = MessageBox.Show(this, "Запустить форматно-логический контроль?",
                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No;

                // ExecFLK receives the generated XML text, the declaration and the ElDocSave error
                // list, with flk_off as the last argument.
                ExecFLK(FunctionsID.EL_Formation, ELTemplateID.Ot1, el_sbuh, fData, false, "", null, docu.ErrorList, flk_off);

                if (File.Exists(contentFileName))
                {
                    FileUtils.WriteSbuhFromFile(filename, contentFileName);
                }
            }
            finally
            {
                fData.El_IsMakingBuhReportElCopy = false;

                if (File.Exists(contentFileName))
                {
                    File.Delete(contentFileName);
                }
            }

            // Shown only when the try block finished, because an exception leaves the method
            // before this line.
            MessageBox.Show("Отчет сформирован", "Отчет бухгалтеру", MessageBoxButton.OK, MessageBoxImage.Information);

        }
        /// <summary>
        /// The KDT/KTS form of the accountant report. It uses the same template and scope but
        /// offers no default file name, counts no metric, writes no error file, runs no
        /// format-logical control and sets no report flag. The temporary file is deleted right
        /// after its content is copied.
        /// </summary>
        private void EldocSave_buhGTM_kdt()  //KDTKTS
        {
            if (fKdtkts != null && fKdtkts.Status != (int)GTDStatus.Prepared) //если декларация открыта и не сформирована
            {
               bSaveAll_ItemClick(null, null);
            }
            SaveFileDialog dlg = new SaveFileDialog()
            {
                Filter = "Отчет бухгалтеру (.sbuh)|*.sbuh",
                DefaultExt = ".sbuh",
                Title = "Отчет бухгалтеру - укажите имя файла куда сохранить отчет"
            };

            if (dlg.ShowDialog() != true)
                return;

            var path = GetPath();

            var tabItem = Tabs.SelectedItem as DXTabItem;
            if (tabItem == null)
            {
                return;
            }
            var pageInfo = tabItem.Tag as PageInfo;
            if (pageInfo == null)
            {
                return;
            }
            SaveObject obj = null;
            var templateFilename = path + @"Templates\dt_buh_otchet.xml";
            obj = fKdtkts;

            // A one-element array holds the temporary file path that CreateDocument writes to.
            string[] outputElFiles = new string[1];
            outputElFiles[0] = Path.GetTempFileName();

            if (File.Exists(dlg.FileName)) File.Delete(dlg.FileName);
            var docu = new ElDocSave();
            docu.XMLTemplate = templateFilename; 
            var ids = new List<SaveObject> { obj };
            using (GTDGoody.SbuhMarkingExportScope.Begin(ids))
            {
                docu.CreateDocument(ids, outputElFiles[0], false /*isGive0409108Error*/, (byte) ProgramMode.Debug, false,
                    false);
            }
            
            // The temporary content is copied into the chosen file and then deleted. If
            // CreateDocument throws, neither step runs.
            if (File.Exists(outputElFiles[0]))
            {
                FileUtils.WriteSbuhFromFile(dlg.FileName, outputElFiles[0]);
                System.IO.File.Delete(outputElFiles[0]);
            }

            MessageBox.Show("Отчет сформирован", "Отчет бухгалтеру", MessageBoxButton.OK, MessageBoxImage.Information);

        }
        #endregion

        #region Экспорт документов в zip архив
        /// <summary>
        /// Follows the same order as the other exports: commit the focused element, close graphs,
        /// then EldocSaveManual.
        /// </summary>
        private void bExportEL_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            CloseGraphs();
            EldocSaveManual();
        }
        #endregion

        /// <summary>
        /// fKDT takes priority: fKdtkts is handled only when fKDT is null. Each document gets the
        /// same rule as the KTS command: if autocalculation is off, ask and only turn it on; if it
        /// is on, set it off and on again. With neither document open, nothing happens.
        /// </summary>
        private void bKDTKTSG47_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_kdtkts_g47");
            if (fKDT != null && !fKDT.AutoCalcG47)
            {
                var res = System.Windows.MessageBox.Show("Авторасчет графы 47 отключен. Для пересчета необходимо его включить.\nВключить авторасчет графы 47?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                if (res == MessageBoxResult.Yes)
                    TriggerG47RecalcByButton(() =>
                    {
                        fKDT.AutoCalcG47 = true;
                    });
                return;
            }
            if (fKDT != null)
                TriggerG47RecalcByButton(() =>
                {
                    fKDT.AutoCalcG47 = false;
                    fKDT.AutoCalcG47 = true;
                });
            else if (fKdtkts != null && !fKdtkts.AutoCalcG47)
            {
                var res = System.Windows.MessageBox.Show("Авторасчет графы 47 отключен. Для пересчета необходимо его включить.\nВключить авторасчет графы 47?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                if (res == MessageBoxResult.Yes)
                    TriggerG47RecalcByButton(() =>
                    {
                        fKdtkts.AutoCalcG47 = true;
                    });
            }
            else if (fKdtkts != null)
                TriggerG47RecalcByButton(() =>
                {
                    fKdtkts.AutoCalcG47 = false;
                    fKdtkts.AutoCalcG47 = true;
                });
        }

        /// <summary>
        /// Same checks as the KTS cost table, applied to fKdtkts and its TableCosts.
        /// </summary>
        private void bTotalTableCosts_kdtkts_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_total_table_costs_kdtkts");

            if (fKdtkts == null)
            {
                System.Windows.MessageBox.Show("Для открытия общей таблицы расходов необходимо создать КДТ!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (fKdtkts.TableCosts == null)
            {
                System.Windows.MessageBox.Show("У вас старая КДТ (без таблицы расходов).\nЧтобы таблица расходов была доступна, пересоздайте КДТ", "Внимание");
                return;
            }
            OpenKDTKTSTotalTableCostsDialog();
        }

        private void OpenKDTKTSTotalTableCostsDialog()
        {
            // The Resolution is read from the open KDT/KTS.
            if (fKdtkts.Resolution == 2)
            {
                OpenKDTKTSTotalTableCostsResolutionTwo();
            }
            else
            {
                OpenKDTKTSTotalTableCostsResolutionOne();
            }
        }

        private void OpenKDTKTSTotalTableCostsResolutionOne()
        {
            // Modal window owned by the main window and bound directly to fKdtkts.TableCosts.
            var dialog = new TotalTableCostsWindow(false) { Owner = this, Title = "Общая таблица расходов (КДТ)", DataSource = fKdtkts.TableCosts };
            dialog.ShowDialog();
        }

        private void OpenKDTKTSTotalTableCostsResolutionTwo()
        {
            var dialog = new Broker.R2.TotalTableCostsWindow_R2(false, null) { Owner = this, Title = "Общая таблица расходов (КДТ)", DataSource = fKdtkts.TableCosts };
            dialog.ShowDialog();
        }
        /// <summary>
        /// Needs at least two goods, because copying box 43 from the only goody would have no
        /// target.
        /// </summary>
        private void bCopyG43_KTS_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_copy_gr_43");
            if (fKTS == null || fKTS.Goodys.Count < 2)
                return;
            CopyG43 dlg = new CopyG43();
            // The list shows 1-based goody numbers, but the 0-based SelectedIndex is passed on.
            // Only OK copies; cancelling or closing the dialog leaves the goods as they are.
            dlg.ComboBox.ItemsSource = Enumerable.Range(1, fKTS.Goodys.Count);
            dlg.ComboBox.SelectedIndex = 0;
            if (dlg.ShowDialog() != true)
                return;
            // Selecting "3" in the list passes index 2 to fKTS.CopyG43.
            fKTS.CopyG43(dlg.ComboBox.SelectedIndex);
        }

        /// <summary>
        /// Clears box 43 through fKTS.ClearG43 without asking for confirmation; does nothing when
        /// no KTS is open.
        /// </summary>
        private void bClrG43_KTS_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_clr_gr_43");
            if (fKTS == null)
                return;
            fKTS.ClearG43();
        }

        #region КДТ, Генерация отчетов

        /// <summary>
        /// The metric is counted on every click, even when no KDT/KTS is open and the method
        /// returns at once.
        /// </summary>
        private void BReportKDT_OnItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_report_kdt");
            if (fKdtkts == null)
                return;
            SaveFileDialog dlg = new SaveFileDialog()
            {
                Filter = "*.xlsx|*.xlsx",
            };

            var path = GetPath();

            if (dlg.ShowDialog() == true)
            {
                try
                {
                    // The xlsx template path is built the same way as the sbuh template path.
                    var xlsxTemplate = path + @"Templates\td_Report.xlsx";
                    fKdtkts.MakeReport(dlg.FileName, xlsxTemplate);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Во время создания отчета произошла ошибка: \"" + ex.Message + "\"");
                    return;
                }
                // The finished file is opened through ProcessStartInfo with its path. A launch
                // failure is only reported, and the report file stays on disk.
                try
                {
                    var psi = new ProcessStartInfo(dlg.FileName);
                    var p = Process.Start(psi);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(this, "Ошибка открытия файла в Excel: \"" + exc.Message + "\"");
                }
            }
        }

        #endregion



        /// <summary>
        /// Обработка нажатия кнопки "Автозаполнение граф ДТ".
        /// </summary>
        private void bAutoFill_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The metric is counted only when the autofill dialog returns true; cancelling or
            // closing it counts nothing.
            if (fData != null)
            {
                bool isOk = false;
                if(fData.Resolution == 2)
                {
                    isOk = AutoFillResolutionTwo(fData);
                }
                else
                {
                    isOk = AutoFillResolutionOne(fData);
                }

                if (isOk)
                {
                    Metrics.Inc("dt_tools_auto_fill_win");
                }
            }
        }

        /// <summary>
        /// Same as the declaration autofill, using the KDT/KTS document and its own metric name.
        /// </summary>
        private void bAutoFill_kdt_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (fKdtkts != null)
            {
                bool isOk = false;
                if (fKdtkts.Resolution == 2)
                {
                    isOk = AutoFillResolutionTwo(fKdtkts);
                }
                else
                {
                    isOk = AutoFillResolutionOne(fKdtkts);
                }

                if (isOk)
                {
                    Metrics.Inc("dt_tools_auto_fill_win_kdt");
                }
            }
        }

        private bool AutoFillResolutionOne(BrokerDataClasses.GTD gtd)
        {
            var dialog = new WinAutoFill(gtd) { Owner = this };
            var result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool; null is treated as false.
            return result ?? false;
        }

        private bool AutoFillResolutionTwo(BrokerDataClasses.GTD gtd)
        {
            // The R2 dialog gets its data through a WinAutoFillR2ViewModel built on the same GTD,
            // not through the GTD itself.
            var viewModel = new WinAutoFillR2ViewModel(gtd);
            var dialog = new WinAutoFill_r2(viewModel) { Owner = this };
            var result = dialog.ShowDialog();

            return result ?? false;
        }

        #region Выгрузить по голограммам
        private void bExportWarehouse_DT_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Always shows the "function not available" message and does nothing else.
            System.Windows.MessageBox.Show("Данная функция не доступна!", "Внимание", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

        #region Раскидать по ГТД товары
        private void bDevideByVTO_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_devide_by_vto");
            if (fData != null)
            {
                // Opens a modal dialog centred on the main window, working on the open
                // declaration; without one the click only counts the metric.
                var dlg = new DevideGoodsbyVTO(fData) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Box 44 of the goods from the declarations their box 40 names (Copy_toG44_fromDT_byG40_win).
        /// </summary>
        private void bIpmportG44fromG40_ItemClick(object sender, ItemClickEventArgs e)
        {
            // SaveFocusedElement is called before the dialog receives fData.
            if (fData != null)
            {
                SaveFocusedElement();
                var dlg = new Copy_toG44_fromDT_byG40_win(fData) { Owner = this };
                dlg.ShowDialog();
            }
        }
        #endregion

        #region Экспорт ДТ в ASYCUDA

        /// <summary>
        /// The same export, to a place the user chooses.
        /// </summary>
        private void bExportEL_ASYCUDA_ToCustomLocation_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Passes the boolean true in place of the sender; the handler below reads it as the
            // custom-location switch.
            bExportEL_ItemClick_ASYCUDA(true, e);
        }

        /// <summary>
        /// Declarations of resolution 2 are handed to bbExportELResolution2_ItemClick. Otherwise
        /// the user gets a feature window when the active key allows cloud access or is moderated
        /// and the declaration is editable; without that, the export runs directly. Format-logical
        /// control runs there only for an editable declaration.
        /// </summary>
        private void bExportEL_ItemClick_ASYCUDA(object sender, ItemClickEventArgs e)
        {
            if (fData != null && fData.Resolution == 2)
            {
                bbExportELResolution2_ItemClick(sender, e);
                return;
            }

            // Only a boxed true turns this on: the forwarding handler above passes true, and a
            // ribbon click passes its bar item, which gives false.
            bool isSaveToCustomLocation = (sender is bool b) && b;
            // The property patterns give false when ActiveKey is null, and canRunFeatures is false
            // when no declaration is open.
            bool hasCLoudAccess = AppData.ActiveKey is { IsAllowCloud: true };
            bool canRunFeatures = fData is { IsReadOnly: false };
            bool isModerated = AppData.ActiveKey is { IsModerated: true };

            if ((hasCLoudAccess || isModerated) && canRunFeatures)
            {
                // HasFlk follows cloud access alone, and HasFeatures is false for a moderated key.
                // The window calls one of the two local functions below.
                var featureWindow = new ElCopyExportWindow(WithFlkFormationArgs, WithoutFlkFormationArgs)
                {
                    Owner = this,
                    HasFlk = hasCLoudAccess,
                    HasFeatures = !isModerated,
                };
                featureWindow.ShowDialog();
            }
            else
            {
                // The using declaration keeps the PayMode slot open until the else block ends,
                // which covers the whole export.
                using var ctx = PayMode.Slot.Begin(PayMode.ElCopyWithFlk);

                ExportEl_ASYCUDA(isSaveToCustomLocation, isRunFLK: canRunFeatures);
            }

            void WithFlkFormationArgs()
            {
                using var ctx = PayMode.Slot.Begin(PayMode.ElCopyWithFlk);

                // The custom-location switch reaches bFLK_ItemClick in the sender position, in the
                // same way it reaches this handler.
                bFLK_ItemClick(isSaveToCustomLocation, null);
            }

            void WithoutFlkFormationArgs()
            {
                using var ctx = PayMode.Slot.Begin(PayMode.ElCopyWithFlk);
                // The PayMode slot is opened with ElCopyWithFlk here too, while control is forced
                // off through isRunFLK.
                ExportEl_ASYCUDA(isSaveToCustomLocation, isRunFLK: false /* forced */);
            }
        }

        /// <summary>
        /// Builds the ASYCUDA file. The order is: the AppStarting cursor, committing the focused
        /// element, a silent SaveDTS, closing graphs, the electronic copy, and then the payment
        /// statistics for the active key. Any exception is shown with the ASYCUDA message, and the
        /// finally block sets the cursor to Arrow.
        /// </summary>
        private void ExportEl_ASYCUDA(bool isSaveToCustomLocation, bool isRunFLK)
        {
            if (fData != null)
            {
                Metrics.Inc("dt_tools_export_el_asycuda");

                try
                {
                    // вешаем индикацию ожидания.
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.AppStarting;

                    SaveFocusedElement();
                    SaveDTS(silently: true);
                    CloseGraphs();

                    EldocSaveManual_ASYCUDA(isSaveToCustomLocation, isRunFLK);

                    if (fData != null)
                    {
                        // The statistics are sent through SaveAndSendDTAsync with the current
                        // declaration and key number after the file is built. If the build throws,
                        // nothing is sent.
                        var stat = new PaymentStatistic(GetProxy(), AppData.Connection);
                        stat.SaveAndSendDTAsync(fData, AppData.ActiveKeyNum);
                    }
                }

                catch (System.Exception exc)
                {
                    MessageBox.Show("Не удается сформировать файл для ASYCUDA.\n" + exc.Message);
                }
                finally
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Для формирования файла для АСТАНА-1 необходимо в начале открыть декларацию");
            }
        }

        /// <summary>
        /// The same sequence as the ASYCUDA export, calling EldocSaveManual_r2 instead. It counts
        /// its own metric, and a second metric on failure.
        /// </summary>
        private void ExportEl_r2(bool isSaveToCustomLocation, bool isRunFLK)
        {
            if (fData != null)
            {
                Metrics.Inc("dt_el_copy_r2");

                try
                {
                    // вешаем индикацию ожидания.
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.AppStarting;

                    SaveFocusedElement();
                    SaveDTS(silently: true);
                    CloseGraphs();

                    EldocSaveManual_r2(isSaveToCustomLocation, isRunFLK);

                    if (fData != null)
                    {
                        var stat = new PaymentStatistic(GetProxy(), AppData.Connection);
                        stat.SaveAndSendDTAsync(fData, AppData.ActiveKeyNum);
                    }
                }
                catch (System.Exception exc)
                {
                    MessageBox.Show("Не удается сформировать файл для НИП «КЕДЕН».\n" + exc.Message);
                    Metrics.Inc("dt_el_copy_r2_exception");
                }
                finally
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Для формирования файла для НИП «КЕДЕН» необходимо в начале открыть декларацию");
            }
        }

        #endregion

        /// <summary>
        /// Opens a declaration file handed over by GTM (at start or once the open declaration is
        /// closed) as a new unsaved declaration, keeping the file's own resolution.
        /// </summary>
        private void OpenFileFromGTM(string fileName)
        {
            // FileService loads the file first. Its IsLargeFile value sets IsLardgeDocument and is
            // passed to LoadGTDFromFile with the parsed doc. After that the first tab is selected
            // and the button states are refreshed.
            FileService file = new FileService();
            file.LoadFile(fileName);
            IsLardgeDocument = file.IsLargeFile;
            LoadGTDFromFile(file.doc, file.IsLargeFile);
            Tabs.SelectedIndex = 0;
            RefreshStateButtons();
        }
    }
}
