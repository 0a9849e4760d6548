/*
 * Flags goods items of an ESADout_CU declaration that have no CustomsCostCorrectMethod element
 * (box 43). Exec reads the declaration-level CustomsProcedure once and then visits each
 * ESADout_CUGoods node in turn. It adds one result per offending item, with the item number filled
 * into Message. For procedure ЭК, an item whose CustomsCost is absent, "0" or "0.00" is skipped.
 * Otherwise only a cost of exactly "0.00" exempts an item. The static properties describe the
 * rule, and Exec passes its own type to SetDataFromFunction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using BrokerDataClasses;
using Core;

namespace ELFunctions
{
	[ELFunction]
	public static class EDT_G43
	{
		public static ELFunctionsID ID
		{
			get
			{
				return ELFunctionsID.EDT_G43;
			}
		}

		public static string Code
		{
			get
			{
				return "EDT.043.006.00.0";
			}
		}

		public static string Content
		{
			get
			{
				return "Г43. Не заполнен первый подраздел графы 43";
			}
		}

		public static string Message
		{
            get
            {
                // The {0} placeholder receives the goods item number in Exec.
                return " Метод определения таможенной стоимости (графа 43) заполнен некорректно, товар № {0}";
            }
		}

		public static ELCriticalLevel CriticalLevel
		{
			get
			{
				return ELCriticalLevel.Error;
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
			// When the DT_43_003 switch is off the rule yields null, which is also what a
			// declaration with no findings yields.
			if(!LocalFLKConfig.DT_43_003_Enabled)
			{
				return null;
			}
			XPathNavigator navDoc = doc.CreateNavigator();

            // local-name() tests match elements by their local name, whatever namespace prefix
            // they carry.
            XPathNodeIterator nodes = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");			
            // This is read once for the whole declaration, and its value decides the ЭК exemption
            // for every item.
            XPathNavigator codTig2 = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='CustomsProcedure']");

			if (nodes != null)
			{
				List<ELFunctionResult> res = new List<ELFunctionResult>();
				while (nodes.MoveNext())
				{
					XPathNavigator customsCostCorrectMethod = nodes.Current.SelectSingleNode("./*[local-name()='CustomsCostCorrectMethod']");
                    XPathNavigator customsCost = nodes.Current.SelectSingleNode("./*[local-name()='CustomsCost']");
					XPathNavigator customsCost1 = nodes.Current.SelectSingleNode("./*[local-name()='CustomsCost']");
                    if (codTig2 != null)
                    {
                        //для ЭК декл.
                        if (codTig2.Value == "ЭК")
                        {
                            //если таможенная стоимость не указана или = 0, то графу 43(guy:CustomsCostCorrectMethod) проверять не нужно
                            if (customsCost1 == null || customsCost1.Value == "0" || customsCost1.Value == "0.00")
                            {
                                continue;
                            }
                        }
                    }

                    if (customsCostCorrectMethod == null)
                    {
                        // An absent cost, or any text other than exactly "0.00", still requires
                        // box 43. A cost of "0" therefore yields a result here unless the
                        // procedure is ЭК, where it was already skipped.
                        if (customsCost == null || customsCost.Value != "0.00")
                        {
                            ELFunctionResult elres = new ELFunctionResult();
                            elres.GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric");
                            elres.IsListGoodys = ElUtils.IsListGoodys(nodes);
                            elres.TNVED = ElUtils.GetTNVED(nodes);
                            elres.SetDataFromFunction(typeof(EDT_G43));
                            elres.Component = "";
                            // The format string is the Message property with the item number
                            // substituted, e.g. item 3 gives "... товар № 3".
                            elres.Message = String.Format(Message, elres.GoodyNum);
                            elres.Box = Box.Box22;
                            res.Add(elres);
                        }
                    }
				}
				// An empty list is turned into null, so callers never receive an empty collection.
				if(res.Count > 0)
					return res;
			}
			return null;
		}
	}
}
