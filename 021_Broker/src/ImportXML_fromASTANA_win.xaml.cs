/*
 * Imports per-item values from an XML declaration file into the goods of an existing GTD object,
 * then stores the total of the goods' g45 in g12. DoWork does the work in both modes. It loads the
 * file and matches each XML goods record to a goods entry by its number. It copies groups 33, 34,
 * 42, 45 and 46, collecting a readable message for each problem instead of stopping at the first
 * bad item. With showWin false the constructor runs it without a window, recalculates G47 and
 * closes at once; otherwise the user picks groups by checkbox and Import_click runs the same work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BrokerDataClasses;
using BrokerDataClasses.Service.G47Recalc;
using System.Xml.Linq;
using System.Windows.Controls;
using CommonLib;
using CommonLib.Services;

namespace Broker
{
    /// <summary>
    /// Окно импортирования файла формата XML.
    /// </summary>
    public partial class ImportXML_fromASTANA_win : Window
    {
        /// <summary>
        /// The declaration being filled in; DoWork writes into its goods and g12, and the
        /// windowless path sets this field to null when it is done.
        /// </summary>
        private readonly BrokerDataClasses.GTD fData;
        // Наименования входного файла
        private string fileName;
        public ImportXML_fromASTANA_win(BrokerDataClasses.GTD _fData, string _fileName, bool showWin = true)
        {
            fData = _fData;
            fileName = _fileName;

            // InitializeComponent is not called here, so the checkbox fields stay null, and DoWork
            // treats a null checkbox as checked: the windowless import copies every group.
            if (!showWin)
            {
                var listErrors = DoWork();
                // Errors are joined one per line into a single message box; the G47 recalculation
                // below runs even when DoWork stopped early or some items failed.
                if(listErrors!= null && listErrors.Any())
                    MessageBox.Show(listErrors.Aggregate((s, e) => s + "\n" + e)??"","Ошибка импорта",MessageBoxButton.OK,MessageBoxImage.Error);
                
                if (G47RecalcRouting.UseNewMechanism)
                    fData.RequestG47RecalcNew(false);
                else
                    fData.ReCalcG47();


                fData = null;
                Close();
            }
            else
                InitializeComponent();
        }

        private List<string> DoWork()
        {
            List <String> listErrors = new List<string>();

            List<XElement> records = new List<XElement>();

            // A missing or malformed file throws out of DoWork to the caller rather than becoming
            // an entry in the error list.
            XDocument doc = XDocument.Load(fileName);

            // The container elements are looked up in the root element's own namespace, while the
            // per-item fields use the fixed ns2 namespace.
            XNamespace ns = doc.Root.Name.Namespace;

            XNamespace ns2 = "urn:customs.ru:CUESADCommonAggregateTypesCust:5.12.0";

            // The null-conditional calls turn a missing root or shipment element into a null list,
            // which is handled on the next line; a root element with another name also gives null.
            records = doc.Element(ns + "ESADout_CU")?.Element(ns + "ESADout_CUGoodsShipment")?.Elements(ns + "ESADout_CUGoods").ToList();
            if (records == null) { listErrors.Add("В файле не найден список товаров! Импорт данных прерван"); return listErrors; }

                // Records are matched to existing goods, so the XML must hold exactly as many
                // records as there are goods; otherwise nothing is changed.
                if (fData.Goodys.Count != records.Count) { listErrors.Add("Количество товаров не совпадает! Импорт данных прерван"); return listErrors; }

                foreach (XElement item in records)
                {
                    // GoodsNumeric is 1-based: a record with GoodsNumeric 3 updates Goodys[2].
                    // This parse sits outside the try, so a missing, non-numeric or out-of-range
                    // number throws out of DoWork.
                    var removegtd = fData.Goodys[int.Parse(item.Element(ns2 + "GoodsNumeric").Value) - 1];

                    // IsLoaded stays false while the fields are written and is set back to true
                    // afterwards, even when the try block failed.
                    removegtd.IsLoaded = false;
                try
                {
                    // A group is skipped only when its checkbox exists and is unchecked. A missing
                    // XML element makes .Value throw; the catch then records one message for the
                    // item, and the groups already copied keep their new values.
                    if (CheckBox_g33 == null || CheckBox_g33.IsChecked == true)
                    {
                        var tnved = item.Element(ns2 + "GoodsTNVEDCode").Value;
                        if (!string.IsNullOrEmpty(tnved))
                        {
                            removegtd.g33 = tnved;
                        }
                        else
                        {
                            listErrors.Add($"Для товара №{removegtd.GoodyNum} не удалось импортировать гр. 33 - так как она пустая");
                        }
                    }

                    if (CheckBox_g34 == null || CheckBox_g34.IsChecked == true)
                    {
                        var strana = item.Element(ns2 + "OriginCountryCode").Value;
                        // A country code must have at least two characters; a one-character value
                        // is reported as empty.
                        if (!string.IsNullOrEmpty(strana) && strana.Length>1)
                        {
                            removegtd.g34.Code = strana;
                        }
                        else
                        {
                            listErrors.Add($"Для товара №{removegtd.GoodyNum} не удалось импортировать гр. 34 - так как она пустая");
                        }
                    }

                    if (CheckBox_g42 == null || CheckBox_g42.IsChecked == true)
                    {
                        var invoiceCost = item.Element(ns2 + "InvoicedCost").Value;
                        if (!string.IsNullOrEmpty(invoiceCost))
                        {
                            decimal a42;
                            // The new NumberFormatInfo uses '.' as the decimal point and
                            // AllowDecimalPoint permits no sign or digit grouping, so "1234.56"
                            // gives 1234.56, while "-5" or "1,234.56" becomes an error entry and
                            // g42 keeps its old value.
                            if (decimal.TryParse(invoiceCost, System.Globalization.NumberStyles.AllowDecimalPoint, new System.Globalization.NumberFormatInfo() { CurrencyDecimalSeparator = "." }, out a42))
                            {
                                removegtd.g42.Count = a42;
                            }
                            else
                                listErrors.Add($"Для товара №{removegtd.GoodyNum} не удалось импортировать гр. 42 - так как значение {invoiceCost} не удалось конвертировать");
                        }
                        else
                        {
                            listErrors.Add($"Для товара №{removegtd.GoodyNum} не удалось импортировать гр. 42 - так как она пустая");
                        }
                    }

                    if (CheckBox_g45 == null || CheckBox_g45.IsChecked == true)
                    {
                        var customsCost = item.Element(ns2 + "CustomsCost").Value;
                        if (!string.IsNullOrEmpty(customsCost))
                        {
                            decimal a45;
                            // Parsed by the same rule as group 42; on failure g45 keeps its old
                            // value but still counts in the g12 total.
                            if (decimal.TryParse(customsCost, System.Globalization.NumberStyles.AllowDecimalPoint, new System.Globalization.NumberFormatInfo() { CurrencyDecimalSeparator = "." }, out a45))
                            {
                                removegtd.g45 = a45;
                            }
                            else
                                listErrors.Add($"Для товара №{removegtd.GoodyNum} не удалось импортировать гр. 45 - так как значение {customsCost} не удалось конвертировать");
                        }
                        else
                        {
                            listErrors.Add($"Для товара №{removegtd.GoodyNum} не удалось импортировать гр. 45 - так как она пустая");
                        }
                            
                    }

                    if (CheckBox_g46 == null || CheckBox_g46.IsChecked == true)
                    {
                        var statCost = item.Element(ns2 + "StatisticalCost").Value;
                        if (!string.IsNullOrEmpty(statCost))
                        {
                            decimal a46;
                            if (decimal.TryParse(statCost, System.Globalization.NumberStyles.AllowDecimalPoint, new System.Globalization.NumberFormatInfo() { CurrencyDecimalSeparator = "." }, out a46))
                            {
                                removegtd.g46 = a46;
                            }
                            else
                                listErrors.Add($"Для товара №{removegtd.GoodyNum} не удалось импортировать гр. 46 - так как значение {statCost} не удалось конвертировать");
                        }
                        else
                        {
                            listErrors.Add($"Для товара №{removegtd.GoodyNum} не удалось импортировать гр. 46 - так как она пустая");
                        }
                    }
                }
                catch (Exception e)
                {
                    listErrors.Add($"Для товара №{removegtd.GoodyNum} не удалось импортировать данные, ошибка: {e.Message}");
                }


                removegtd.IsLoaded = true;

            }
                // Sums g45 over all goods, including those this import left unchanged: with goods
                // of 100.5 and 200, g12 becomes 300.5.
                fData.g12 = fData.Goodys.Sum(s => s.g45);

            return listErrors;
        }


        #region MainWIndow
        private void Import_click(object sender, RoutedEventArgs e)
        {
            // The button is not re-enabled, so a window that is showing errors cannot run the
            // import a second time.
            ImportButton.IsEnabled = false;
            var errorlist = DoWork();
            // A flag that is on is switched off and back on, so it ends as it was while both
            // setters run after the import; a flag that is off is left alone.
            if (fData.AutoCalcG47) { fData.AutoCalcG47 = false; fData.AutoCalcG47 = true; }
            if (fData.AutoCalcGB) { fData.AutoCalcGB = false; fData.AutoCalcGB = true; }
            // With errors, the window stays open and lists them; with none, it closes.
            if (errorlist.Any())
                ListView_errors.ItemsSource = errorlist;
            else
                Close();
            // The counter is incremented after Close, and also when errors were listed.
            Metrics.Inc("DT_importXMLfromASTANA");
        }
        private void Close_click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion MainWIndow
    }
}
