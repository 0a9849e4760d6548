/*
 * Checks the TNVED code of every goods item in a TIR carnet document rooted at CUTIR_Carnet. Exec
 * walks each TIRShipment in order, numbering shipments from 1, and within each one visits every
 * TIRGoods element. A missing or empty code, or a code whose length is not 6, 8 or 10, yields an
 * error whose message names the shipment and goods numbers. Unlike the ESADout checks, it has no
 * configuration switch and runs whenever it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;
using Sector.Core;
using BrokerDataClasses.Spr;
using Core;
using System.Xml.XPath;

namespace ELFunctions.MDP
{
    [ELFunctionAttribute]
    public static class Tnved
    {
        public static ELFunctionsID ID
        {
            get
            {
                return ELFunctionsID.MDP_Tnved;
            }
        }

        public static string Code
        {
            get
            {
                return "MDPG33";
            }
        }        

        public static string Content
        {
            get
            {                
                return @"Проверка кода ТНВЭД";
            }
        }

        public static string Message
        {
            get
            {                
                return @"Возможные сообщения:
Товарная партия №{0} товар №{1}: Не заполнен код ТНВЭД
Товарная партия №{0} товар №{1}: Не правильно заполнен код ТНВЭД";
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
            get { return ""; }
        }

        public static List<ELFunctionResult> Exec(XPathDocument doc)
        {
            List<ELFunctionResult> errs = new List<ELFunctionResult>();

            XPathNodeIterator itirShipments = doc.CreateNavigator().Select("/*[local-name()='CUTIR_Carnet']/*[local-name()='TIRShipment']");
            // The shipment number is positional, counted by the loop, while the goods number is
            // read from the document itself.
            int itirShipmNum = 0;
            if (itirShipments != null)
            {
                while (itirShipments.MoveNext())
                {
                    itirShipmNum++;

                    XPathNodeIterator itirGoods = itirShipments.Current.Select("./*[local-name()='TIRGoods']");
                    if (itirGoods != null)
                    {
                        while (itirGoods.MoveNext())
                        {
                            // goodsNum stays 0 when GoodsNumeric is absent, blank or not an
                            // integer, and the message then shows товар №0.
                            int goodsNum = 0;
                            XPathNavigator gnNode = itirGoods.Current.SelectSingleNode("./*[local-name()='GoodsNumeric']");
                            if (gnNode != null && gnNode.Value != null && gnNode.Value.Trim() != "")
                                Int32.TryParse(gnNode.Value, out goodsNum);

                            XPathNavigator ig = itirGoods.Current.SelectSingleNode("./*[local-name()='GoodsTNVEDCode']");
                            string tnved = "";
                            if (ig != null && ig.Value != null) tnved = ig.Value;                            

                            string errText = null;
                            // Only an exactly empty string counts as unfilled. A value made of
                            // spaces has a nonzero length and falls through to the length check
                            // instead.
                            if (tnved == "")
                                errText = String.Format("Товарная партия №{0} товар №{1}: Не заполнен код ТНВЭД", itirShipmNum, goodsNum);
                            else
                            { 
                                // Only the length is tested, not the characters. Example: 870323
                                // and 8703231940 pass, while 8703, or 87032319 followed by a space
                                // (9 characters), is reported.
                                if (tnved.Length != 6 && tnved.Length != 8 && tnved.Length != 10)
                                    errText = String.Format("Товарная партия №{0} товар №{1}: Не правильно заполнен код ТНВЭД", itirShipmNum, goodsNum);                                
                            }
                            
                            if(errText != null)
                            {
                                ELFunctionResult funcRes = new ELFunctionResult();
                                // No Box is set on these results; the message text carries the
                                // position instead.
                                funcRes.SetDataFromFunction(typeof(Tnved));
                                funcRes.Component = "";
                                funcRes.Message = errText;
                                errs.Add(funcRes);
                            }
                        }
                    }
                }
            }

            if (errs.Count > 0)
                return errs;

            return null;
        }

    }    
}
