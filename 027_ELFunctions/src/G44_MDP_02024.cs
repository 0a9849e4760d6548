/*
 * Validates the fields of presented documents with codes 02024 and 03031 in box 44 of every goods
 * item. Exec runs if either of two switches is on and a declaration date parses. It then walks
 * each ESADout_CUPresentedDocument of each ESADout_CUGoods node. A 02024 document is checked field
 * by field, each missing or malformed field adding its own Warning-level result, so one document
 * can yield up to seven. A 03031 document only has its number checked, at Error level. All
 * findings of the declaration go into one list, or null when there are none.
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
	public static class G44_MDP_02024
	{
		public static ELFunctionsID ID
		{
			get
			{
				return ELFunctionsID.G44_MDP_02024;
			}
		}

		public static string Code
		{
			get
			{
				return "G44_Check_DocNum";
			}
		}

		public static string Content
		{
			get
			{
				return "Г44. Для документа с кодом 02024 не заполнены или не корректно заполнены поля";
			}
		}

		/// <summary>
		/// This is a catalogue of every text the rule can produce. Exec assigns each result its
		/// specific text right after SetDataFromFunction.
		/// </summary>
		public static string Message
		{
			get
			{
                return @"Возможные сообщения:
Г44. Для документа с кодом 02024 не заполнено поле «Наименование документа» - должно быть  «КНИЖКА МДП»
Г44. Для документа с кодом 02024 не заполнено поле «Номер документа»
Г44. Для документа с кодом 02024 не корректно заполнено поле «Номер документа»: поле должно содержать 10 символов. Первые два символа - серия Книжки МДП, Заглавные буквы латинского алфавита от «A» до «Z». Восемь последних символов – номер Книжки МДП, арабские цифры от «0» до «9»
Г44. Для документа с кодом 02024 не заполнено поле «Дата документа»
Г44. Для документа с кодом 02024 не корректно заполнено поле «Дата документа»: поле должно содержать 10 символов. Дата в формате YYYY-MM-DD
Г44. Для документа с кодом 02024 не заполнено поле «Код таможенного органа»
Г44. Для документа с кодом 02024 не корректно заполнено поле «Код таможенного органа»: поле должно содержать 5 или 8 символов
Г44. Для документа с кодом 02024 не заполнено поле «Код вида представляемого документа»
Г44. Для документа с кодом 02024 не корректно заполнено поле «Код вида представляемого документа»: поле должно содержать 5 символов
Г44. Для документа с кодом 02024 не заполнено поле «Дата начала действия документа»
Г44. Для документа с кодом 02024 не корректно заполнено поле «Дата начала действия документа»: поле должно содержать 10 символов. Дата в формате YYYY-MM-DD
Г44. Для документа с кодом 02024 не заполнено поле «Дата окончания действия документа»
Г44. Для документа с кодом 02024 не корректно заполнено поле «Дата окончания действия документа»: поле должно содержать 10 символов. Дата в формате YYYY-MM-DD
Г44. Для документа с кодом 02024 не заполнено поле «Порядковый номер листа книжки МДП»
Г44. Для документа с кодом 02024 не корректно заполнено поле «Порядковый номер листа книжки МДП»: поле должно содержать 1 или 2 арабские цифры
Г44. Для документа с кодом 02024 не заполнено поле «Идентификационный номер держателя книжки МДП»
Г44. Для документа с кодом 02024 не корректно заполнено поле «Идентификационный номер держателя книжки МДП»: поле должно содержать 10 символов. Дата в формате YYYY-MM-DD
Г44. Для документа с кодом 03031 не заполнено поле «Номер документа»
Г44. Для документа с кодом 03031 не корректно заполнено поле «Номер документа» ( пример: 1/123/1234/1234 )";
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
			// The rule is skipped only when both the 02024 switch (016) and the 03031 switch (017)
			// are off. Each switch is tested again per document below.
			if (!LocalFLKConfig.DT_44_016_Enabled && !LocalFLKConfig.DT_44_017_Enabled)
				return null;

			XPathNavigator navDoc = doc.CreateNavigator();

			XPathNodeIterator nodes = navDoc.Select("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']");
			// The date lookup matches the box 44 code check: the filler's ExecutionDate first,
			// then the root one. A missing or unparsable date returns null before any document is
			// examined.
			XPathNavigator DeclarationDate = navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUFilledPerson']/*[local-name()='ExecutionDate']") ?? navDoc.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ExecutionDate']");
			DateTime dDeclarationDate = DateTime.MinValue;		

			if (DeclarationDate != null && !String.IsNullOrEmpty(DeclarationDate.Value))
			{
				if (!DateTime.TryParse(DeclarationDate.Value, Core.FormatInfo.DateTimeFormat, DateTimeStyles.None, out dDeclarationDate))
				{
					return null;
				}
			}
			else
				return null;

			List<string> list = ((BrokerDataClasses.Spr.sprDocumentCode)AppData.Dictionarys.GetDictionary(SprCodeClass.DocumentCode, dDeclarationDate)).GetCodeList();

			if (nodes != null)
			{
				List<ELFunctionResult> res = new List<ELFunctionResult>();
				while (nodes.MoveNext())
				{
					// Each presented document is checked on its own. Several documents of one item
					// can therefore produce separate results that carry the same goods number.
					XPathNodeIterator nodes1 = nodes.Current.Select("./*[local-name()='ESADout_CUPresentedDocument']");

					if (nodes1 != null)
					{
						while (nodes1.MoveNext())
						{
							// Documents without PresentedDocumentModeCode are passed over
							// silently.
							XPathNavigator documentCode = nodes1.Current.SelectSingleNode("./*[local-name()='PresentedDocumentModeCode']");

							if (documentCode != null)
							{
								string sCode = documentCode.Value;

								// Only the exact strings 02024 and 03031 are examined. Any other
								// code, or one with surrounding spaces, produces nothing.
								if (!String.IsNullOrEmpty(sCode) && sCode == "02024")
								{
									// If 02024 checks are off and such a document appears, it
									// is skipped. Results gathered so far, including 03031
									// ones, are kept.
									if(!LocalFLKConfig.DT_44_016_Enabled) continue;
									XPathNavigator navElement = nodes1.Current.SelectSingleNode("./*[local-name()='PrDocumentName']");
									// Both sides are lowercased, so "Книжка МДП" passes, while a
									// missing, empty or differently worded name gives a result.
									if (navElement == null || String.IsNullOrEmpty(navElement.Value) || navElement.Value.ToLower() != "КНИЖКА МДП".ToLower())
									{
										// Every 02024 result is built the same way. Goods number,
										// list flag and TNVED come from the current goods node,
										// the level is set to Warning, then this rule's data is
										// applied and the field-specific text is assigned.
										ELFunctionResult elres = new ELFunctionResult
										{
											GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
											IsListGoodys = ElUtils.IsListGoodys(nodes),
											TNVED = ElUtils.GetTNVED(nodes),
											CriticalLevel = ELCriticalLevel.Warning
										};
										elres.SetDataFromFunction(typeof(G44_MDP_02024));
										// This is assigned after SetDataFromFunction, so this
										// exact text is the one the result carries.
										elres.Message = "Г44. Для документа с кодом 02024 не заполнено поле «Наименование документа» - должно быть  «КНИЖКА МДП»";
										elres.Component = "";
										elres.Box = Box.Box23;
										res.Add(elres);
									}

									// navElement is reused for each field in turn. Every field
									// check below runs regardless of earlier findings, so all
									// problems of one document are reported together.
									navElement = nodes1.Current.SelectSingleNode("./*[local-name()='PrDocumentNumber']");
									if (navElement == null || string.IsNullOrEmpty(navElement.Value))
									{
										ELFunctionResult elres = new ELFunctionResult
										{
											GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
											IsListGoodys = ElUtils.IsListGoodys(nodes),
											TNVED = ElUtils.GetTNVED(nodes),
											CriticalLevel = ELCriticalLevel.Warning
										};
										elres.SetDataFromFunction(typeof(G44_MDP_02024));
										elres.Message = "Г44. Для документа с кодом 02024 не заполнено поле «Номер документа»";
										elres.Component = "";
										elres.Box = Box.Box23;
										res.Add(elres);
									}
									else
									{
										string sPrDocumentNumber = navElement.Value;
										// The length test plus the ten-character pattern together
										// require the whole value to be two capitals A–Z followed
										// by eight digits. "AB12345678" passes, while "ab12345678"
										// or "AB1234567" fail.
										if (sPrDocumentNumber.Length != 10 || System.Text.RegularExpressions.Regex.Match(sPrDocumentNumber, @"([A-Z]{2}[0-9]{8})").Success == false)
										{
											ELFunctionResult elres = new ELFunctionResult
											{
												GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
												IsListGoodys = ElUtils.IsListGoodys(nodes),
												TNVED = ElUtils.GetTNVED(nodes),
												CriticalLevel = ELCriticalLevel.Warning
											};
											elres.SetDataFromFunction(typeof(G44_MDP_02024));
											elres.Message = "Г44. Для документа с кодом 02024 не корректно заполнено поле «Номер документа»: поле должно содержать 10 символов. Первые два символа - серия Книжки МДП, Заглавные буквы латинского алфавита от «A» до «Z». Восемь последних символов – номер Книжки МДП, арабские цифры от «0» до «9»";
											elres.Component = "";
											elres.Box = Box.Box23;
											res.Add(elres);
										}
									}

									// The document date follows a two-step rule. A missing or
									// empty value gives the "not filled" text; otherwise the value
									// must be exactly ten characters shaped as dddd-dd-dd.
									navElement = nodes1.Current.SelectSingleNode("./*[local-name()='PrDocumentDate']");
									if (navElement == null || String.IsNullOrEmpty(navElement.Value))
									{
										ELFunctionResult elres = new ELFunctionResult
										{
											GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
											IsListGoodys = ElUtils.IsListGoodys(nodes),
											TNVED = ElUtils.GetTNVED(nodes),
											CriticalLevel = ELCriticalLevel.Warning
										};
										elres.SetDataFromFunction(typeof(G44_MDP_02024));
										elres.Message = "Г44. Для документа с кодом 02024 не заполнено поле «Дата документа»";
										elres.Component = "";
										elres.Box = Box.Box23;
										res.Add(elres);
									}
									else
									{
										string sPrDocumentDate = navElement.Value;
										// Only digit and hyphen positions are tested, so
										// "2023-05-17" passes and "17.05.2023" fails. The value is
										// not parsed as a calendar date.
										if (sPrDocumentDate.Length != 10 || System.Text.RegularExpressions.Regex.Match(sPrDocumentDate, @"([0-9]{4}-[0-9]{2}-[0-9]{2})").Success == false)
										{
											ELFunctionResult elres = new ELFunctionResult
											{
												GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
												IsListGoodys = ElUtils.IsListGoodys(nodes),
												TNVED = ElUtils.GetTNVED(nodes),
												CriticalLevel = ELCriticalLevel.Warning
											};
											elres.SetDataFromFunction(typeof(G44_MDP_02024));
											elres.Message = "Г44. Для документа с кодом 02024 не корректно заполнено поле «Дата документа»: поле должно содержать 10 символов. Дата в формате YYYY-MM-DD";
											elres.Component = "";
											elres.Box = Box.Box23;
											res.Add(elres);
										}
									}
									
									// The begin date of the document's validity follows the same
									// two-step rule as the document date.
									navElement = nodes1.Current.SelectSingleNode("./*[local-name()='DocumentBeginActionsDate']");
									if (navElement == null || String.IsNullOrEmpty(navElement.Value))
									{
										ELFunctionResult elres = new ELFunctionResult
										{
											GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
											IsListGoodys = ElUtils.IsListGoodys(nodes),
											TNVED = ElUtils.GetTNVED(nodes),
											CriticalLevel = ELCriticalLevel.Warning
										};
										elres.SetDataFromFunction(typeof(G44_MDP_02024));
										elres.Message = "Г44. Для документа с кодом 02024 не заполнено поле «Дата начала действия документа»";
										elres.Component = "";
										elres.Box = Box.Box23;
										res.Add(elres);
									}
									else
									{
										string sDocumentBeginActionsDate = navElement.Value;
										// The length check and the anchorless ten-character
										// pattern together cover the whole value, e.g. "2023-5-17"
										// fails on length alone.
										if (sDocumentBeginActionsDate.Length != 10 || System.Text.RegularExpressions.Regex.Match(sDocumentBeginActionsDate, @"([0-9]{4}-[0-9]{2}-[0-9]{2})").Success == false)
										{
											ELFunctionResult elres = new ELFunctionResult
											{
												GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
												IsListGoodys = ElUtils.IsListGoodys(nodes),
												TNVED = ElUtils.GetTNVED(nodes),
												CriticalLevel = ELCriticalLevel.Warning
											};
											elres.SetDataFromFunction(typeof(G44_MDP_02024));
											elres.Message = "Г44. Для документа с кодом 02024 не корректно заполнено поле «Дата начала действия документа»: поле должно содержать 10 символов. Дата в формате YYYY-MM-DD";
											elres.Component = "";
											elres.Box = Box.Box23;
											res.Add(elres);
										}
									}

									// The end date of the document's validity follows the same
									// two-step rule again.
									navElement = nodes1.Current.SelectSingleNode("./*[local-name()='DocumentEndActionsDate']");
									if (navElement == null || String.IsNullOrEmpty(navElement.Value))
									{
										ELFunctionResult elres = new ELFunctionResult
										{
											GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
											IsListGoodys = ElUtils.IsListGoodys(nodes),
											TNVED = ElUtils.GetTNVED(nodes),
											CriticalLevel = ELCriticalLevel.Warning
										};
										elres.SetDataFromFunction(typeof(G44_MDP_02024));
										elres.Message = "Г44. Для документа с кодом 02024 не заполнено поле «Дата окончания действия документа»";
										elres.Component = "";
										elres.Box = Box.Box23;
										res.Add(elres);
									}
									else
									{
										string sDocumentEndActionsDate = navElement.Value;
										if (sDocumentEndActionsDate.Length != 10 || System.Text.RegularExpressions.Regex.Match(sDocumentEndActionsDate, @"([0-9]{4}-[0-9]{2}-[0-9]{2})").Success == false)
										{
											ELFunctionResult elres = new ELFunctionResult
											{
												GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
												IsListGoodys = ElUtils.IsListGoodys(nodes),
												TNVED = ElUtils.GetTNVED(nodes),
												CriticalLevel = ELCriticalLevel.Warning
											};
											elres.SetDataFromFunction(typeof(G44_MDP_02024));
											elres.Message = "Г44. Для документа с кодом 02024 не корректно заполнено поле «Дата окончания действия документа»: поле должно содержать 10 символов. Дата в формате YYYY-MM-DD";
											elres.Component = "";
											elres.Box = Box.Box23;
											res.Add(elres);
										}
									}

									// The sheet number within the carnet must be present; a
									// missing or empty element gives the "not filled" text.
									navElement = nodes1.Current.SelectSingleNode("./*[local-name()='TIRPageNumber']");
									if (navElement == null || String.IsNullOrEmpty(navElement.Value))
									{
										ELFunctionResult elres = new ELFunctionResult
										{
											GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
											IsListGoodys = ElUtils.IsListGoodys(nodes),
											TNVED = ElUtils.GetTNVED(nodes),
											CriticalLevel = ELCriticalLevel.Warning
										};
										elres.SetDataFromFunction(typeof(G44_MDP_02024));
										elres.Message = "Г44. Для документа с кодом 02024 не заполнено поле «Порядковый номер листа книжки МДП»";
										elres.Component = "";
										elres.Box = Box.Box23;
										res.Add(elres);
									}
									else
									{
										string sIDOfTruck = navElement.Value;
										// The anchored pattern accepts one or two digits only. "7"
										// and "12" pass, while "123" or "1a" fail.
										if (System.Text.RegularExpressions.Regex.Match(sIDOfTruck, @"^([0-9]{1}|[0-9]{2})$").Success == false)
										{
											ELFunctionResult elres = new ELFunctionResult
											{
												GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
												IsListGoodys = ElUtils.IsListGoodys(nodes),
												TNVED = ElUtils.GetTNVED(nodes),
												CriticalLevel = ELCriticalLevel.Warning
											};
											elres.SetDataFromFunction(typeof(G44_MDP_02024));
											elres.Message = "Г44. Для документа с кодом 02024 не корректно заполнено поле «Порядковый номер листа книжки МДП»: поле должно содержать 1 или 2 арабские цифры";
											elres.Component = "";
											elres.Box = Box.Box23;
											res.Add(elres);
										}
									}

									// The holder identifier must be present; a missing or empty
									// element gives the "not filled" text.
									navElement = nodes1.Current.SelectSingleNode("./*[local-name()='TIRHolderID']");
									if (navElement == null || String.IsNullOrEmpty(navElement.Value))
									{
										ELFunctionResult elres = new ELFunctionResult
										{
											GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
											IsListGoodys = ElUtils.IsListGoodys(nodes),
											TNVED = ElUtils.GetTNVED(nodes),
											CriticalLevel = ELCriticalLevel.Warning
										};
										elres.SetDataFromFunction(typeof(G44_MDP_02024));
										elres.Message = "Г44. Для документа с кодом 02024 не заполнено поле «Идентификационный номер держателя книжки МДП»";
										elres.Component = "";
										elres.Box = Box.Box23;
										res.Add(elres);
									}
									else
									{
										string navElementValue = navElement.Value;
										// Only the length is limited here. Values of up to 18
										// characters pass, and 19 or more give a result.
										if (navElementValue.Length > 18)
										{
											ELFunctionResult elres = new ELFunctionResult
											{
												GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
												IsListGoodys = ElUtils.IsListGoodys(nodes),
												TNVED = ElUtils.GetTNVED(nodes),
												CriticalLevel = ELCriticalLevel.Warning
											};
											elres.SetDataFromFunction(typeof(G44_MDP_02024));
											elres.Message = "Г44. Для документа с кодом 02024 не корректно заполнено поле «Идентификационный номер держателя книжки МДП»: поле должно содержать 10 символов. Дата в формате YYYY-MM-DD";
											elres.Component = "";
											elres.Box = Box.Box23;
											res.Add(elres);
										}
									}
								}
								else
									if (!String.IsNullOrEmpty(sCode) && sCode == "03031")
									{
										// If 03031 checks are off, any such document is skipped
										// and the collected results are kept.
										if (!LocalFLKConfig.DT_44_017_Enabled) continue;
										// For 03031 only the document number is examined, and a
										// missing or empty value gives the "not filled" text.
										XPathNavigator navElement = nodes1.Current.SelectSingleNode("./*[local-name()='PrDocumentNumber']");
										if (navElement == null || string.IsNullOrEmpty(navElement.Value))
										{
											ELFunctionResult elres = new ELFunctionResult
											{
												GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
												IsListGoodys = ElUtils.IsListGoodys(nodes),
												TNVED = ElUtils.GetTNVED(nodes)
											};
											// 03031 findings are raised at Error level, unlike the
											// Warning level set for 02024.
											elres.CriticalLevel = ELCriticalLevel.Error;
											elres.SetDataFromFunction(typeof(G44_MDP_02024));
											elres.Message			= "Г44. Для документа с кодом 03031 не заполнено поле «Номер документа»";
											elres.Component = "";
											elres.Box = Box.Box23;
											res.Add(elres);
										}
										else
										{
											string sPrDocumentNumber = navElement.Value;
											// The pattern is not anchored, so it passes when a run
											// such as "1/123/1234/1234" appears anywhere in the
											// value. The run is 1 or 2, then three digits, four
											// digits and one or more digits, separated by slashes.
											if (System.Text.RegularExpressions.Regex.Match(sPrDocumentNumber, @"([1-2]{1}\/[0-9]{3}\/[0-9]{4}\/[0-9]{1,})").Success == false)
											{
												ELFunctionResult elres = new ELFunctionResult
												{
													GoodyNum = ElUtils.GoodyNum(nodes, "GoodsNumeric"),
													IsListGoodys = ElUtils.IsListGoodys(nodes),
													TNVED = ElUtils.GetTNVED(nodes)
												};
												elres.CriticalLevel = ELCriticalLevel.Error;
												elres.SetDataFromFunction(typeof(G44_MDP_02024));
												elres.Message = "Г44. Для документа с кодом 03031 не корректно заполнено поле «Номер документа» ( пример: 1/123/1234/1234 )";
												elres.Component = "";
												elres.Box = Box.Box23;
												res.Add(elres);
											}
										}
									}
							}
						}
					}
				}

				// Results from all items and documents are returned together, and an empty list
				// becomes null.
				if (res.Count > 0)
					return res;
			}
			return null;
		}
	}
}
