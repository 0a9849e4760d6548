/*
 * Checks every presented-document code in box 44 of each goods item against the document-code
 * dictionary obtained for the declaration date. Exec returns null without checking anything unless
 * the rule switch is on, the dictionary exists and an execution date parses. For each
 * ESADout_CUGoods node it joins all unknown PresentedDocumentModeCode values into one quoted,
 * comma-separated string. It then emits a single result for that item, with this string formatted
 * into its message.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using System.Globalization;
using Core;

namespace ELFunctions
{
	[ELFunction]
	public static class G44DCode
	{
		public static ELFunctionsID ID
		{
			get
			{
				return ELFunctionsID.G44DCode;
			}
		}

		public static string Code
		{
			get
			{
				return "G44DCode";
			}
		}

		public static string Content
		{
			get
			{
				return "Г44. Код документа не соответствует справочнику";
			}
		}

		public static string Message
		{
			get
			{
				return "Код документа [{0}] в графе 44 не соответствует справочнику.";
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
			// The rule switch is checked before any document access, so a disabled rule costs
			// nothing.
			if (!LocalFLKConfig.DT_44_015_Enabled)
				return null;

			if (!AppData.Dictionarys.ExistDictionary(SprCodeClass.DocumentCode))
				return null;

			XPathNavigator navDoc = doc.CreateNavigator();

			XPathNodeIterator nodes = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
			// The filler's ExecutionDate is preferred, and the root-level ExecutionDate is used
			// only when the first is missing.
			XPathNavigator DeclarationDate = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']") ?? navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']");
			DateTime dDeclarationDate = DateTime.MinValue;			

			if (DeclarationDate != null && !String.IsNullOrEmpty(DeclarationDate.Value))
			{
				// A missing or unparsable date stops the whole check, since the code list below is
				// requested for this date.
				if (!DateTime.TryParse(DeclarationDate.Value, Core.FormatInfo.DateTimeFormat, DateTimeStyles.None, out dDeclarationDate))
				{
					return null;
				}
			}
			else
				return null;

			// The list is searched with IndexOf, so a code must match an entry exactly, including
			// case and surrounding spaces.
			List<string> list = ((BrokerDataClasses.Spr.sprDocumentCode)AppData.Dictionarys.GetDictionary(SprCodeClass.DocumentCode, dDeclarationDate)).GetCodeList();

			if (nodes != null)
			{
				List<ELFunctionResult> res = new List<ELFunctionResult>();
				while (nodes.MoveNext())
				{
					XPathNodeIterator nodes1 = nodes.Current.Select("./*[local-name()='ESADout_CUPresentedDocument']");

					if (nodes1 != null)
					{
						// sRes is reset per goods item, so each item reports only its own unknown
						// codes.
						String sRes = "";

						while (nodes1.MoveNext())
						{
							XPathNavigator documentCode = nodes1.Current.SelectSingleNode("./*[local-name()='PresentedDocumentModeCode']");

							if (documentCode != null)
							{
								string sCode = documentCode.Value;

								// Empty codes are ignored. For example, two unknown codes X1 and
								// X2 build sRes as 'X1', 'X2', with the separator added only
								// before the second and later entries.
								if (!String.IsNullOrEmpty(sCode) && list.IndexOf(sCode) == -1)
								{
									if (!String.IsNullOrEmpty(sRes))
										sRes += ", ";
									sRes = sRes + "'" + sCode + "'";
								}
							}
						}

						if (!String.IsNullOrEmpty(sRes))
						{
							ELFunctionResult el = new ELFunctionResult();
							el.GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric");
							el.IsListGoodys = ElUtils.IsListGoodys(nodes);
							el.TNVED = ElUtils.GetTNVED(nodes);
							el.SetDataFromFunction(typeof(G44DCode));
							// This runs after SetDataFromFunction and formats whatever el.Message
							// holds at that point with the joined code list.
							el.Message = String.Format(el.Message, sRes);
							el.Component = "";
							el.Box = Box.Box23;
							res.Add(el);
						}
					}
				}

				if (res.Count > 0)
					return res;
			}

			return null;
		}
	}
}
