/*
 * Compares the declaration's TotalCustCost (box 12) with the sum of CustomsCost (box 45) over
 * goods items, leaving out items whose GoodsClassificationCode is 2. The allowed gap is 0.005 per
 * goods item, counting the left-out items as well. A larger gap yields exactly one result on
 * Box12. Otherwise, or with the switch off, Exec returns null.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using BrokerDataClasses;
using System.Globalization;
using Core;

namespace ELFunctions
{
	[ELFunction]
	public static class G45G12
	{
		public static ELFunctionsID ID
		{
			get
			{
				return ELFunctionsID.G45G12;
			}
		}

		public static string Code
		{
			get
			{
				return "G45G12";
			}
		}

		public static string Content
		{
			get
			{
				return "Проверка на равенство графы 12 и суммы 45 граф ";
			}
		}

		public static string Message
		{
			get
			{
                return "Сумма 45 граф не равна графе 12 (возможно погрешность возникла из-за округления)";
			}
		}

		public static ELCriticalLevel CriticalLevel
		{
			get
			{
                return ELCriticalLevel.Error;
			}
		}

		/// <summary>
		/// This points at the same TotalCustCost element that Exec reads as box 12.
		/// </summary>
		public static string Element
		{
			get
			{
				return "/ESADout_CU/ESADout_CUGoodsShipment/TotalCustCost";
			}
		}

		public static List<ELFunctionResult> Exec(XPathDocument doc)
		{
			if(!LocalFLKConfig.DT_ExpenseTable_002_Enabled)
			{
				return null;
			}
            decimal dG12 = 0;
			XPathNavigator navDoc = doc.CreateNavigator();
			XPathNavigator nav12 = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='TotalCustCost']");

            if (nav12 != null && !String.IsNullOrEmpty(nav12.Value) && nav12.Value.Trim() != "")
            {
                // A failed parse leaves dG12 at 0, as does a missing or blank total, so the
                // comparison then runs against zero.
                decimal.TryParse(nav12.Value, NumberStyles.Any, Core.FormatInfo.NumberFormat, out dG12); 
            }

			XPathNodeIterator nodes = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");

			
			if (nodes != null)
			{
				decimal dG45Sum;
				dG45Sum = 0;
				int count = 0;
				while (nodes.MoveNext())
				{
					// The counter is incremented before the skip below, so items with
					// classification code 2 still widen the tolerance.
					count ++;

					XPathNavigator GoodsClassificationCode = nodes.Current.SelectSingleNode("./*[local-name()='GoodsClassificationCode']");
					if (GoodsClassificationCode != null && GoodsClassificationCode.Value == "2")
						continue;

                    XPathNavigator nav45 = nodes.Current.SelectSingleNode("./*[local-name()='CustomsCost']");

                    if (nav45 != null && !String.IsNullOrEmpty(nav45.Value))
                    {
						decimal d45;
						d45 = 0;

                        // Unparsable costs add nothing to the sum instead of stopping the check.
                        if (decimal.TryParse(nav45.Value, NumberStyles.Any, Core.FormatInfo.NumberFormat, out d45))
                        {
                            dG45Sum += d45;
                        }			     
                    }					
				}

                // For example, three items allow 0.015, so a total of 100.00 against a sum of
                // 99.99 (gap 0.01) passes, while 99.98 (gap 0.02) fails. With no items the
                // tolerance is 0, so any nonzero total is flagged.
                if (Math.Abs(dG12- dG45Sum) > count * 0.005M) 
				{
					List<ELFunctionResult> res = new List<ELFunctionResult>();
                    ELFunctionResult el = new ELFunctionResult();
				    el.SetDataFromFunction(typeof(G45G12));
				    el.Component = "";
				    el.Box = Box.Box12;
				    res.Add(el);
					return res;
				}
			}

			return null;
		}
	}
}
