/*
 * Exports the declaration held in fData to an Excel workbook opened from a template. The workbook
 * gets two header rows, then one row per goods item, and each row repeats the declaration-level
 * fields. Each item's payment lines are sorted into a block of collected-payment columns and a
 * block of conditional-payment columns, chosen by payment code and mode. The ribbon handler asks
 * for a target .xlsx file, builds the template path from GetPath, calls SaveToExcelFile_ex and
 * then tries to open the saved file. SaveToExcelFile dereferences fData throughout, so a
 * declaration must be loaded before it is called.
 */
using ClosedXML.Excel;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.XtraPrinting;
using Core;
using BrokerDataClasses;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Win32;
using Stat;
using DevExpress.Xpf.Ribbon;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : CommonLib.Notifications.NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, IOpenDocuments
    {
        /// <summary>
        /// Declaration read by SaveToExcelFile. g2, g8, g9 and g14 are cast to Declarant and then
        /// dereferenced, so they must be non-null Declarant instances. Regime, g21, g22, g15, g17,
        /// g11 and the goods list must also be non-null for the export to run.
        /// </summary>
        BrokerDataClasses.GTD fData;
        /// <summary>
        /// Opens the template, reuses and renames its first worksheet, writes captions into rows 2
        /// and 3 and data from row 4, auto-fits, saves to filename and confirms with a message box.
        /// Exceptions, such as a missing template, are not caught here and reach the caller.
        /// </summary>
        public void SaveToExcelFile(string filename, string template)
        {
            
            // Opening the template keeps its existing content and formatting, so anything in the
            // first sheet that is not overwritten below stays in the output.
            var xWorkbook = new XLWorkbook(template);
            var ws = xWorkbook.Worksheet(1);
            ws.Name = "ДТ";
            // Freezing three rows keeps the title row and both caption rows visible while
            // scrolling through the goods rows.
            ws.SheetView.FreezeRows(3);
            // The workbook-level option sets the default for the workbook's page setup, and the
            // next line sets the same orientation on this sheet explicitly.
            xWorkbook.PageOptions.PageOrientation = XLPageOrientation.Landscape;
            ws.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            // ClosedXML margins are measured in inches.
            ws.PageSetup.Margins.Top = 0.5;
            ws.PageSetup.Margins.Bottom = 0.5;
            ws.PageSetup.Margins.Left = 0.4;
            ws.PageSetup.Margins.Right = 0.4;

            // Only cell A1 of row 1 is cleared and bolded; the rest of row 1 keeps whatever the
            // template holds.
            ws.Cell(1, 1).Value = "";
            ws.Cell(1, 1).Style.Font.Bold = true;

            // Row 2 holds the declaration box number ("Графа" n) and row 3 the readable caption,
            // so each column pairs a box with its meaning.
            ws.Cell(2, 1).Value = "Графа7";
            ws.Cell(3, 1).Value = "Номер ДТ";

            ws.Cell(2, 2).Value = "Графа1";
            ws.Cell(3, 2).Value = "Там.режим";

            ws.Cell(2, 3).Value = "Графа21";
            ws.Cell(3, 3).Value = "Номер трансп.ср-ва на границе";

            ws.Cell(2, 4).Value = "Графа25";
            ws.Cell(3, 4).Value = "Вид трансп.ср-ва на границе";

            ws.Cell(2, 5).Value = "Графа2";
            ws.Cell(3, 5).Value = "Отправитель";

            ws.Cell(2, 6).Value = "Графа8";
            ws.Cell(3, 6).Value = "Получатель";

            ws.Cell(2, 7).Value = "РНН";
            ws.Cell(3, 7).Value = "УВЭД";

            ws.Cell(2, 8).Value = "Графа14";
            ws.Cell(3, 8).Value = "Декларант";

            ws.Cell(2, 9).Value = "Графа9";
            ws.Cell(3, 9).Value = "Лицо ответств. за фин.рег.";

            ws.Cell(2, 10).Value = "Графа20";
            ws.Cell(3, 10).Value = "Условия поставки с пунктом доставки";

            ws.Cell(2, 11).Value = "Графа22";
            ws.Cell(3, 11).Value = "Валюта контракта";

            ws.Cell(2, 12).Value = "Графа23";
            ws.Cell(3, 12).Value = "Курс валюты";

            // The two rate columns have only a row 2 caption and nothing in row 3.
            ws.Cell(2, 13).Value = "Курс долл.США";
            ws.Cell(2, 14).Value = "Курс Евро";

            ws.Cell(2, 15).Value = "Графа32";
            ws.Cell(3, 15).Value = "Номер товара";

            ws.Cell(2, 16).Value = "Графа33";
            ws.Cell(3, 16).Value = "Код ТНВЭД";

            ws.Cell(2, 17).Value = "Графа31";
            ws.Cell(3, 17).Value = "Наименование товара";

            ws.Cell(2, 18).Value = "Графа15";
            ws.Cell(3, 18).Value = "Страна отправления";

            ws.Cell(2, 19).Value = "Графа15А";
            ws.Cell(3, 19).Value = "Код страны отправления";

            ws.Cell(2, 20).Value = "Графа17";
            ws.Cell(3, 20).Value = "Страна назначения";

            ws.Cell(2, 21).Value = "Графа17А";
            ws.Cell(3, 21).Value = "Код страны назначения";

            ws.Cell(2, 22).Value = "Графа11";
            ws.Cell(3, 22).Value = "Код торг.страны";

            ws.Cell(2, 23).Value = "Графа34";
            ws.Cell(3, 23).Value = "Код страны происх.";

            ws.Cell(2, 24).Value = "Графа38";
            ws.Cell(3, 24).Value = "Вес нетто КГ";

            ws.Cell(2, 25).Value = "Графа41";
            // Box 41 spans two columns: the unit code in 25 and its quantity in 26, which has no
            // row 2 caption.
            ws.Cell(3, 25).Value = "ДЭИ";
            ws.Cell(3, 26).Value = "Кол-во ДЭИ";

            ws.Cell(2, 27).Value = "Графа42";
            ws.Cell(3, 27).Value = "Цена товара в валюте контракта";

            ws.Cell(2, 28).Value = "Графа45";
            ws.Cell(3, 28).Value = "Таможенная стоимость теңге";

            ws.Cell(2, 29).Value = "Графа46";
            ws.Cell(3, 29).Value = "Статистич.стоимость, долл США";

            // Columns 30–36 hold payments actually collected under one merged caption. Columns
            // 37–43 repeat the same layout for the conditional payments coded "УН", "ЗН" or "ОП".
            ws.Range(2, 30, 2, 36).Merge();
            ws.Cell(2, 30).Value = "Взысканные ТП и Н";
            ws.Cell(3, 30).Value = "Там.сборы при импорте";
            ws.Cell(3, 31).Value = "Там.сборы при экспорте";
            ws.Cell(3, 32).Value = "имп. пошлина";
            ws.Cell(3, 33).Value = "эксп. пошлина";
            ws.Cell(3, 34).Value = "акциз";
            ws.Cell(3, 35).Value = "НДС";
            ws.Cell(3, 36).Value = "Ставка НДС";

            ws.Range(2, 37, 2, 43).Merge();
            ws.Cell(2, 37).Value = "Условно начисленные ТП Ин (УН.ЗН.ОП теңге)";
            ws.Cell(3, 37).Value = "Там.сборы при импорте";
            ws.Cell(3, 38).Value = "Там.сборы при экспорте";
            ws.Cell(3, 39).Value = "имп.пошлина";
            ws.Cell(3, 40).Value = "эксп.пошлина";
            ws.Cell(3, 41).Value = "акциз";
            ws.Cell(3, 42).Value = "НДС";
            ws.Cell(3, 43).Value = "Ставка НДС";

            ws.Cell(2, 44).Value = "Графа43";
            ws.Cell(3, 44).Value = "Код метода определения там.стоимости";

            ws.Cell(2, 45).Value = "Графа44";
            ws.Cell(3, 45).Value = "Основание для льгот по уплате ТП и Н";

            ws.Cell(2, 46).Value = "Графа40";
            ws.Cell(3, 46).Value = "Общая декларация (предшествующий документ)";

            // Data starts below the captions, and curRow advances once per goods item, so item i
            // lands on row i + 4. For example, the third item (i = 2) goes to row 6.
            int curRow = 4;

            // With an empty goods list no data rows are written, and the file is still saved with
            // its captions.
            for (int i = 0; i < fData.Goodys.Count; i++)
            {
                // Declaration-level values are written again on every goods row, so each row can
                // be read on its own.
                ws.Cell(curRow, 1).Value = fData.gA.StringValue;
                // Direction and regime code are joined with a hyphen; direction "ИМ" and code "40"
                // give "ИМ-40".
                ws.Cell(curRow, 2).Value = fData.Regime.DirectionName + "-" + fData.Regime.RegimeCode;
                ws.Cell(curRow, 3).Value = (fData.g21.StringValue == null) ? "" : fData.g21.StringValue;
                ws.Cell(curRow, 4).Value = (fData.g21.TransportModeCode == null) ? "" : fData.g21.TransportModeCode;
                ws.Cell(curRow, 5).Value = (((Declarant)fData.g2).OrgName == null) ? "" : ((Declarant)fData.g2).OrgName;
                ws.Cell(curRow, 6).Value = (((Declarant)fData.g8).OrgName == null) ? "" : ((Declarant)fData.g8).OrgName;
                // Column 7 is filled only for the "ИМ" and "ЭК" directions; any other direction
                // leaves it empty.
                if (fData.Regime.DirectionName == "ИМ")
                {
                ws.Cell(curRow, 7).Value = (((Declarant)fData.g8).ITN.ToString() == null) ? "" : ((Declarant)fData.g8).ITN.ToString();
                }
                if (fData.Regime.DirectionName == "ЭК")
                {
                    ws.Cell(curRow, 7).Value = (((Declarant)fData.g8).ITN.ToString() == null) ? "" : ((Declarant)fData.g2).ITN.ToString();
                }
                ws.Cell(curRow, 8).Value = (((Declarant)fData.g14).OrgName == null) ? "" : ((Declarant)fData.g14).OrgName;
                ws.Cell(curRow, 9).Value = (((Declarant)fData.g9).OrgName == null) ? "" : ((Declarant)fData.g9).OrgName;
                ws.Cell(curRow, 10).Value = (fData.g20.StringValue == null) ? "" : fData.g20.StringValue;
                ws.Cell(curRow, 11).Value = (fData.g22.Currency.Name == null) ? "" : fData.g22.Currency.Name;
                ws.Cell(curRow, 12).Value = (fData.g23.ToString() == null) ? "" : fData.g23.ToString();
                // Both rate columns come from fData.CurrencyList, USD through GetRate and the euro
                // column from EuroSbor, so every row shows the same values.
                ws.Cell(curRow, 13).Value = (fData.CurrencyList.GetRate("USD").ToString() == null) ? "" : fData.CurrencyList.GetRate("USD").ToString();
                ws.Cell(curRow, 14).Value = (fData.CurrencyList.EuroSbor.ToString() == null) ? "" : fData.CurrencyList.EuroSbor.ToString();
                ws.Cell(curRow, 15).Value = (fData.Goodys[i].GoodyNum.ToString() == null) ? "" : fData.Goodys[i].GoodyNum.ToString();
                ws.Cell(curRow, 16).Value = (fData.Goodys[i].g33 == null) ? "" : fData.Goodys[i].g33;
                ws.Cell(curRow, 17).Value = (fData.Goodys[i].g31.GoodsGroupDescription.GoodsDescription == null) ? "" : fData.Goodys[i].g31.GoodsGroupDescription.GoodsDescription;
                ws.Cell(curRow, 18).Value = (fData.g15.Name == null) ? "" : fData.g15.Name;
                ws.Cell(curRow, 19).Value = (fData.g15.Code == null) ? "" : fData.g15.Code;
                ws.Cell(curRow, 20).Value = (fData.g17.Name == null) ? "" : fData.g17.Name;
                ws.Cell(curRow, 21).Value = (fData.g17.Code == null) ? "" : fData.g17.Code;
                ws.Cell(curRow, 22).Value = (fData.g11.Code == null) ? "" : fData.g11.Code;
                ws.Cell(curRow, 23).Value = (fData.Goodys[i].g34.Code == null) ? "" : fData.Goodys[i].g34.Code;
                // The decimal comma is replaced by a point, so a weight formatted as "12,5" is
                // written as "12.5" whatever the culture.
                ws.Cell(curRow, 24).Value = (fData.Goodys[i].g38.ToString().Replace(',','.') == null) ? "" : fData.Goodys[i].g38.ToString().Replace(',', '.');
                ws.Cell(curRow, 25).Value = (fData.Goodys[i].g41.Name.Code == null) ? "" : fData.Goodys[i].g41.Name.Code;
                // CountValue is cast to decimal before formatting.
                ws.Cell(curRow, 26).Value = (((decimal)fData.Goodys[i].g41.CountValue).ToString() == null) ? "" : ((decimal)fData.Goodys[i].g41.CountValue).ToString();
                ws.Cell(curRow, 27).Value = (fData.Goodys[i].g42.Count.ToString() == null) ? "" : fData.Goodys[i].g42.Count.ToString();
                ws.Cell(curRow, 28).Value = (fData.Goodys[i].g45.ToString() == null) ? "" : fData.Goodys[i].g45.ToString();
                ws.Cell(curRow, 29).Value = (fData.Goodys[i].g46.ToString() == null) ? "" : fData.Goodys[i].g46.ToString();
                // perc and percConditional are reset once per goods item and sum the collected
                // and the conditional import duty lines separately.
                decimal perc;
                perc = 0;
                decimal percConditional = 0;
                // Payment lines are scanned in order and each one writes into the column chosen by
                // its payment code and the first character of its mode code. A later line with the
                // same code overwrites the earlier cell, except import duty (mode "2"), which is
                // summed in perc or percConditional.
                for (int j = 0; j < fData.Goodys[i].g47.List.Count; j++)
                {
                    // The "ИМ" branch writes mode 1 to the import-fee column and accumulates mode
                    // 2 into the import-duty column.
                    if (fData.Regime.DirectionName == "ИМ")
                    {
                        if (fData.Goodys[i].g47.List[j].PaymentCode != "УН" && fData.Goodys[i].g47.List[j].PaymentCode != "ЗН" && fData.Goodys[i].g47.List[j].PaymentCode != "ОП")
                        {
                            // PaymentModeCode[0] requires every payment line to have a non-null
                            // mode code of at least one character; otherwise the export throws.
                            if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "1")
                            {
                                ws.Cell(curRow, 30).Value = (fData.Goodys[i].g47.List[j].PaymentAmount.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].PaymentAmount.ToString();
                            }
                            if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "2")
                            {
                                // Duty lines are summed instead of overwritten. Two mode 2 lines
                                // of 100 and 50 take perc to 100 and then 150, so column 32 ends
                                // as "150".
                                perc = perc + fData.Goodys[i].g47.List[j].PaymentAmount;
                                ws.Cell(curRow, 32).Value = perc.ToString();
                            }
                        }
                        else
                        {
                            if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "1")
                            {
                                ws.Cell(curRow, 37).Value = (fData.Goodys[i].g47.List[j].PaymentAmount.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].PaymentAmount.ToString();
                            }
                            if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "2")
                            {
                                percConditional = percConditional + fData.Goodys[i].g47.List[j].PaymentAmount;
                                ws.Cell(curRow, 39).Value = percConditional.ToString();
                            }
                        }
                    }
                    // The "ЭК" branch uses mode 1 for the export-fee column and mode 3 for the
                    // export-duty column. Lines with other modes, or with other directions, skip
                    // both branches.
                    if (fData.Regime.DirectionName == "ЭК")
                    {
                        if (fData.Goodys[i].g47.List[j].PaymentCode != "УН" && fData.Goodys[i].g47.List[j].PaymentCode != "ЗН" && fData.Goodys[i].g47.List[j].PaymentCode != "ОП")
                        {
                            if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "1")
                            {
                                ws.Cell(curRow, 31).Value = (fData.Goodys[i].g47.List[j].PaymentAmount.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].PaymentAmount.ToString();
                            }
                            if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "3")
                            {
                                ws.Cell(curRow, 33).Value = (fData.Goodys[i].g47.List[j].PaymentAmount.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].PaymentAmount.ToString();
                            }
                        }
                        else
                        {
                            if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "1")
                            {
                                ws.Cell(curRow, 38).Value = (fData.Goodys[i].g47.List[j].PaymentAmount.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].PaymentAmount.ToString();
                            }
                            if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "3")
                            {
                                ws.Cell(curRow, 40).Value = (fData.Goodys[i].g47.List[j].PaymentAmount.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].PaymentAmount.ToString();
                            }
                        }
                    }
                    // This step runs for every payment line whatever the direction: mode 4 goes to
                    // the excise column, and mode 5 writes both the VAT amount and its rate.
                    if (fData.Goodys[i].g47.List[j].PaymentCode != "УН" && fData.Goodys[i].g47.List[j].PaymentCode != "ЗН" && fData.Goodys[i].g47.List[j].PaymentCode != "ОП")
                    { 
                    if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "4")
                        {
                            ws.Cell(curRow, 34).Value = (fData.Goodys[i].g47.List[j].PaymentAmount.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].PaymentAmount.ToString();
                        }
                    if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "5")
                        {
                            ws.Cell(curRow, 35).Value = (fData.Goodys[i].g47.List[j].PaymentAmount.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].PaymentAmount.ToString();
                            // The VAT rate is taken from the same line as the amount, so the
                            // amount and rate columns always describe one line. With several mode
                            // 5 lines, the last one wins.
                            ws.Cell(curRow, 36).Value = (fData.Goodys[i].g47.List[j].Rate.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].Rate.ToString();
                        }
                    }
                    else
                    {
                        if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "4")
                        {
                            ws.Cell(curRow, 41).Value = (fData.Goodys[i].g47.List[j].PaymentAmount.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].PaymentAmount.ToString();
                        }
                        if (fData.Goodys[i].g47.List[j].PaymentModeCode[0].ToString() == "5")
                        {
                            ws.Cell(curRow, 42).Value = (fData.Goodys[i].g47.List[j].PaymentAmount.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].PaymentAmount.ToString();
                            ws.Cell(curRow, 43).Value = (fData.Goodys[i].g47.List[j].Rate.ToString() == null) ? "" : fData.Goodys[i].g47.List[j].Rate.ToString();
                        }
                    }
                }

                // The item-level boxes 43, 44 and 40 are written after the payment columns and do
                // not depend on them.
                ws.Cell(curRow, 44).Value = (fData.Goodys[i].g43.StringValue == null) ? "" : fData.Goodys[i].g43.StringValue;
                ws.Cell(curRow, 45).Value = (fData.Goodys[i].g44.StringValue == null) ? "" : fData.Goodys[i].g44.StringValue;
                ws.Cell(curRow, 46).Value = (fData.Goodys[i].g40.StringValue == null) ? "" : fData.Goodys[i].g40.StringValue;

                curRow++;
            }
            // After the loop curRow is one past the last data row, so auto-fitting is limited to
            // the used area: rows 1 to curRow, columns 1–46.
            ws.Columns(1, 46).AdjustToContents(1, curRow);
            ws.Rows(1, curRow).AdjustToContents(1, 46);

            // The file is written only if every step above succeeded, and the confirmation appears
            // only after the save returns.
            xWorkbook.SaveAs(filename);

            MessageBox.Show(this, "Отчет сформирован");

        }

        /// <summary>
        /// Ribbon handler for the extended export. It asks for an .xlsx target, runs
        /// SaveToExcelFile_ex with the template from the application's Templates folder, then tries
        /// to open the saved file.
        /// </summary>
        private void bSpec_ex_ItemClick(object sender, ItemClickEventArgs e)
        {
            var sd = new SaveFileDialog();
            sd.Filter = "*.xlsx|*.xlsx";
            // GetPath runs before the dialog is shown, even if the user then cancels. Its result
            // is joined to the template name directly, so it must end with a path separator.
            string templatePath = this.GetPath();
            // ShowDialog returns bool?, so both cancel (false) and null do nothing.
            if (sd.ShowDialog() == true)
            {
                try
                {
                    // The metrics counter is incremented before the export, so failed exports are
                    // counted too.
                    CommonLib.Services.Metrics.Inc("dt_tools_spec_excel_extended");
                    var template = templatePath + "Templates\\td_exReport.xlsx";
                    SaveToExcelFile_ex(sd.FileName, template);
                }
                catch (Exception ey)
                {
                    // On failure the error is shown and the method returns, so no attempt is made
                    // to open a file that may not exist.
                    MessageBox.Show(this, "Во время создания отчета произошла ошибка: \"" + ey.Message + "\"");
                    return;
                }
                try
                {
                    // The saved file is passed to Process.Start to open it. An error here is only
                    // reported and leaves the saved file in place.
                    var pi = new ProcessStartInfo(sd.FileName);
                    var p = Process.Start(pi);
                }
                catch (Exception ey)
                {
                    MessageBox.Show(this, "Ошибка открытия файла в Excel: \"" + ey.Message + "\"");
                }
            }
        }
    }
}
