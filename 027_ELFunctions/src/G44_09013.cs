/*
 * Validates each presented document with code 09013 inside the goods items of an ESADout_CU
 * declaration. Exec first needs a filling date, taken from the filled person's ExecutionDate or
 * else from the root ExecutionDate. Without a date it can parse, it returns null and checks
 * nothing, and that date selects the document code dictionary. Every ESADout_CUPresentedDocument
 * of every goods item is then visited. For code 09013 the document name and the number are checked
 * separately, so one document can yield two Fatal Box 44 results, each with its own message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using Core;

namespace ELFunctions
{
    [ELFunctionAttribute]
    public static class G44_09013
    {
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.G44_09013;
            }
        }

        public static string Code
        {
            get
            {
                return "G44_09013";
            }
        }        

        public static string Content
        {
            get
            {                
                return @"Г44. Для документа с кодом 09013 не заполнены или не корректно заполнены поля";
            }
        }

        public static string Message
        {
            get
            {                
                return @"Возможные сообщения:
Г44. Для документа с кодом 09013 не заполнено поле «Наименование документа» - должно быть  «ТРАНЗИТНАЯ ДЕКЛАРАЦИЯ»
Г44. Для документа с кодом 09013 не заполнено поле «Номер документа»
Г44. Для документа с кодом 09013 не корректно заполнено поле «Номер документа»: поле должно содержать 23 символов. арабские цифры от «0» до «9» и знак «/» разделитель  по следующей схеме - 12345678/123456/1234567
Г48. Номер документа в графе 48 не совпадает с номером документа в графе 44 под кодом 07022. Проверьте идентичность записи.";
            }
        }

        public static ELCriticalLevel CriticalLevel
        {
            get
            {
                return ELCriticalLevel.Fatal;
            }
        }

        public static string Element
        {
            get { return ""; }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {

            // The DT_44_018 switch is read before any XML access, so a disabled check touches
            // nothing in the document.
            if (!(LocalFLKConfig.DT_44_018_Enabled)) return null;

            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator gsArray = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");

            // Определяем дату заполнения документа
            XPathNavigator docDate = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']") ??
                nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']");

            // Each branch below either sets date through a successful parse or returns null, so
            // MinValue never reaches the dictionary lookup.
            DateTime date = DateTime.MinValue;
            if (docDate != null && !String.IsNullOrEmpty(docDate.Value))
            {
                // Parsing uses FormatInfo.DateTimeFormat. A date that does not parse with it ends
                // the check with null rather than with an error result.
                if (!DateTime.TryParse(docDate.Value, FormatInfo.DateTimeFormat, DateTimeStyles.None, out date))
                    return null;
            }
            else
                return null;
            // The document code dictionary is fetched for the parsed declaration date.
            var GTD = (sprDocumentCode)AppData.Dictionarys.GetDictionary((int)DictID.DocumentCode, date);
            var codeList = GTD.GetCodeList();

            if (gsArray != null)
            {
                List<ELFunctionResult> res = new List<ELFunctionResult>();
                // Results are collected across all goods items and all their presented documents
                // before anything is returned.
                while (gsArray.MoveNext())
                {
                    XPathNodeIterator gtds = gsArray.Current.Select("./*[local-name()='ESADout_CUPresentedDocument']");
                    if (gtds != null)
                    {
                        while (gtds.MoveNext())
                        {
                            var gtdsDocCodeNode = gtds.Current.SelectSingleNode("./*[local-name()='PresentedDocumentModeCode']");
                            if (gtdsDocCodeNode != null)
                            {
                                string gtdDocCode = gtdsDocCodeNode.Value;
                                // Only the exact code 09013 is handled. Every other presented
                                // document is passed over without any check.
                                if (!String.IsNullOrEmpty(gtdDocCode) && gtdDocCode == "09013")
                                {
                                    var prDocumentName = gtds.Current.SelectSingleNode("./*[local-name()='PrDocumentName']");
                                    // Both sides are lowercased, so differences in letter case are
                                    // accepted, but extra spaces or any other wording still fail.
                                    // A missing or empty name also fails.
                                    if (prDocumentName == null || String.IsNullOrEmpty(prDocumentName.Value) || prDocumentName.Value.ToLower() != "ТРАНЗИТНАЯ ДЕКЛАРАЦИЯ".ToLower())
                                    {
                                        ELFunctionResult funcRes = new ELFunctionResult();
                                        funcRes.GoodyNum = ElUtils.GoodyNum(gsArray, "GoodsNumeric");
										funcRes.IsListGoodys = ElUtils.IsListGoodys(gsArray);
										funcRes.TNVED = ElUtils.GetTNVED(gsArray);
                                        funcRes.CriticalLevel = ELCriticalLevel.Fatal;
                                        funcRes.SetDataFromFunction(typeof(G44_09013));
                                        // Each result replaces the generic Message with the text
                                        // for its specific problem and sets Fatal explicitly. It
                                        // also records the goods number, list flag and TNVED of
                                        // the enclosing goods item.
                                        funcRes.Message = "Г44. Для документа с кодом 09013 не заполнено поле «Наименование документа» - должно быть  «ТРАНЗИТНАЯ ДЕКЛАРАЦИЯ»";
                                        funcRes.Component = "";
                                        funcRes.Box = Box.Box44;
                                        res.Add(funcRes);
                                    }

                                    var prDocumentNumber = gtds.Current.SelectSingleNode("./*[local-name()='PrDocumentNumber']"); 
                                    // A missing or empty number gets its own message. The format
                                    // check in the else branch is skipped for it, so the two
                                    // number messages never appear together for one document.
                                    if (prDocumentNumber == null || String.IsNullOrEmpty(prDocumentNumber.Value))
                                    {
                                        ELFunctionResult funcRes = new ELFunctionResult();
                                        funcRes.GoodyNum = ElUtils.GoodyNum(gsArray, "GoodsNumeric");
										funcRes.IsListGoodys = ElUtils.IsListGoodys(gsArray);
										funcRes.TNVED = ElUtils.GetTNVED(gsArray);
                                        funcRes.CriticalLevel = ELCriticalLevel.Fatal;
                                        funcRes.SetDataFromFunction(typeof(G44_09013));
                                        funcRes.Message = "Г44. Для документа с кодом 09013 не заполнено поле «Номер документа»";
                                        funcRes.Component = "";
                                        funcRes.Box = Box.Box44;
                                        res.Add(funcRes);
                                    }
                                    else
                                    {
                                        string num = prDocumentNumber.Value;
                                        // The pattern is not anchored, but it matches exactly 23
                                        // characters (8+1+6+1+7). Together with the length test,
                                        // it must therefore cover the whole value. Example:
                                        // 12345678/123456/1234567 passes, while
                                        // 12345678-123456-1234567 or any 22-character value is
                                        // reported.
                                        if (num.Length != 23 || !Regex.Match(num, @"([0-9]{8}/[0-9]{6}/[0-9]{7})").Success)
                                        {
                                            ELFunctionResult funcRes = new ELFunctionResult();
                                            funcRes.GoodyNum = ElUtils.GoodyNum(gsArray, "GoodsNumeric");
											funcRes.IsListGoodys = ElUtils.IsListGoodys(gsArray);
											funcRes.TNVED = ElUtils.GetTNVED(gsArray);
                                            funcRes.CriticalLevel = ELCriticalLevel.Fatal;
                                            funcRes.SetDataFromFunction(typeof(G44_09013));
                                            funcRes.Message = "Г44. Для документа с кодом 09013 не корректно заполнено поле «Номер документа»: поле должно содержать 23 символов. арабские цифры от «0» до «9» и знак «/» разделитель  по следующей схеме - 12345678/123456/1234567";
                                            funcRes.Component = "";
                                            funcRes.Box = Box.Box44;
                                            res.Add(funcRes);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // An empty result list becomes null, matching the value returned when the check is
                // skipped.
                if (res.Count > 0)
                    return res;
            }
            return null;
        }

    }
}
