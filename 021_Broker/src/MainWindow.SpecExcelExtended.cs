/*
 * Exports the declaration held in fData to an Excel workbook with ClosedXML, and handles the
 * toolbar command that opens the trash window. SaveToExcelFile_ex loads a template and writes a
 * two-row header in rows 2 and 3. From row 4 it writes one block of rows per goods item, routing
 * payment amounts to columns by direction, payment code and the first digit of the payment mode
 * code. It then adds one column per distinct payment mode code from gB, auto-fits the used range,
 * saves the file and tells the user. bTrash_ItemClick shows the trash window modally and, once it
 * closes, asks the first start-page tab in Tabs to reload its document list; both methods show
 * message boxes owned by this window, so they must run on its UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using CommonLib;
using CommonLib.Notifications;
using Core;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using RepoLibrary;
using Sector.Account;
using Sender;
using ClosedXML.Excel;
using HtmlAgilityPack;

namespace Broker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, IOpenDocuments
    {

        /// <summary>
        /// Reads the template workbook from the path in template, fills its first worksheet and
        /// writes the result to filename. The template file must exist and be readable, otherwise
        /// the XLWorkbook constructor throws before anything is written. Only worksheet 1 is
        /// renamed and filled; any other sheets in the template are saved without changes. All data
        /// comes from fData, so it must be loaded before the call. Because a message box owned by
        /// this window is shown at the end, the method has to be called on the window's UI thread.
        /// </summary>
        public void SaveToExcelFile_ex(string filename, String template)
        {
            var workbook = new XLWorkbook(template);
            var ws = workbook.Worksheet(1);
            // Renames the first sheet to "ДТ", whatever name it had in the template.
            ws.Name = "ДТ";

            // Freezes rows 1 to 3 so that the two header rows written below (rows 2 and 3) stay
            // visible while scrolling; row 1 is not written here and keeps whatever the template
            // holds.
            ws.SheetView.FreezeRows(3);
            // Orientation and margins are set both as the workbook default and on this sheet's
            // page setup; margins are in inches, the unit ClosedXML uses for page margins.
            workbook.PageOptions.PageOrientation = XLPageOrientation.Landscape;
            ws.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            ws.PageSetup.Margins.Top = 0.5;
            ws.PageSetup.Margins.Bottom = 0.5;
            ws.PageSetup.Margins.Left = 0.4;
            ws.PageSetup.Margins.Right = 0.4;

            // Row 2 holds the form box label and row 3 the readable column title; only cell (2,1)
            // is made bold, and the other header cells keep the template's styling.
            ws.Cell(2, 1).Value = "";
            ws.Cell(2, 1).Style.Font.Bold = true;
            ws.Cell(2, 1).Value = "Графа7";
            ws.Cell(3, 1).Value = "Номер ДТ";
            ws.Cell(2, 2).Value = "Графа1";
            ws.Cell(3, 2).Value = "Там.режим";
            ws.Cell(2, 3).Value = "Графа 6";
            ws.Cell(3, 3).Value = "Кол-во мест";
            ws.Cell(2, 4).Value = "Графа21";
            ws.Cell(3, 4).Value = "Номер трансп.ср-ва на границе";
            ws.Cell(2, 5).Value = "Графа25";
            ws.Cell(3, 5).Value = "Вид трансп.ср-ва на границе";
            ws.Cell(2, 6).Value = "Графа2";
            ws.Cell(3, 6).Value = "Отправитель";
            ws.Cell(2, 7).Value = "Графа8";
            ws.Cell(3, 7).Value = "Получатель";
            ws.Cell(2, 8).Value = "РНН";
            ws.Cell(3, 8).Value = "УВЭД";
            ws.Cell(2, 9).Value = "Графа14";
            ws.Cell(3, 9).Value = "Декларант";
            ws.Cell(2, 10).Value = "Графа9";
            ws.Cell(3, 10).Value = "Лицо ответств. за фин.рег.";
            ws.Cell(2, 11).Value = "Графа20";
            ws.Cell(3, 11).Value = "Условия поставки с пунктом доставки";
            ws.Cell(2, 12).Value = "Графа22";
            ws.Cell(3, 12).Value = "Валюта контракта";
            ws.Cell(2, 13).Value = "Графа23";
            ws.Cell(3, 13).Value = "Курс валюты";
            ws.Cell(2, 14).Value = "Курс долл.США";
            ws.Cell(2, 15).Value = "Курс Евро";
            ws.Cell(2, 16).Value = "Графа32";
            ws.Cell(3, 16).Value = "Номер товара";
            ws.Cell(2, 17).Value = "Графа33";
            ws.Cell(3, 17).Value = "Код ТНВЭД";
            // Row 2 above columns 18 to 26 becomes one merged cell, so only the value in column 18
            // shows there as the group title; row 3 keeps a separate title for each column.
            ws.Range(2, 18, 2, 26).Merge();
            ws.Cell(2, 18).Value = "Графа31";
            ws.Cell(3, 18).Value = "Наименование товара";
            ws.Cell(3, 19).Value = "Описание товара";
            ws.Cell(3, 20).Value = "Количество";
            ws.Cell(3, 21).Value = "Производитель";
            ws.Cell(3, 22).Value = "Марка товара";
            ws.Cell(3, 23).Value = "Модель товара";
            ws.Cell(3, 24).Value = "Артикул товара";
            ws.Cell(3, 25).Value = "Серийный номер";
            ws.Cell(2, 26).Value = "Графа15";
            ws.Cell(3, 26).Value = "Страна отправления";
            ws.Cell(2, 27).Value = "Графа15А";
            ws.Cell(3, 27).Value = "Код страны отправления";
            ws.Cell(2, 28).Value = "Графа17";
            ws.Cell(3, 28).Value = "Страна назначения";
            ws.Cell(2, 29).Value = "Графа17А";
            ws.Cell(3, 29).Value = "Код страны назначения";
            ws.Cell(2, 30).Value = "Графа11";
            ws.Cell(3, 30).Value = "Код торг.страны";
            ws.Cell(2, 31).Value = "Графа34";
            ws.Cell(3, 31).Value = "Код страны происх.";
            ws.Cell(2, 32).Value = "Графа38";
            ws.Cell(3, 32).Value = "Вес нетто КГ";
            ws.Cell(2, 33).Value = "Графа 35";
            ws.Cell(3, 33).Value = "Вес брутто КГ";
            ws.Cell(2, 34).Value = "Графа41";
            ws.Cell(3, 34).Value = "ДЭИ";
            ws.Cell(3, 35).Value = "Кол-во ДЭИ";
            ws.Cell(2, 36).Value = "Графа42";
            ws.Cell(3, 36).Value = "Цена товара в валюте контракта";
            ws.Cell(2, 37).Value = "Графа45";
            ws.Cell(3, 37).Value = "Таможенная стоимость теңге";
            ws.Cell(2, 38).Value = "Графа46";
            ws.Cell(3, 38).Value = "Статистич.стоимость, долл США";
            // Columns 39 to 45 share one merged row-2 title for the collected payment amounts and
            // rates; the payment loop further down fills these columns by payment mode code.
            ws.Range(2, 39, 2, 45).Merge();
            ws.Cell(2, 39).Value = "Взысканные ТП и Н";
            ws.Cell(3, 39).Value = "Там.сборы при импорте";
            ws.Cell(3, 40).Value = "Там.сборы при экспорте";
            ws.Cell(3, 41).Value = "имп. пошлина";
            ws.Cell(3, 42).Value = "эксп. пошлина";
            ws.Cell(3, 43).Value = "Ставка пошлины";
            ws.Cell(3, 44).Value = "акциз";
            ws.Cell(3, 45).Value = "Ставка акциза";
            ws.Cell(3, 46).Value = "НДС";
            ws.Cell(3, 47).Value = "Ставка НДС";
            // Same layout for the conditionally accrued amounts (payment codes УН, ЗН and ОП),
            // whose data lands in columns 48 to 56.
            ws.Range(2, 48, 2, 53).Merge();
            ws.Cell(2, 48).Value = "Условно начисленные ТП Ин (УН.ЗН.ОП теңге)";
            ws.Cell(3, 48).Value = "Там.сборы при импорте";
            ws.Cell(3, 49).Value = "Там.сборы при экспорте";
            ws.Cell(3, 50).Value = "имп.пошлина";
            ws.Cell(3, 51).Value = "эксп.пошлина";
            ws.Cell(3, 52).Value = "Ставка пошлины";
            ws.Cell(3, 53).Value = "акциз";
            ws.Cell(3, 54).Value = "Ставка акциза";
            ws.Cell(3, 55).Value = "НДС";
            ws.Cell(3, 56).Value = "Ставка НДС";
            ws.Cell(2, 57).Value = "Графа43";
            ws.Cell(3, 57).Value = "Код метода определения там.стоимости";
            ws.Cell(2, 58).Value = "Графа44";
            ws.Cell(3, 58).Value = "Основание для льгот по уплате ТП и Н";
            ws.Cell(2, 59).Value = "Графа40";
            ws.Cell(3, 59).Value = "Общая декларация (предшествующий документ)";
            // Columns 60 and 61 share a merged row-2 title; 61 is the last fixed column, and the
            // per-code Графа B columns begin right after it at 62.
            ws.Range(2, 60, 2, 61).Merge();
            ws.Cell(2, 60).Value = "Графа31";
            ws.Cell(3, 60).Value = "Сведения о контейнерах";
            ws.Cell(3, 61).Value = "ед. изм. количества";

            // index is the first row of the current goods item's block; data starts at row 4 under
            // the header, and index is advanced at the end of each pass by the height of the block
            // just written.
            int index = 4;
            // One pass per goods item; values read from fData itself rather than from Goodys[j]
            // are repeated on the first row of every item's block.
            for (int j = 0; j < fData.Goodys.Count; j++)
            {
                ws.Cell(index, 1).Value = fData.gA.StringValue;
                // Joins the direction name and the regime code with a hyphen; for example "ИМ" and
                // "10" give "ИМ-10".
                ws.Cell(index, 2).Value = fData.Regime.DirectionName + "-" + fData.Regime.RegimeCode;
                ws.Cell(index, 3).Value = fData.g6 != null ? fData.g6 : "";
                ws.Cell(index, 4).Value = fData.g21.StringValue != null ? fData.g21.StringValue : "";
                ws.Cell(index, 5).Value = fData.g21.TransportModeCode != null
                    ? fData.g21.TransportModeCode
                    : "";
                ws.Cell(index, 6).Value = fData.g2.OrgName != null ? fData.g2.OrgName : "";
                ws.Cell(index, 7).Value = fData.g8.OrgName != null ? fData.g8.OrgName : "";
                // Column 8 is filled only for the direction names "ИМ" (the ITN from g8) and "ЭК"
                // (the ITN from g2); for any other direction the cell stays empty.
                if (fData.Regime.DirectionName == "ИМ")
                {
                    ws.Cell(index, 8).Value = fData.g8.ITN.ToString() != null ? fData.g8.ITN.ToString() : "";
                }

                if (fData.Regime.DirectionName == "ЭК")
                {
                    ws.Cell(index, 8).Value = fData.g8.ITN.ToString() != null ? fData.g2.ITN.ToString() : "";
                }

                ws.Cell(index, 9).Value = fData.g14.OrgName != null ? fData.g14.OrgName : "";
                ws.Cell(index, 10).Value = fData.g9.OrgName != null ? fData.g9.OrgName : "";
                ws.Cell(index, 11).Value = fData.g20.StringValue != null ? fData.g20.StringValue : "";
                ws.Cell(index, 12).Value = fData.g22.Currency.Name != null ? fData.g22.Currency.Name : "";
                ws.Cell(index, 13).Value = fData.g23.ToString() != null ? fData.g23.ToString() : "";
                // Column 14 gets the rate returned by CurrencyList.GetRate for "USD", and column
                // 15 gets the EuroSbor value, both as text; the same values repeat on every goods
                // item's first row.
                ws.Cell(index, 14).Value = fData.CurrencyList.GetRate("USD").ToString() != null
                    ? fData.CurrencyList.GetRate("USD").ToString()
                    : "";
                ws.Cell(index, 15).Value = fData.CurrencyList.EuroSbor.ToString() != null
                    ? fData.CurrencyList.EuroSbor.ToString()
                    : "";
                ws.Cell(index, 16).Value = fData.Goodys[j].GoodyNum.ToString() != null
                    ? fData.Goodys[j].GoodyNum.ToString()
                    : "";
                ws.Cell(index, 17).Value = fData.Goodys[j].g33 != null ? fData.Goodys[j].g33 : "";

                // With the reportGoodsUnloading setting on, column 18 takes this item's own group
                // description as it is. With it off, items flagged IsTotalGoody show the
                // description of the first ListGoodys entry linked to them through TotalGoodyID
                // instead.
                if (ReportsSettingsProperty.reportGoodsUnloading)
                {
                    ws.Cell(index, 18).Value = fData.Goodys[j].g31.GoodsGroupDescription.GoodsDescription != null
                    ? fData.Goodys[j].g31.GoodsGroupDescription.GoodsDescription
                    : "";
                }
                else
                {
                    // A null description gives an empty cell, and in this branch the linked-entry
                    // lookup is then skipped.
                    if (fData.Goodys[j].g31.GoodsGroupDescription.GoodsDescription == null)
                    {
                        ws.Cell(index, 18).Value = "";
                    }
                    else
                    {

                        // Finds the first ListGoodys entry whose TotalGoodyID equals this item's
                        // ID; the result is used only when the item is a total item, and a missing
                        // match yields an empty cell.
                        var firstOrDefault = fData.ListGoodys.FirstOrDefault(s => s.TotalGoodyID == fData.Goodys[j].ID);
                        ws.Cell(index, 18).Value = !fData.Goodys[j].IsTotalGoody? fData.Goodys[j].g31.GoodsGroupDescription.GoodsDescription: firstOrDefault != null ? firstOrDefault.g31.GoodsGroupDescription.GoodsDescription : "";
                    }
                }

                // startIndex walks down the rows of this block, one row per description list
                // entry, while index stays on the block's first row for the item-level columns.
                // lines counts the extra rows added when a serial number is split, summed over all
                // entries of this item.
                var startIndex = index;
                var lines = 0;


                // Each description list entry is written to its own row, so columns 19 to 25 form
                // a vertical list under the item; with an empty list nothing is written here and
                // the block is still one row high.
                for (int i = 0; i < fData.Goodys[j].g31.GoodsGroupDescription.List.Count; i++)
                {
                    ws.Cell(startIndex, 19).Value = fData.Goodys[j].g31.GoodsGroupDescription.List[i].GoodsName != null
                        ? fData.Goodys[j].g31.GoodsGroupDescription.List[i].GoodsName
                        : "";

                    ws.Cell(startIndex, 20).Value = fData.Goodys[j].g31.GoodsGroupDescription.List[i].Quantity.ToString() != null
                        ? fData.Goodys[j].g31.GoodsGroupDescription.List[i].Quantity.ToString()
                        : "";
                    ws.Cell(startIndex, 21).Value =
                        fData.Goodys[j].g31.GoodsGroupDescription.List[i].Manufacturer != null
                            ? fData.Goodys[j].g31.GoodsGroupDescription.List[i].Manufacturer
                            : "";
                    ws.Cell(startIndex, 22).Value =
                        fData.Goodys[j].g31.GoodsGroupDescription.List[i].GoodsMark != null
                            ? fData.Goodys[j].g31.GoodsGroupDescription.List[i].GoodsMark
                            : "";
                    ws.Cell(startIndex, 23).Value =
                        fData.Goodys[j].g31.GoodsGroupDescription.List[i].GoodsModel != null
                            ? fData.Goodys[j].g31.GoodsGroupDescription.List[i].GoodsModel
                            : "";
                    // Column 24 uses SetValue with the same null-to-empty rule as its neighbouring
                    // columns.
                    ws.Cell(startIndex, 24).SetValue(
                        fData.Goodys[j].g31.GoodsGroupDescription.List[i].GoodsMarking ?? "");
                    string value = fData.Goodys[j].g31.GoodsGroupDescription.List[i].SerialNumber != null
                                       ? fData.Goodys[j].g31.GoodsGroupDescription.List[i].SerialNumber
                                       : "";
                    // Excel holds at most 32767 characters in a cell, so serial number text longer
                    // than 32600 characters is cut into chunks of that size, each written on its
                    // own row in column 25.
                    const int maxCharCountInCell = 32600;
                    if (value.Length <= maxCharCountInCell)
                    {
                        ws.Cell(startIndex, 25).Value = value;
                    }
                    else
                    {
                        int charCount = maxCharCountInCell;
                        // The loop runs value.Length / 32600 + 1 times. For example, 70000
                        // characters give three passes: characters 0–32599 on the current row,
                        // 32600–65199 on the next row, and the remaining 4800 (the last pass
                        // shrinks charCount) on the row after that, with lines raised by 2.
                        for (int w = 0; w <= value.Length / maxCharCountInCell; w++)
                        {
                            if ((value.Length - w * maxCharCountInCell) < maxCharCountInCell)
                            {
                                charCount = (value.Length - w * maxCharCountInCell);
                            }
                            string v = value.Substring(w * maxCharCountInCell, charCount);
                            // The first chunk stays on the entry's own row; every later chunk
                            // moves startIndex down and is counted in lines, so the block height
                            // and the next item's start row include it.
                            if (w > 0)
                            {
                                startIndex++;
                                lines++;
                            }
                           
                            ws.Cell(startIndex, 25).Value = v;
                        }
                    }


                    // Moves to the row for the next description entry, below any chunk rows
                    // written for this one.
                    startIndex++;
                }

                // Columns 26 to 30 come from declaration-level data and repeat for every item;
                // column 31 holds the item's own value.
                ws.Cell(index, 26).Value = fData.g15.Name != null ? fData.g15.Name : "";
                ws.Cell(index, 27).Value = fData.g15.Code != null ? fData.g15.Code : "";
                ws.Cell(index, 28).Value = fData.g17.Name != null ? fData.g17.Name : "";
                ws.Cell(index, 29).Value = fData.g17.Code != null ? fData.g17.Code : "";
                ws.Cell(index, 30).Value = fData.g11.Code != null ? fData.g11.Code : "";
                ws.Cell(index, 31).Value = fData.Goodys[j].g34.Code != null ? fData.Goodys[j].g34.Code : "";
                // Columns 32 and 33 are written only for values above zero, so a zero or negative
                // figure leaves the cell blank instead of showing 0.
                if (fData.Goodys[j].g38 > 0)
                {
                    ws.Cell(index, 32).Value = fData.Goodys[j].g38;
                }

                if (fData.Goodys[j].g35 > 0)
                {
                    ws.Cell(index, 33).Value = fData.Goodys[j].g35;
                }
                
                // Columns 34 to 38 take item-level values converted to text.
                ws.Cell(index, 34).Value = fData.Goodys[j].g41.Name.Code != null
                    ? fData.Goodys[j].g41.Name.Code
                    : "";
                ws.Cell(index, 35).Value = fData.Goodys[j].g41.CountValue.ToString() != null
                    ? fData.Goodys[j].g41.CountValue.ToString()
                    : "";
                ws.Cell(index, 36).Value = fData.Goodys[j].g42.Count.ToString() != null
                    ? fData.Goodys[j].g42.Count.ToString()
                    : "";
                ws.Cell(index, 37).Value = fData.Goodys[j].g45.ToString() != null
                    ? fData.Goodys[j].g45.ToString()
                    : "";
                ws.Cell(index, 38).Value = fData.Goodys[j].g46.ToString() != null
                    ? fData.Goodys[j].g46.ToString()
                    : "";
                // sum builds up across the item's collected import duty entries (mode starting
                // with "2"), and sumConditional across the conditionally accrued ones. Column 41
                // or 50 is overwritten with its own running total. Example: duties of 100 and 50
                // leave "150".
                decimal sum = 0;   //Для расчета пошлин.
                decimal sumConditional = 0;
                // Each payment entry of the item is routed by three things: the direction name;
                // whether PaymentCode is one of УН, ЗН, ОП (conditionally accrued, columns 48–56)
                // or not (collected, columns 39–47); and the first character of PaymentModeCode.
                // Entries with a null or empty mode code are skipped, which also keeps the [0]
                // indexing below from failing. Where several entries route to the same cell, the
                // later one overwrites it, except for the running totals in columns 41 and 50.
                for (int y = 0; y < fData.Goodys[j].g47.List.Count; y++)
                    if (!String.IsNullOrEmpty(fData.Goodys[j].g47.List[y].PaymentModeCode))
                    {
                       
                        // Import direction: mode digit 1 goes to column 39 (or 48 for УН/ЗН/ОП).
                        // Digit 2 is summed into column 41 (or 50), and for the collected case its
                        // rate goes to column 43. Other digits are handled by the shared block
                        // below or not written.
                        if (fData.Regime.DirectionName == "ИМ")
                        {
                            if (fData.Goodys[j].g47.List[y].PaymentCode != "УН" &&
                                fData.Goodys[j].g47.List[y].PaymentCode != "ЗН" &&
                                fData.Goodys[j].g47.List[y].PaymentCode != "ОП")
                            {
                                if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "1")
                                {
                                    ws.Cell(index, 39).Value = fData.Goodys[j].g47.List[y].PaymentAmount.ToString() !=
                                                               null
                                                                   ? fData.Goodys[j].g47.List[y].PaymentAmount
                                                                       .ToString()
                                                                   : "";
                                }

                                if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "2")
                                {
                                    sum += fData.Goodys[j].g47.List[y].PaymentAmount;
                                    // This running sum covers collected import duties only.
                                    // Conditionally accrued import duties are totalled
                                    // separately for column 50.
                                    ws.Cell(index, 41).Value = sum.ToString();
                                    ws.Cell(index, 43).Value =
                                        fData.Goodys[j].g47.List[y].RateDisplayed.ToString() != null
                                            ? fData.Goodys[j].g47.List[y].RateDisplayed.ToString()
                                            : "";
                                }

                                # region ОП,УН,ЗН

                            }
                            else
                            {
                                if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "1")
                                {
                                    ws.Cell(index, 48).Value = fData.Goodys[j].g47.List[y].PaymentAmount.ToString() !=
                                                               null
                                                                   ? fData.Goodys[j].g47.List[y].PaymentAmount
                                                                       .ToString()
                                                                   : "";
                                }

                                if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "2")
                                {
                                    sumConditional += fData.Goodys[j].g47.List[y].PaymentAmount;
                                    ws.Cell(index, 50).Value = sumConditional.ToString();
                                }
                            }
                            # endregion ОП,УН,ЗН

                        }

                        // Export direction: mode digit 1 goes to column 40 (or 49 for УН/ЗН/ОП)
                        // and digit 3 to column 42 (or 51), with the rate of a collected digit-3
                        // entry in column 43. Unlike the import case, digit-3 amounts are not
                        // summed, so the last such entry is the one shown.
                        if (fData.Regime.DirectionName == "ЭК")
                        {

                            if (fData.Goodys[j].g47.List[y].PaymentCode != "УН" &&
                                fData.Goodys[j].g47.List[y].PaymentCode != "ЗН" &&
                                fData.Goodys[j].g47.List[y].PaymentCode != "ОП")
                            {
                                if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "1")
                                {
                                    ws.Cell(index, 40).Value = fData.Goodys[j].g47.List[y].PaymentAmount.ToString() !=
                                                               null
                                                                   ? fData.Goodys[j].g47.List[y].PaymentAmount
                                                                       .ToString()
                                                                   : "";
                                }

                                if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "3")
                                {
                                    ws.Cell(index, 42).Value = fData.Goodys[j].g47.List[y].PaymentAmount.ToString() !=
                                                               null
                                                                   ? fData.Goodys[j].g47.List[y].PaymentAmount
                                                                       .ToString()
                                                                   : "";
                                    ws.Cell(index, 43).Value =
                                        fData.Goodys[j].g47.List[y].RateDisplayed.ToString() != null
                                            ? fData.Goodys[j].g47.List[y].RateDisplayed.ToString()
                                            : "";
                                }


                            }
                            else
                            {
                                if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "1")
                                {
                                    ws.Cell(index, 49).Value = fData.Goodys[j].g47.List[y].PaymentAmount.ToString() !=
                                                               null
                                                                   ? fData.Goodys[j].g47.List[y].PaymentAmount
                                                                       .ToString()
                                                                   : "";
                                }

                                if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "3")
                                {
                                    ws.Cell(index, 51).Value = fData.Goodys[j].g47.List[y].PaymentAmount.ToString() !=
                                                               null
                                                                   ? fData.Goodys[j].g47.List[y].PaymentAmount
                                                                       .ToString()
                                                                   : "";
                                }
                            }
                        }


                        // Runs for every direction, including any other than ИМ and ЭК: collected
                        // entries with mode digit 4 fill amount and rate in columns 44 and 45, and
                        // digit 5 fills columns 46 and 47.
                        if (fData.Goodys[j].g47.List[y].PaymentCode != "УН" &&
                            fData.Goodys[j].g47.List[y].PaymentCode != "ЗН" &&
                            fData.Goodys[j].g47.List[y].PaymentCode != "ОП")
                        {
                            if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "4")
                            {
                                ws.Cell(index, 44).Value = fData.Goodys[j].g47.List[y].PaymentAmount.ToString() !=
                                                           null
                                                               ? fData.Goodys[j].g47.List[y].PaymentAmount.ToString()
                                                               : "";
                                ws.Cell(index, 45).Value = fData.Goodys[j].g47.List[y].RateDisplayed.ToString() !=
                                                           null
                                                               ? fData.Goodys[j].g47.List[y].RateDisplayed.ToString()
                                                               : "";
                            }

                            if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "5")
                            {
                                ws.Cell(index, 46).Value = fData.Goodys[j].g47.List[y].PaymentAmount.ToString() != null
                                                               ? fData.Goodys[j].g47.List[y].PaymentAmount.ToString()
                                                               : "";
                                ws.Cell(index, 47).Value = fData.Goodys[j].g47.List[y].RateDisplayed.ToString() != null
                                                               ? fData.Goodys[j].g47.List[y].RateDisplayed.ToString()
                                                               : "";
                            }
                        }
                        else
                        {

                            // For each УН/ЗН/ОП entry, whatever its mode digit, column 52 gets
                            // ElRate1 when RateTotal is strictly greater than RateTotal2, and
                            // ElRate2 otherwise (ties included); the item's last such entry
                            // decides the final value. Digits 4 and 5 then fill columns 53–54 and
                            // 55–56 the same way as in the collected case.
                            if (fData.Goodys[j].g47.List[y].RateTotal > fData.Goodys[j].g47.List[y].RateTotal2)
                            {
                                ws.Cell(index, 52).Value = fData.Goodys[j].g47.List[y].ElRate1;
                            }
                            else
                            {
                                ws.Cell(index, 52).Value = fData.Goodys[j].g47.List[y].ElRate2;
                            }

                            if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "4")
                            {
                                ws.Cell(index, 53).Value = fData.Goodys[j].g47.List[y].PaymentAmount.ToString() !=
                                                           null
                                                               ? fData.Goodys[j].g47.List[y].PaymentAmount.ToString()
                                                               : "";
                                ws.Cell(index, 54).Value = fData.Goodys[j].g47.List[y].RateDisplayed.ToString() !=
                                                           null
                                                               ? fData.Goodys[j].g47.List[y].RateDisplayed.ToString()
                                                               : "";
                            }

                            if (fData.Goodys[j].g47.List[y].PaymentModeCode[0].ToString() == "5")
                            {
                                ws.Cell(index, 55).Value = fData.Goodys[j].g47.List[y].PaymentAmount.ToString() != null
                                                               ? fData.Goodys[j].g47.List[y].PaymentAmount.ToString()
                                                               : "";
                                ws.Cell(index, 56).Value = fData.Goodys[j].g47.List[y].RateDisplayed.ToString() != null
                                                               ? fData.Goodys[j].g47.List[y].RateDisplayed.ToString()
                                                               : "";
                            }

                        }
                    }

                // Columns 57 to 59 hold item-level text, with null shown as an empty cell.
                ws.Cell(index, 57).Value = fData.Goodys[j].g43.StringValue != null
                    ? fData.Goodys[j].g43.StringValue
                    : "";
                ws.Cell(index, 58).Value = fData.Goodys[j].g44.StringValue != null
                    ? fData.Goodys[j].g44.StringValue
                    : "";
                // Text of 32767 (0x7FFF) characters or more is cut to its first 32763 characters
                // plus "...", 32766 characters in all, which stays within Excel's per-cell limit;
                // shorter text is written whole.
                ws.Cell(index, 59).Value = fData.Goodys[j].g40.StringValue != null
                    ? fData.Goodys[j].g40.StringValue.Length < 0x7fff
                        ? fData.Goodys[j].g40.StringValue
                        : fData.Goodys[j].g40.StringValue.Substring(0, 0x7FFB) + "..."
                    : "";
                // The containers text is written as it is, without the null-to-empty rule used for
                // the other columns.
                ws.Cell(index, 60).Value = fData.Goodys[j].g31.Containers.StringValue;
                // The null-conditional chain and Any() protect the Aggregate call below, which has
                // no seed and would throw on an empty sequence; with no entries, column 61 stays
                // empty.
                if (fData.Goodys[j]?.g31?.GoodsGroupDescription?.List?.Any() == true)
                {
                    // Builds "Code-ShortName" for each entry's unit and joins them with ", "; for
                    // example, units A/x and B/y give "A-x, B-y", and duplicates are kept.
                    ws.Cell(index, 61).Value = fData.Goodys[j].g31.GoodsGroupDescription.List
                        .Select(s => s.Unit.Code + "-" + s.Unit.ShortName).Aggregate((s, e) => s + ", " + e);
                }


                // Moves index past this item's block: the number of description entries (at least
                // one row) plus the extra chunk rows. For example, three entries with one serial
                // number split into two chunks give lines = 1 and advance index by 4; an item with
                // zero or one entry and no split advances it by 1.
                if (fData.Goodys[j].g31.GoodsGroupDescription.List.Count > 1)
                {
                    index += fData.Goodys[j].g31.GoodsGroupDescription.List.Count+lines;
                }
                else
                    index += (1+lines);

            }

            // Графа B columns start at column 62, right after the fixed columns; columnCounter is
            // the offset of the column being filled and ends up as the number of columns added.
            int gColumnbindex = 62;
            int columnCounter = 0;
            // Collects every distinct PaymentModeCode from gB in sorted order; a null code becomes
            // a column of its own.
            List<string> refSelected = fData.gB.List.Select(delegate(GBItem s)
            {
                return s.PaymentModeCode;
            }).Distinct().OrderBy(delegate(string s)
            {
                return s;
            }).ToList();
            // "5060" and then "1010" are each moved to the front when present, so the final order
            // is "1010", "5060", then the rest sorted. For example, {"2010", "5060", "1010"} sorts
            // to 1010, 2010, 5060; the first move gives 5060, 1010, 2010 and the second gives
            // 1010, 5060, 2010.
            string firstOrDefaultKM = refSelected.FirstOrDefault(delegate(string s)
            {
                return s == "5060";
            });
            if (firstOrDefaultKM != null)
            {
                refSelected.Remove(firstOrDefaultKM);
                refSelected.Insert(0, firstOrDefaultKM);
            }
            string firstOrDefaultNDS = refSelected.FirstOrDefault(delegate(string s)
            {
                return s == "1010";
            });
            if (firstOrDefaultNDS != null)
            {
                refSelected.Remove(firstOrDefaultNDS);
                refSelected.Insert(0, firstOrDefaultNDS);
            }

            // For each code, one column is filled: its row-3 title, then the same text on each
            // goods item's first row.
            refSelected.ForEach(delegate(string s)
            {
                IXLCell refData = ws.Cell(3, gColumnbindex + columnCounter);
                // A null code shows as "'нет кода'" in the column title.
                refData.Value = "Гр В " + (s?? "'нет кода'");
                // result joins, over all gB items with this code, every entry of their Details as
                // "number от date", separated by "; ", and a missing number is shown as "без № ".
                // For example, details N1 and one with no number give "N1 от <date>; без №  от
                // <date>". The date uses the current culture's short date format.
                string result = "";
                (from f in fData.gB.List
                 where f.PaymentModeCode == s
                 select f).ToList().ForEach(delegate (GBItem f)
                 {
                     foreach (GBItem gBItem in f.Details)
                     {
                         if (result != "")
                         {
                             result += "; ";
                         }
                         result = result + (gBItem.DocumentNumberPayment ?? "без № ") + " от " + gBItem.PaymentsDate.ToShortDateString();
                     }
                 });

                // num repeats the goods row walk: it starts at row 4 and advances per item by the
                // description entry count, or by 1 when there are zero or one entries; the chunk
                // rows added for long serial numbers are not counted here.
                int num = 4;
                for (int i = 0; i < fData.Goodys.Count; i++)
                {
                    ws.Cell(num, gColumnbindex + columnCounter).Value = result;
                    if (fData.Goodys[i].g31.GoodsGroupDescription.List.Count > 1)
                    {
                        num += fData.Goodys[i].g31.GoodsGroupDescription.List.Count;
                    }
                    else
                        num += 1;
                }

                // Moves to the next column for the next code.
                columnCounter++;
            });

            // The row-2 title is set once, over column 62 only, and is written even when gB has no
            // codes.
            ws.Cell(2, gColumnbindex).Value = "Графа B";

            // Auto-fits every used column (1 through the last Графа B column) over rows 1 to
            // index, the first row after the last goods block, then fits the heights of those rows
            // over the same columns.
            ws.Columns(1, gColumnbindex + columnCounter).AdjustToContents(1, index);
            ws.Rows(1, index).AdjustToContents(1, gColumnbindex + columnCounter);



            // Writes the filled workbook to filename; the confirmation box appears only after a
            // successful save, since an exception from SaveAs skips the rest of the method.
            workbook.SaveAs(filename);
            MessageBox.Show(this, "Отчет сформирован");
            // Requests a full collection of all generations once the workbook is no longer used.
            GC.Collect(GC.MaxGeneration);
        }



        /// <summary>
        /// Handles the trash toolbar command: records a metric, shows the trash window as a modal
        /// dialog owned by this window and, after it closes, reloads the document list of the first
        /// start-page tab. It is async void, so control returns to the caller at the first await;
        /// errors from the reload are caught and reported as a warning.
        /// </summary>
        private async void bTrash_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Increments the counter named "dt_tools_trash" each time the command runs.
            CommonLib.Services.Metrics.Inc("dt_tools_trash");

            SaveFocusedElement();
            var trash = new TrashWindow();
            trash.Owner = this;
            // ShowDialog blocks until the trash window closes, so the reload below starts only
            // after the user closes it.
            trash.ShowDialog();

            // Scans the tabs in order for the start page; items that are not a DXTabItem, or whose
            // Tag is not a PageInfo, are skipped.
            for (int i = 0; i < Tabs.Items.Count; i++)
            {
                var pageTab = (Tabs.Items[i] as DXTabItem);
                PageInfo pageInfo = null;
                if (pageTab != null)
                {
                    pageInfo = pageTab.Tag as PageInfo;
                }

                if (pageInfo != null)
                {
                    if (pageInfo.Type == PageInfo.PageType.StartPage)
                    {


                        var startPageTab = (Tabs.Items[i] as DXTabItem);
                        var startPage = (startPageTab)?.Content as IDocStart;
                        // If the start-page tab's content does not implement IDocStart, the scan
                        // stops without reloading anything.
                        if (startPage == null)
                            break;

                        // A failure in ReloadDocuments is caught and shown as a warning; the
                        // exception details are not shown.
                        try
                        {
                            await startPage.ReloadDocuments();
                        }
                        catch(Exception)
                        {
                            MessageBox.Show(this, "Произошла ошибка при обновлении списка документов", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }

                        // Only the first start-page tab found is reloaded.
                        break;
                    }
                }

            }
        }
    }
}
