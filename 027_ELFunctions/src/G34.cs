using BrokerDataClasses;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace ELFunctions
{
    /// <summary>
    /// Проверка графы 34. КТС должна быть заполнена
    /// </summary>
    [ELFunctionAttribute]
    public static class G34
    {
        /// <summary>
        /// Метод контроля
        /// </summary>
        public static ELFunctionsID ID { get { return ELFunctionsID.EDT_G34; } }

        /// <summary>
        /// Код правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Code { get { return "G34"; } }

        /// <summary>
        /// Краткое описание правила ФЛК
        /// Для отображения пользователю
        /// </summary>
        public static string Content { get { return "Проверка графы 34. Графа не заполнена"; } }

        /// <summary>
        /// Сообщение выводимое при несоблюдении правила ФЛК
        /// </summary>
        public static string Message { get { return "Не заполнена страна происхождения"; } }

        /// <summary>
        /// Критичность
        /// </summary>
        public static ELCriticalLevel CriticalLevel { get { return ELCriticalLevel.LevelFatal; } }

        /// <summary>
        /// Элемент XML-документа с которым работает данная функция контроля.
        /// </summary>
        public static string Element { get { return "\u200B/ESADout_CU\u200B/ESADout_CUGoodsShipment\u200B/ESADout_CUGoods/OriginCountryCode"; } }

        /// <summary>
        /// Выполнение метода контроля
        /// </summary>
        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            //если параметр выключает данное правило то не будем проверять правило
            if (!LocalFLKConfig.DT_34_001_Enabled) return null;
            XPathNavigator nav = doc.CreateNavigator();
            // One error is raised for each good that has no origin country code or has an empty
            // one.
            XPathNodeIterator nextXPathIterator = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");

            if (nextXPathIterator != null)
            {
                List<ELFunctionResult> f = new List<ELFunctionResult>();

                while (nextXPathIterator.MoveNext())
                {
                    XPathNavigator node = nextXPathIterator.Current.SelectSingleNode("./*[local-name()='OriginCountryCode']");
                    // A value made only of whitespace is not empty here and passes.
                    if (node == null || string.IsNullOrEmpty(node.Value))
                    {
                        ELFunctionResult result = new ELFunctionResult();

                        result.GoodyNum = ElUtils.GoodyNum(nextXPathIterator, "GoodsNumeric");
                        result.IsListGoodys = ElUtils.IsListGoodys(nextXPathIterator);
                        result.SetDataFromFunction(typeof(G34));
                        result.Component = "";
                        result.Box = Box.box_34;

                        f.Add(result);
                    }
                }
                if (f.Count > 0) return f;
            }
            return null;
        }
    }
}
