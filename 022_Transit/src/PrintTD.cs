/*
 * Builds a printable transit declaration from a TD object. A main sheet (template 4) carries the
 * declaration header and the first good. Additional sheets (template 5) carry the remaining goods,
 * three per sheet. Text that does not fit its field goes through SetTrimText: the field keeps a
 * cut head plus a page reference, and the rest goes onto one shared continuation sheet (template
 * 6). That sheet is created on the first overflow and appended after all other pages. Print runs
 * the fill passes in this order, then prints and returns the filled PrintDocument.
 */
using static BrokerDataClasses.AppData;
using static BrokerDataClasses.AppData.Properties;
using RepoLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Sector.Core;
using BrokerDataClasses;
using BrokerDataClasses.Transit;

namespace Transit
{
    public class PrintTD
    {
        /// <summary>
        /// Declaration being printed; its Goodys list must hold at least one item, because
        /// Print_TD_1 reads Goodys[0] with no count check.
        /// </summary>
        BrokerDataClasses.Transit.TD fTD;
        /// <summary>
        /// Supplies the print templates; here it is used only to load template 6 when the first
        /// continuation sheet is needed.
        /// </summary>
        Report fReport;
        PrintDocument fDocument;
        /// <summary>
        /// Continuation sheet shared by every SetTrimText call. It stays null until some field
        /// first overflows, and Print appends it to the document only if it was created.
        /// </summary>
        VisualTemplate fOborotka;
        /// <summary>
        /// Records whether fGoodHead has already been written to the continuation sheet for the
        /// current good, so overflow from several fields of one good sits under a single heading.
        /// It is reset whenever a new good starts.
        /// </summary>
        bool fGoodHeadFilled;
        string fGoodHead;

        /// <summary>
        /// Reference text appended to a cut field: SetTrimText fills {0} with a page-reference
        /// token and {1} with a page-count token. The leading space is dropped when isNeedTrim
        /// reports the first trim.
        /// </summary>
        public static string AddedText { get => " СМ. ДОП. №{0} НА {1} Л."; }
        /// <summary>
        /// Both arguments are required, and either one being null throws before any document
        /// exists. The PrintDocument created here is filled only when Print is called.
        /// </summary>
        public PrintTD(Report report, BrokerDataClasses.Transit.TD td)
        {
            if (report == null)
                throw new Exception("PrintTD: report не может быть null.");
            if (td == null)
                throw new Exception("PrintTD: gtd не может быть null.");
            this.fTD = td;
            this.fReport = report;
            this.fDocument = new PrintDocument(fReport, "Транзитная декларация");

        }

        /// <summary>
        /// Fills the main sheet. Most fields are written only when their source is non-empty or
        /// positive, so the other template slots stay blank. Long texts go through SetTrimText and
        /// may spill onto the continuation sheet under the heading for good 1.
        /// </summary>
        private void Print_TD_1()
        {
            fGoodHeadFilled = false;
            fGoodHead = "ТОВАР №1";
            String s;
            // AddTemplatePages returns the index of the added page, and every SetText below
            // targets that index.
            Int32 i = this.fDocument.AddTemplatePages(4);
            if (PrintProperty.PrintNumID)
                fDocument.SetText(i, "numID", fTD.NumID ?? "");
            if (PrintProperty.PrintGA)
            {
                // A null or blank customs office code is replaced by twelve spaces, so the date
                // and number keep their position. With Num 123 the field reads "
                // /ddMMyy/123", with the date in that six-digit form.
                if ((fTD.gA.TO == null) || (fTD.gA.TO.Trim() == ""))
                {
                    fDocument.SetText(i, "GA", String.Format("{0}/{1}/{2}", "            ", fTD.gA.Date.ToString("ddMMyy"), fTD.gA.Num));
                }
                else
                {
                    fDocument.SetText(i, "GA", String.Format("{0}/{1}/{2}", fTD.gA.TO, fTD.gA.Date.ToString("ddMMyy"), fTD.gA.Num));
                }
            }
            if (!String.IsNullOrEmpty(fTD.Regime.DirectionName))
                fDocument.SetText(i, "G1R1", fTD.Regime.DirectionName);
            // The regime code is printed in G1R2 only when DocumentCount is positive, not when the
            // code itself is present.
            if (fTD.DocumentCount > 0)
                fDocument.SetText(i, "G1R2", fTD.Regime.RegimeCode);
            if (!String.IsNullOrEmpty(fTD.Regime.Feature))
                fDocument.SetText(i, "G1R3", fTD.Regime.Feature);
            if (!String.IsNullOrEmpty(fTD.g2.StringValue))
                SetTrimText(i, "G2", fTD.g2.StringValue, "ГРАФА 2");
            if (!String.IsNullOrEmpty(fTD.gC))
                fDocument.SetText(i, "GC", fTD.gC);
            if (TDProperty.TDPrintBIN_ITN)
            {
                if (!String.IsNullOrEmpty(fTD.g2.BINCommon))
                    fDocument.SetText(i, "g2_1", fTD.g2.BINCommon);
                if (!String.IsNullOrEmpty(fTD.g2.ITNCommon))
                    fDocument.SetText(i, "g2_3", fTD.g2.ITNCommon);
            }
            if (fTD.DocumentNum > 0)
                fDocument.SetText(i, "G3R1", fTD.DocumentNum.ToString());
            if (fTD.DocumentCount > 0)
                fDocument.SetText(i, "G3R2", fTD.DocumentCount.ToString());
            if (!String.IsNullOrEmpty(fTD.g4))
                fDocument.SetText(i, "G4", fTD.g4);
            if (fTD.GoodyCount > 0)
                fDocument.SetText(i, "G5", fTD.GoodyCount.ToString());
            if (!String.IsNullOrEmpty(fTD.g6))
                fDocument.SetText(i, "G6", fTD.g6);
            if (!String.IsNullOrEmpty(fTD.g8.StringValue))
                SetTrimText(i, "G8", fTD.g8.StringValue, "ГРАФА 8");
            if (TDProperty.TDPrintBIN_ITN)
            {
                if (!String.IsNullOrEmpty(fTD.g8.BINCommon))
                    fDocument.SetText(i, "g8_1", fTD.g8.BINCommon);
                if (!String.IsNullOrEmpty(fTD.g8.ITNCommon))
                    fDocument.SetText(i, "g8_3", fTD.g8.ITNCommon);
            }
            if (!String.IsNullOrEmpty(fTD.g15.Name))
                fDocument.SetText(i, "G15", fTD.g15.Name);
            if (!String.IsNullOrEmpty(fTD.g17.Name))
                fDocument.SetText(i, "G17", fTD.g17.Name);
            // When both are filled, G17 is written twice and StringValue, written second, replaces
            // Name.
            if (!String.IsNullOrEmpty(fTD.g17.StringValue))
                fDocument.SetText(i, "G17", fTD.g17.StringValue);
            if (!String.IsNullOrEmpty(fTD.g18.StringValue))
                SetTrimText(i, "G18R1", fTD.g18.StringValue, "ГРАФА 18");
            s = fTD.g18.CountryCode;
            if (!String.IsNullOrEmpty(s))
                fDocument.SetText(i, "G18R2", s);
            if (!String.IsNullOrEmpty(fTD.g19))
                fDocument.SetText(i, "G19", fTD.g19);
            if (!String.IsNullOrEmpty(fTD.g21.StringValue))
                SetTrimText(i, "G21R1", fTD.g21.StringValue, "ГРАФА 21");
            s = fTD.g21.CountryCode;
            if (!String.IsNullOrEmpty(s))
                fDocument.SetText(i, "G21R2", s);
            if (!String.IsNullOrEmpty(fTD.g22.Currency.Code))
                fDocument.SetText(i, "G22R1", fTD.g22.Currency.Code);
            // ElCount is boxed, and its runtime type picks the branch. For decimal: regime МПО
            // prints "000". Otherwise a value over 0.1 prints g22.Count, e.g. 5 gives "5.00" with
            // the nulls setting on and "5" with it off. Values of 0.1 or less print nothing. A
            // non-empty string is printed as-is. Any other type leaves G22R2 blank.
            if (((object)fTD.g22.ElCount).GetType() == typeof(decimal))
            {
                if (fTD.Regime.RegimeCode == "МПО")
                    fDocument.SetText(i, "G22R2", "000");
                else if ((decimal)(object)fTD.g22.ElCount>0.1m)
                fDocument.SetText(i, "G22R2", fTD.g22.Count.ToString(PrintProperty.Print_G12_22_42_45_46_Nulls ? "0.00" : ""));
            }
            else
            if ((((object)fTD.g22.ElCount).GetType() == typeof(string)) && (((string)(object)(fTD.g22.ElCount)) != ""))
                fDocument.SetText(i, "G22R2", (string)(object)fTD.g22.ElCount);

            if (!String.IsNullOrEmpty(fTD.g18.TransportModeCode))
                fDocument.SetText(i, "G25R1", fTD.g18.TransportModeCode);
            // From here the first good fills the item columns of the main sheet.
            if (!String.IsNullOrEmpty(fTD.Goodys[0].g31.StringValue))
                SetTrimText(i, "G31", fTD.Goodys[0].g31.StringValue, "ГРАФА 31");
            if (fTD.Goodys[0].GoodyNum > 0)
                fDocument.SetText(i, "G32R1", fTD.Goodys[0].GoodyNum.ToString());
            if (!String.IsNullOrEmpty(fTD.Goodys[0].g33_1))
                fDocument.SetText(i, "G33R1", fTD.Goodys[0].g33_1);
            // When the setting is off, the title, code and "a"/"b" slots are explicitly written as
            // empty strings rather than skipped. Column 37 below follows the same pattern.
            if (TDProperty.TDPrint34)
            {
                fDocument.SetText(i, "G34Title", "34 Код страны происх.");
                fDocument.SetText(i, "G34", fTD.Goodys[0].G34Code);
                fDocument.SetText(i, "a", "a");
                fDocument.SetText(i, "b", "b");
            }
            else
            {
                fDocument.SetText(i, "G34Title", "");
                fDocument.SetText(i, "G34", "");
                fDocument.SetText(i, "a", "");
                fDocument.SetText(i, "b", "");
            }
            if (TDProperty.TDPrint37)
            {
                fDocument.SetText(i, "G37Title", "37 ПРОЦЕДУРА");
                // G37_1 concatenates the first two parts with no separator; the third part goes to
                // its own slot.
                fDocument.SetText(i, "G37_1", fTD.Goodys[0].g37.G37_1 + fTD.Goodys[0].g37.G37_2);
                fDocument.SetText(i, "G37_2", fTD.Goodys[0].g37.G37_3);
            }
            else
            {
                fDocument.SetText(i, "G37Title", "");
                fDocument.SetText(i, "G37_1", "");
                fDocument.SetText(i, "G37_2", "");
            }
            // Printed only when positive, using the format pattern that
            // PrintProperty.g35_38Print0_patern chooses from the value itself.
            if (fTD.Goodys[0].g35 > 0)
                fDocument.SetText(i, "G35", fTD.Goodys[0].g35.ToString(PrintProperty.g35_38Print0_patern(fTD.Goodys[0].g35)));

            if (!String.IsNullOrEmpty(fTD.Goodys[0].g40.StringValue))
                SetTrimText(i, "G40", fTD.Goodys[0].g40.StringValue, "ГРАФА 40");
            // CountValue is cast to decimal before formatting; zero leaves G41 blank.
            if (fTD.Goodys[0].g41.CountValue != 0)
                fDocument.SetText(i, "G41", ((decimal)fTD.Goodys[0].g41.CountValue).ToString());
            // For regime МПО, G42R2 gets "000" and the currency is skipped. Otherwise currency and
            // amount follow the same zero and format rules as column 22.
            if (fTD.Regime.RegimeCode == "МПО")
                fDocument.SetText(i, "G42R2", "000");
            else
            {
                if (!String.IsNullOrEmpty(fTD.Goodys[0].g42.Currency.Code))
                    fDocument.SetText(i, "G42R1", fTD.Goodys[0].g42.Currency.Code);
                if (fTD.Goodys[0].g42.Count != 0)
                    fDocument.SetText(i, "G42R2", fTD.Goodys[0].g42.Count.ToString(PrintProperty.Print_G12_22_42_45_46_Nulls ? "0.00" : ""));
            }
            // Recomputed right before StringValue is read, so the printed text matches the current
            // parts of g44. The same is done for g53 below.
            fTD.Goodys[0].g44.ReCalcStringValue();
            if (!String.IsNullOrEmpty(fTD.Goodys[0].g44.StringValue))
                SetTrimText(i, "G44R1", fTD.Goodys[0].g44.StringValue, "ГРАФА 44");
            if (!String.IsNullOrEmpty(fTD.Goodys[0].g33_di))
                fDocument.SetText(i, "G44R2", (fTD.Goodys[0].g33_di));
            if (!String.IsNullOrEmpty(fTD.g50.StringValue))
                fDocument.SetText(i, "G50R1", fTD.g50.StringValue);
            if (!String.IsNullOrEmpty(fTD.g50.PlaceInfo))
                fDocument.SetText(i, "G50R2", fTD.g50.PlaceInfo);
            // Only the first entry of g52List is printed; the Any check keeps an empty list from
            // throwing.
            if (fTD.g52List.List.Any() && !String.IsNullOrEmpty(fTD.g52List.List[0].StringValue))
                SetTrimText(i, "G52R1", fTD.g52List.List[0].StringValue, "ГРАФА 52");
            if (!String.IsNullOrEmpty(fTD.g52List.MeasureCode))
                fDocument.SetText(i, "G52R2", fTD.g52List.MeasureCode);
            fTD.g53.ReCalcStringValue();
            if (!String.IsNullOrEmpty(fTD.g53.StringValue))
                SetTrimText(i, "G53", fTD.g53.StringValue, "ГРАФА 53");
            // Each transport block is optional. R3 is "1" for a container. It is "0" when there is
            // no container but any of the five descriptive fields is filled. It stays blank when
            // the block is entirely empty.
            if (fTD.g55.Transport1 != null)
            {
                if (!String.IsNullOrEmpty(fTD.g55.Transport1.PlaceInfo))
                    fDocument.SetText(i, "G55T1R1", fTD.g55.Transport1.PlaceInfo);
                if (!String.IsNullOrEmpty(fTD.g55.Transport1.TransportInfo))
                    fDocument.SetText(i, "G55T1R2", fTD.g55.Transport1.TransportInfo);
                if (fTD.g55.Transport1.IsContainer)
                    fDocument.SetText(i, "G55T1R3", "1");
                else if (!String.IsNullOrEmpty(fTD.g55.Transport1.PlaceInfo) || !String.IsNullOrEmpty(fTD.g55.Transport1.NameObject) || !String.IsNullOrEmpty(fTD.g55.Transport1.ContainerNumber) || !String.IsNullOrEmpty(fTD.g55.Transport1.TransportInfo) || !string.IsNullOrEmpty(fTD.g55.Transport1.ReloadingPlace))
                    fDocument.SetText(i, "G55T1R3", "0");
            }
            if (fTD.g55.Transport2 != null)
            {
                if (!String.IsNullOrEmpty(fTD.g55.Transport2.PlaceInfo))
                    fDocument.SetText(i, "G55T2R1", fTD.g55.Transport2.PlaceInfo);
                if (!String.IsNullOrEmpty(fTD.g55.Transport2.TransportInfo))
                    fDocument.SetText(i, "G55T2R2", fTD.g55.Transport2.TransportInfo);
                if (fTD.g55.Transport2.IsContainer)
                    fDocument.SetText(i, "G55T2R3", "1");
                else if (!String.IsNullOrEmpty(fTD.g55.Transport2.PlaceInfo) || !String.IsNullOrEmpty(fTD.g55.Transport2.NameObject) || !String.IsNullOrEmpty(fTD.g55.Transport2.ContainerNumber) || !String.IsNullOrEmpty(fTD.g55.Transport2.TransportInfo) || !string.IsNullOrEmpty(fTD.g55.Transport2.ReloadingPlace))
                    fDocument.SetText(i, "G55T2R3", "0");
            }
        }
        /// <summary>
        /// Prints goods from the second one onward on additional sheets of template 5, three goods
        /// per sheet in slots whose variable names start with I, II and III. With five goods, i
        /// runs 1 to 4: goods 2 to 4 fill one sheet, and good 5 opens a second sheet in its first
        /// slot.
        /// </summary>
        private void Print_TD_2() 
        {
            // pNum counts sheets including the main one, so the first additional sheet is numbered
            // 2. pTempNum holds the page index of the current additional sheet and is assigned at
            // i == 1, before any slot uses it.
            Int32 pNum = 1, pTempNum=-1;
            for (Int32 i = 1; i < fTD.Goodys.Count; i++)
            {

                fGoodHeadFilled = false;
                // Heading used for overflow entries of this good; i is zero-based, so index 1 is
                // good 2.
                fGoodHead = "ТОВАР №" + (i + 1).ToString();
            
                // i == 1 is already covered by i % 3 == 1, so a new sheet opens at i = 1, 4, 7 and
                // so on.
                if ((i % 3 == 1) || (i == 1))
                {
                    pNum++;
                    pTempNum = fDocument.AddTemplatePages(5);
                    if (PrintProperty.PrintNumID)
                        fDocument.SetText(pTempNum, "numID", fTD.NumID ?? "");
                    // The sheet header repeats main-sheet data, with some differences. GA is
                    // printed only when gA.StringValue is non-empty. G1R1 gets the regime code. G2
                    // and G8 are written whole, without SetTrimText.
                    if (PrintProperty.PrintGA)
                    {
                        if (!String.IsNullOrEmpty(fTD.gA.StringValue))
                        {
                            if ((fTD.gA.TO == null) || (fTD.gA.TO.Trim() == ""))
                                fDocument.SetText(pTempNum, "GA", String.Format("{0}/{1}/{2}", "            ", fTD.gA.Date.ToString("ddMMyy"), fTD.gA.Num));
                            else
                                fDocument.SetText(pTempNum, "GA", String.Format("{0}/{1}/{2}", fTD.gA.TO, fTD.gA.Date.ToString("ddMMyy"), fTD.gA.Num));
                        }
                    }
                    if (fTD.DocumentCount > 0)
                        fDocument.SetText(pTempNum, "G1R1", fTD.Regime.RegimeCode);
                    if (!String.IsNullOrEmpty(fTD.Regime.Feature))
                        fDocument.SetText(pTempNum, "G1R3", fTD.Regime.Feature);
                    if (!String.IsNullOrEmpty(fTD.g2.StringValue))
                        fDocument.SetText(pTempNum, "G2", fTD.g2.StringValue);
                    // Always written, since every additional sheet has a number.
                    fDocument.SetText(pTempNum, "G3R1", pNum.ToString());
                    if (fTD.DocumentCount > 0)
                        fDocument.SetText(pTempNum, "G3R2", fTD.DocumentCount.ToString());
                    if (!String.IsNullOrEmpty(fTD.g8.StringValue))
                        fDocument.SetText(pTempNum, "G8", fTD.g8.StringValue);
                }
                // i % 3 picks the slot: 1 is the first slot, 2 the second, and 0 the third, which
                // ends the sheet. For example, i = 3 fills the third slot of the first additional
                // sheet.
                switch (i % 3)
                {
                    // First slot. It carries the same fields as the main sheet's good, except that
                    // column 42 has no МПО override. Overflow entries are prefixed with the good
                    // heading so the continuation sheet names the good they belong to.
                    case 1:
                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g31.StringValue))
                            SetTrimText(pTempNum, "IG31", fTD.Goodys[i].g31.StringValue, fGoodHead + " ГРАФА 31");
                        if (fTD.Goodys[i].GoodyNum > 0)
                            fDocument.SetText(pTempNum, "IG32R1", fTD.Goodys[i].GoodyNum.ToString());
                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g33_1))
                            fDocument.SetText(pTempNum, "IG33R1", fTD.Goodys[i].g33_1);

                        if (TDProperty.TDPrint34)
                        {
                            fDocument.SetText(pTempNum, "g34Title1", "34 Код страны происх.");
                            fDocument.SetText(pTempNum, "g34_1", fTD.Goodys[i].G34Code);
                            fDocument.SetText(pTempNum, "g34a1", "a");
                            fDocument.SetText(pTempNum, "g34b1", "b");
                        }
                        else
                        {
                            fDocument.SetText(pTempNum, "g34Title1", "");
                            fDocument.SetText(pTempNum, "g34_1", "");
                            fDocument.SetText(pTempNum, "g34a1", "");
                            fDocument.SetText(pTempNum, "g34b1", "");
                        }
                        if (TDProperty.TDPrint37)
                        {
                            fDocument.SetText(pTempNum, "g37Title1", "37 ПРОЦЕДУРА");
                            fDocument.SetText(pTempNum, "G37_1_1", fTD.Goodys[i].g37.G37_1 + fTD.Goodys[i].g37.G37_2);
                            fDocument.SetText(pTempNum, "G37_1_2", fTD.Goodys[i].g37.G37_3);
                        }
                        else
                        {
                            fDocument.SetText(pTempNum, "g37Title1", "");
                            fDocument.SetText(pTempNum, "G37_1_1", "");
                            fDocument.SetText(pTempNum, "G37_1_2", "");
                        }
                        if (fTD.Goodys[i].g35 > 0)
                            fDocument.SetText(pTempNum, "IG35", fTD.Goodys[i].g35.ToString(PrintProperty.g35_38Print0_patern(fTD.Goodys[i].g35)));

                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g40.StringValue))
                            SetTrimText(pTempNum, "IG40", fTD.Goodys[i].g40.StringValue, fGoodHead + " ГРАФА 40");

                        if (fTD.Goodys[i].g41.CountValue != 0)
                            fDocument.SetText(pTempNum, "IG41", ((decimal)fTD.Goodys[i].g41.CountValue).ToString());

                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g42.Currency.Code))
                            fDocument.SetText(pTempNum, "IG42R1", fTD.Goodys[i].g42.Currency.Code);
                        if (fTD.Goodys[i].g42.Count != 0)
                            fDocument.SetText(pTempNum, "IG42R2", fTD.Goodys[i].g42.Count.ToString(PrintProperty.Print_G12_22_42_45_46_Nulls ? "0.00" : ""));

                        fTD.Goodys[i].g44.ReCalcStringValue();
                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g44.StringValue))
                            SetTrimText(pTempNum, "IG44R1", fTD.Goodys[i].g44.StringValue, fGoodHead + " ГРАФА 44");

                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g33_di))
                            fDocument.SetText(pTempNum, "IG44R2", (fTD.Goodys[i].g33_di));

                        break;
                    // Second slot, with the same fields and rules as the first; names use the II
                    // prefix or the suffix 2.
                    case 2:
                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g31.StringValue))
                            SetTrimText(pTempNum, "IIG31", fTD.Goodys[i].g31.StringValue, fGoodHead + " ГРАФА 31");
                        if (fTD.Goodys[i].GoodyNum > 0)
                            fDocument.SetText(pTempNum, "IIG32R1", fTD.Goodys[i].GoodyNum.ToString());
                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g33_1))
                            fDocument.SetText(pTempNum, "IIG33R1", fTD.Goodys[i].g33_1);
                        if (TDProperty.TDPrint34)
                        {
                            fDocument.SetText(pTempNum, "g34Title2", "34 Код страны происх.");
                            fDocument.SetText(pTempNum, "G34_2", fTD.Goodys[i].G34Code);
                            fDocument.SetText(pTempNum, "g34a2", "a");
                            fDocument.SetText(pTempNum, "g34b2", "b");
                        }
                        else
                        {
                            fDocument.SetText(pTempNum, "g34Title2", "");
                            fDocument.SetText(pTempNum, "G34_2", "");
                            fDocument.SetText(pTempNum, "g34a2", "");
                            fDocument.SetText(pTempNum, "g34b2", "");
                        }
                        if (TDProperty.TDPrint37)
                        {
                            fDocument.SetText(pTempNum, "g37Title2", "37 ПРОЦЕДУРА");
                            fDocument.SetText(pTempNum, "G37_2_1", fTD.Goodys[i].g37.G37_1 + fTD.Goodys[i].g37.G37_2);
                            fDocument.SetText(pTempNum, "G37_2_2", fTD.Goodys[i].g37.G37_3);
                        }
                        else
                        {
                            fDocument.SetText(pTempNum, "g37Title2", "");
                            fDocument.SetText(pTempNum, "G37_2_1", "");
                            fDocument.SetText(pTempNum, "G37_2_2", "");
                        }
                        if (fTD.Goodys[i].g35 > 0)
                            fDocument.SetText(pTempNum, "IIG35", fTD.Goodys[i].g35.ToString(PrintProperty.g35_38Print0_patern(fTD.Goodys[i].g35)));

                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g40.StringValue))
                            SetTrimText(pTempNum, "IIG40", fTD.Goodys[i].g40.StringValue, fGoodHead + " ГРАФА 40");

                        if (fTD.Goodys[i].g41.CountValue != 0)
                            fDocument.SetText(pTempNum, "IIG41", ((decimal)fTD.Goodys[i].g41.CountValue).ToString());

                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g42.Currency.Code))
                            fDocument.SetText(pTempNum, "IIG42R1", fTD.Goodys[i].g42.Currency.Code);
                        if (fTD.Goodys[i].g42.Count != 0)
                            fDocument.SetText(pTempNum, "IIG42R2", fTD.Goodys[i].g42.Count.ToString(PrintProperty.Print_G12_22_42_45_46_Nulls ? "0.00" : ""));



                        // g44 is recomputed before reading, as for every other good.
                        fTD.Goodys[i].g44.ReCalcStringValue();
                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g44.StringValue))
                            SetTrimText(pTempNum, "IIG44R1", fTD.Goodys[i].g44.StringValue, fGoodHead + " ГРАФА 44");

                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g33_di))
                            fDocument.SetText(pTempNum, "IIG44R2", (fTD.Goodys[i].g33_di));

                        break;
                    // Third slot, with the same fields and rules; names use the III prefix or the
                    // suffix 3. The next index opens a new sheet.
                    case 0:
                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g31.StringValue))
                            SetTrimText(pTempNum, "IIIG31", fTD.Goodys[i].g31.StringValue, fGoodHead + " ГРАФА 31");
                        if (fTD.Goodys[i].GoodyNum > 0)
                            fDocument.SetText(pTempNum, "IIIG32R1", fTD.Goodys[i].GoodyNum.ToString());
                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g33_1))
                            fDocument.SetText(pTempNum, "IIIG33R1", fTD.Goodys[i].g33_1);
                        if (TDProperty.TDPrint34)
                        {
                            fDocument.SetText(pTempNum, "g34Title3", "34 Код страны происх.");
                            fDocument.SetText(pTempNum, "G34_3", fTD.Goodys[i].G34Code);
                            fDocument.SetText(pTempNum, "g34a3", "a");
                            fDocument.SetText(pTempNum, "g34b3", "b");
                        }
                        else
                        {
                            fDocument.SetText(pTempNum, "g34Title3", "");
                            fDocument.SetText(pTempNum, "G34_3", "");
                            fDocument.SetText(pTempNum, "g34a3", "");
                            fDocument.SetText(pTempNum, "g34b3", "");
                        }
                        if (TDProperty.TDPrint37)
                        {
                            fDocument.SetText(pTempNum, "g37Title3", "37 ПРОЦЕДУРА");
                            fDocument.SetText(pTempNum, "G37_3_1", fTD.Goodys[i].g37.G37_1 + fTD.Goodys[i].g37.G37_2);
                            fDocument.SetText(pTempNum, "G37_3_2", fTD.Goodys[i].g37.G37_3);
                        }
                        else
                        {
                            fDocument.SetText(pTempNum, "g37Title3", "");
                            fDocument.SetText(pTempNum, "G37_3_1", "");
                            fDocument.SetText(pTempNum, "G37_3_2", "");
                        }
                        if (fTD.Goodys[i].g35 > 0)
                            fDocument.SetText(pTempNum, "IIIG35", fTD.Goodys[i].g35.ToString(PrintProperty.g35_38Print0_patern(fTD.Goodys[i].g35)));

                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g40.StringValue))
                            SetTrimText(pTempNum, "IIIG40", fTD.Goodys[i].g40.StringValue, fGoodHead + " ГРАФА 40");

                        if (fTD.Goodys[i].g41.CountValue != 0)
                            fDocument.SetText(pTempNum, "IIIG41", ((decimal)fTD.Goodys[i].g41.CountValue).ToString());

                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g42.Currency.Code))
                            fDocument.SetText(pTempNum, "IIIG42R1", fTD.Goodys[i].g42.Currency.Code);
                        if (fTD.Goodys[i].g42.Count != 0)
                            fDocument.SetText(pTempNum, "IIIG42R2", fTD.Goodys[i].g42.Count.ToString(PrintProperty.Print_G12_22_42_45_46_Nulls ? "0.00" : ""));

                        fTD.Goodys[i].g44.ReCalcStringValue();
                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g44.StringValue))
                            SetTrimText(pTempNum, "IIIG44R1", fTD.Goodys[i].g44.StringValue, fGoodHead + " ГРАФА 44");

                        if (!String.IsNullOrEmpty(fTD.Goodys[i].g33_di))
                            fDocument.SetText(pTempNum, "IIIG44R2", (fTD.Goodys[i].g33_di));
                        break;
                }
            }
        }

        /// <summary>
        /// Public entry point. Both fill passes must run first, because they are what add entries
        /// to the continuation sheet. Appending that sheet afterwards places it after every main
        /// and additional page. The same document is then printed and returned.
        /// </summary>
        public PrintDocument Print()
        {
            this.Print_TD_1();
            this.Print_TD_2();
            if (fOborotka != null)
                fDocument.VisualTemplates.Add(fOborotka);
            fDocument.Print();
            return this.fDocument;
        }
        
        /// <summary>
        /// Writes value into variable varName on page visualTemplateID. The page's template decides
        /// whether the text fits. If it does not, the page keeps the part before trimIndex followed
        /// by the reference text, and the rest moves to the continuation sheet with dopPrefix as
        /// its label.
        /// </summary>
        void SetTrimText(int visualTemplateID, string varName, string value, string dopPrefix ="")
        {
            PrintTemplate pTemplate = fDocument.GetVisualTemplate(visualTemplateID).PrintTemplate;
            int trimIndex = 0;
            bool isFirstTrim;
            // The template receives AddedText so it can leave room for the reference when it sets
            // trimIndex. isFirstTrim selects the reference form without the leading space.
            if (pTemplate.isNeedTrim(varName, value, ref trimIndex, out isFirstTrim, AddedText))
            {
                string rem;
                string lastTrimText = isFirstTrim ? AddedText.Substring(1) : AddedText;
                // There are three cases. A trimIndex of 0 with a non-empty value keeps nothing on
                // the page and makes the whole value the remainder. A trimIndex inside the value
                // cuts it there. A trimIndex at or past the end means the whole value is written
                // unchanged. Example: "ABCDEFGH" with trimIndex 5 leaves "ABCDE" plus the
                // reference on the page and "FGH" as the remainder.
                if (trimIndex == 0 && value.Length > 0)
                {
                    fDocument.SetText(visualTemplateID, varName, lastTrimText);
                    rem = value;
                }
                else if (trimIndex < value.Length)
                {
                    fDocument.SetText(visualTemplateID, varName, value.Substring(0, trimIndex) + lastTrimText);
                    rem = value.Substring(trimIndex);
                }
                else
                {
                    fDocument.SetText(visualTemplateID, varName, value);
                    return;
                }
                // Strips leading separators from the remainder. Each pass removes a CR/LF pair,
                // then a single CR, LF or space, and the loop stops at the first other character.
                // So "\r\n  FGH" becomes "FGH".
                while (rem.Length > 0)
                {
                    bool isFndSep = false;
                    if (rem.StartsWith("\r\n") || rem.StartsWith("\n\r"))
                    {
                        isFndSep = true;
                        rem = rem.Remove(0, 2);
                    }
                    if (rem.Length > 0 && (rem.StartsWith("\r") || rem.StartsWith("\n") || rem.StartsWith(" ")))
                    {
                        rem = rem.Remove(0, 1);
                        isFndSep = true;
                    }
                    if (!isFndSep)
                        break;
                }
                // If only whitespace remained, nothing goes to the continuation sheet and the
                // field keeps the text written above.
                if (string.IsNullOrWhiteSpace(rem))
                    return;
                // Created on the first real overflow from template 6 and set to 12 point, keeping
                // the template's other font settings. Later overflows append to this same sheet.
                if (fOborotka == null)
                {
                    fOborotka = new VisualTemplate(fReport.GetTemplate(6));

                    fOborotka.SetFont(fOborotka.FontFamaly, 12d, fOborotka.FontStrech, fOborotka.FontStyle, fOborotka.FontWeight);

                }
                if (PrintProperty.PrintNumID)
                    fOborotka.SetText("numID", fTD.NumID ?? "");
                // The good heading is added once per good, ahead of its first overflow entry.
                if (!fGoodHeadFilled)
                {
                    fOborotka.AddText(fGoodHead);
                    fGoodHeadFilled = true;
                }
                
                // For column 40 fields the whole value is copied to the continuation sheet, and
                // the page field shows only the reference. Other fields copy only the remainder
                // and keep their cut head on the page.
                if (varName == "G40" || varName == "IG40" || varName == "IIG40" || varName == "IIIG40")
                {
                    Guid locNum1 = fOborotka.AddText(dopPrefix + " - " + value);
                    // AddText returns a Guid for the added block. The Guid is embedded in a
                    // #REFLOCALNUM:...# token both in the continuation sheet's "Head" and in {0}
                    // of the field's reference, while {1} gets #LOCALPAGECOUNT#. "Head" is
                    // rewritten on every overflow, so it always refers to the latest block.
                    fOborotka.SetText("Head", "стр #REFLOCALNUM:" + locNum1.ToString() + "# из #LOCALPAGECOUNT#");
                    fDocument.SetText(visualTemplateID, varName, string.Format(lastTrimText, "#REFLOCALNUM:" + locNum1.ToString() + "#", "#LOCALPAGECOUNT#"));
                }
                else
                {
                    Guid locNum = fOborotka.AddText(dopPrefix + " - " + rem);
                    fOborotka.SetText("Head", "стр #REFLOCALNUM:" + locNum.ToString() + "# из #LOCALPAGECOUNT#");
                    fDocument.SetText(visualTemplateID, varName, value.Substring(0, trimIndex) + string.Format(lastTrimText, "#REFLOCALNUM:" + locNum.ToString() + "#", "#LOCALPAGECOUNT#"));
                }
            }
            else {
                // The text fits, so it is written unchanged.
                fDocument.SetText(visualTemplateID, varName, value);
            }
        }
    }
}
