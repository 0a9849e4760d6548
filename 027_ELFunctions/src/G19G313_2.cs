/*
 * Reports a mismatch between the container indicator and container numbers. When the consignment's
 * ContainerIndicator is "0" but any goods item lists a ContainerNumber, one soft result is
 * returned. Container numbers are counted across all goods of the shipment, not per item. Exec
 * returns null when its flag is off and whenever no mismatch is found; it never returns an empty
 * list.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using AppData = BrokerDataClasses.AppData;
using ELFunctionAttribute = BrokerDataClasses.ELFunctionAttribute;
using ELFunctionResult = BrokerDataClasses.ELFunctionResult;
using LocalFLKConfig = BrokerDataClasses.LocalFLKConfig;

namespace ELFunctions
{
    /// <summary>
    /// Класс, описывающий проверку G19G313.2
    /// </summary>
   [ELFunctionAttribute()]
   public static class G19G313_2
    {
        public static BrokerDataClasses.ELFunctionsID ID
        {
            get
            {
                return BrokerDataClasses.ELFunctionsID.Id_31_004;
            }
        }
       public static string Code 
       {
           get
           {
               return "G19G313_2";
           }
       }

       public static string Content
       {
           get
           {
               return "Проверка на не заполненость графы 31.3, если графа 19 равна 0";
           }
       }

       public static string Message
       {
           get
           {
               return "Не правильно заполнена графа 19";
           }
       }

       public static BrokerDataClasses.ELCriticalLevel CriticalLevel
       {
           get
           {
               return BrokerDataClasses.ELCriticalLevel.clSoft;
           }
       }

       public static string Element
       {
           get
           {
               return "";
           }
       }

       public static List<ELFunctionResult> Exec(XPathDocument doc)
       {
           // проверка по ФЛК
           if (!LocalFLKConfig.DT_31_004_Enabled)
               return null;

           // признак наличия контейнера
           string containerInd = "";
           XPathNavigator nav = doc.CreateNavigator();

           // A missing indicator leaves containerInd as "", which never equals "0". Declarations
           // without the element are therefore never flagged.
           XPathNavigator containerInd_nav = nav.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUConsigment']/*[local-name()='ContainerIndicator']");
           if (containerInd_nav != null)
               containerInd = containerInd_nav.Value;
           
           // кол-во контейнеров
           XPathNodeIterator goodyIterator = nav.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']/*[local-name()='ESADContainer']/*[local-name()='ContainerNumber']");
           // The selection spans every ESADContainer of every goods item, so Count is the total
           // number of ContainerNumber elements in the shipment.
           if (goodyIterator != null)
           {
               int containerCount = 0;
               if (goodyIterator != null)
                   containerCount = goodyIterator.Count;

               // Example: indicator "0" with two ContainerNumber elements spread over two goods
               // gives one result, not two. An indicator of "1" with the same numbers gives no
               // result.
               if (containerInd == "0" && containerCount != 0)
               {
                   var retVal = new List<ELFunctionResult>();
                   ELFunctionResult functionResult = new ELFunctionResult();
                   functionResult.SetDataFromFunction(typeof(G19G313_2));
                   functionResult.Component = "";
                   functionResult.Box = BrokerDataClasses.Box.Box_20;
                   retVal.Add(functionResult);
                   return retVal;
               }
           }
           // Null covers both "no mismatch" and "no container numbers at all".
           return null;
       }
   }
}
