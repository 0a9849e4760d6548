/*
 * Holds an ordered list of visual templates built from a Report's print templates, each with its
 * own rendered pages, and numbers those pages two ways: globally across the whole document and
 * locally per print template. Callers add templates with AddTemplatePages and then address each
 * one by the returned list index to set text, add text, or shift text blocks and lines. Adding or
 * removing templates, AddText and OffsetTextBlock all recompute the numbering. ReplaceSysTags then
 * walks every TextBlock on every page and substitutes #...# tags with page numbers, page counts,
 * the number of the page holding a referenced added text, or ExampleTitle. The static members at
 * the end load, save, find, reparent, place and measure WPF elements for a template designer.
 */
using Core;
using Microsoft.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;

namespace RepoLibrary
{
    public class PrintDocument
    {
        /// <summary>
        /// The list index of each item is the visual template ID used by every other method here,
        /// so removing an item shifts the IDs of all later ones.
        /// </summary>
        BindingList<VisualTemplate> fVisualTemplates;
        public PrintDocument(Report report, string documentName)
        {
            Report = report;
            DocumentName = documentName;
            fVisualTemplates = new BindingList<VisualTemplate>();
            // Subscribed before any item is added, so each AddTemplatePages call renumbers the
            // pages through the handler.
            fVisualTemplates.ListChanged += fVisualTemplates_ListChanged;
            SetFont(new FontFamily("Arial"), 10, FontStretches.Normal, FontStyles.Normal, FontWeights.Normal);
            // Starts empty rather than null because the ExampleTitle tag inserts this value with
            // string.Insert, which throws on null.
            ExampleTitle = "";
        }

        void fVisualTemplates_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only additions and deletions renumber the pages. Item-changed and reset
            // notifications, which BindingList raises on Clear, leave the page numbers as they
            // are.
            if(e.ListChangedType==ListChangedType.ItemAdded||
                e.ListChangedType==ListChangedType.ItemDeleted)
            {
                RecalcPageNums();
            }
        }

        public string DocumentName { get; set; }

        public Report Report { get; private set; }

        public string ExampleTitle { get; set; }

        public FontFamily FontFamaly { get; private set; }
        public FontStyle FontStyle { get; private set; }
        public FontWeight FontWeight { get; private set; }
        public FontStretch FontStrech { get; private set; }
        public double FontSize { get; private set; }

        public BindingList<VisualTemplate> VisualTemplates
        {
            get { return fVisualTemplates; }
        }
        public void SetFont(FontFamily fontFamaly,
            double fontSize,
            FontStretch fontStrech,
            FontStyle fontStyle,
            FontWeight fontWeight)
        {
            // Stores the font as the default for templates added later, which AddTemplatePages
            // applies, and pushes it to every template already in the list.
            FontFamaly = fontFamaly;
            FontSize = fontSize;
            FontStrech = fontStrech;
            FontStyle = fontStyle;
            FontWeight = fontWeight;
            foreach(VisualTemplate vt in fVisualTemplates)
            {
                vt.SetFont(FontFamaly, FontSize, FontStrech,FontStyle,FontWeight);
            }
        }

        public int AddTemplatePages(int templateID)
        {
            PrintTemplate template = Report.GetTemplate(templateID);
            // An unknown ID throws instead of adding an empty template.
            if (template == null)
                throw new Exception("PrintDocument.AddTemplatePages вызвал исключение: не найден шаблон с ИД = " + templateID.ToString());
            return AddTemplatePages(template);
        }
        public int AddTemplatePages(PrintTemplate template,bool isAlbumOrientation = false)
        {
            VisualTemplate vt = new VisualTemplate(template) { IsAlbumOrientation= isAlbumOrientation};
            vt.SetFont(FontFamaly, FontSize, FontStrech, FontStyle, FontWeight);
            fVisualTemplates.Add(vt);
            // The returned index is the visualTemplateID that SetText, GetLine, AddText and the
            // other accessors expect. The Add above raises ListChanged, so the page numbers are
            // already recomputed here.
            return fVisualTemplates.Count - 1;
        }
        public VisualTemplate GetVisualTemplate(int visualTemplateID)
        {
            // IDs are list positions: anything below zero, or at or past Count, throws, so callers
            // never get null back.
            if (visualTemplateID>=0)
            {
                if (visualTemplateID < fVisualTemplates.Count)
                {
                    return fVisualTemplates[visualTemplateID];
                }
            }
            throw new Exception("PrintDocument.GetVisualTemplate вызвал исключение: не найден шаблон с ИД = " + visualTemplateID.ToString());
        }
        public void SetText(int visualTemplateID, string varName, string text)
        {
            VisualTemplate vt = GetVisualTemplate(visualTemplateID);
            vt.SetText(varName, text);
            
        }
        public TableLineStruct GetLine(int visualTemplateID, string aName)
        {
            return GetVisualTemplate(visualTemplateID).GetLine(aName);
        }
        public TableFieldStruct GetText(int visualTemplateID, string aName)
        {
            return GetVisualTemplate(visualTemplateID).GetText(aName);
        }
        public Guid AddText(int visualTemplateID,string text)
        {
            VisualTemplate vt = GetVisualTemplate(visualTemplateID);
            Guid aID = vt.AddText(text);
            // AddText may spill onto new pages, so the numbering is recomputed explicitly; the
            // list itself is unchanged, so ListChanged would not fire.
            RecalcPageNums();
            return aID;
        }

        public double OffsetTextBlock(int template, int page, TextBlock original, double aTop, TextBlock control, ref string remainder)
        {
            // The original block's InkCanvas left is kept as the x position, and the template is
            // told whether control is a different element from original. remainder carries text
            // back to the caller. Renumbering follows because the offset can change the pages.
            double res = GetVisualTemplate(template).OffsetTextBlock(page, InkCanvas.GetLeft(original), aTop, control, original!=control, ref remainder);
            RecalcPageNums();
            return res;
        }
        public void OffsetLine(int template, int page, double height, Line original, double aTop, Line control)
        {
            // Unlike OffsetTextBlock, this does not renumber the pages afterwards.
            GetVisualTemplate(template).OffsetLine(page, aTop, height, control, original != control);
        }
        /// <summary>
        /// Returns the first page holding the added text, or null if no page has it; callers in
        /// ReplaceSysTags insert an empty string when it is null.
        /// </summary>
        public VisualPage GetPageByAddedTextID(Guid textAddedID)
        {
            // Templates and pages are scanned in document order, so if the same ID sat on several
            // pages the earliest one would be returned.
            for (int i = 0; i < fVisualTemplates.Count; i++)
            {
                for (int j = 0; j < fVisualTemplates[i].Pages.Count; j++)
                {
                    if (fVisualTemplates[i].Pages[j].GetTextAddedByID(textAddedID) != null)
                    {
                        return fVisualTemplates[i].Pages[j];
                    }
                }
            }
            return null;
        }
       
        public List<InkCanvas> GetAllVisualPages()
        {
            // Pages come out in the same order as their global numbers, and the VisualPage
            // instances are added directly as InkCanvas.
            List<InkCanvas> res = new List<InkCanvas>();
            for (int i = 0; i < fVisualTemplates.Count; i++)
            {
                for (int j = 0; j < fVisualTemplates[i].Pages.Count; j++)
                {
                    res.Add(fVisualTemplates[i].Pages[j]);
                }
            }
            return res;
        }
        public void RecalcPageNums()
        {
            // First pass: numbers every page 1..N in list order and collects each distinct print
            // template ID once, in first-seen order. Example: items A with 2 pages, B with 1 and A
            // with 3 get global numbers 1-2, 3 and 4-6.
            int globalCount = 1;
            List<int> templateIDs = new List<int>();
            for (int i = 0; i < fVisualTemplates.Count; i++)
            {
                if (fVisualTemplates[i].PrintTemplate != null&& !templateIDs.Contains(fVisualTemplates[i].PrintTemplate.ID))
                {
                    templateIDs.Add(fVisualTemplates[i].PrintTemplate.ID);
                }
                for (int j = 0; j < fVisualTemplates[i].Pages.Count; j++)
                {
                    fVisualTemplates[i].Pages[j].GlobalNum = globalCount;
                    globalCount++;
                }
            }
            // Second pass: local numbers run on across all items sharing a print template, so in
            // the example A's five pages get 1-5 and B's page gets 1. Items with no PrintTemplate
            // keep whatever LocalNum they had.
            foreach(int templateID in templateIDs)
            {
                int localCount = 1;
                for (int i = 0; i < fVisualTemplates.Count; i++)
                {
                    if (fVisualTemplates[i].PrintTemplate != null&&
                        fVisualTemplates[i].PrintTemplate.ID == templateID)
                    {
                        for (int j = 0; j < fVisualTemplates[i].Pages.Count; j++)
                        {
                            fVisualTemplates[i].Pages[j].LocalNum = localCount;
                            localCount++;
                        }
                    }
                }
            }
        }
        public int GetGlobalPageCount()
        {
            int globalCount = 0;
            // Counts pages one by one, so after RecalcPageNums the result equals the highest
            // GlobalNum.
            for (int i = 0; i < fVisualTemplates.Count; i++)
            {

                for (int j = 0; j < fVisualTemplates[i].Pages.Count; j++)
                {
                    globalCount++;
                }
            }
            return globalCount;
        }
        public int GetLocalPageCount(int templateID)
        {
            int localCount = 0;
            // Totals the pages of every item built from the given print template, which matches
            // the last LocalNum handed out for it. An unknown ID gives 0.
            for (int i = 0; i < fVisualTemplates.Count; i++)
            {
                if (fVisualTemplates[i].PrintTemplate!=null&&
                    fVisualTemplates[i].PrintTemplate.ID==templateID)
                {
                    for (int j = 0; j < fVisualTemplates[i].Pages.Count; j++)
                    {
                        localCount++;
                    }
                }
            }
            return localCount;
        }
        public void ReplaceSysTags(bool isThirdPrintAdd=false, bool SkipThd = true)
        {
            for (int i = 0; i < fVisualTemplates.Count; i++)
            {
                for (int j = 0; j < fVisualTemplates[i].Pages.Count; j++)
                {
                    for (int k = 0; k < fVisualTemplates[i].Pages[j].Children.Count; k++)
                    {
                        if (fVisualTemplates[i].Pages[j].Children[k] is TextBlock)
                        {
                            TextBlock tb = (TextBlock)fVisualTemplates[i].Pages[j].Children[k];
                            string initial = tb.Text;
                            // tb.Text loses its tags once they are replaced, so a text whose
                            // source PrintText holds #EXAMPLETITLE# is rebuilt from that source.
                            // This lets a later call pick up a changed ExampleTitle; other texts
                            // keep the values from the first call.
                            if (tb.Tag!=null&&tb.Tag is PrintText)
                            {
                                string txt = ((PrintText)tb.Tag).Text;
                                if(txt!=null)
                                {
                                    if(txt.Contains("#EXAMPLETITLE#"))
                                    {
                                        initial = txt;
                                    }
                                }
                            }
                            // The numIDDTMain block is rewritten only when SkipThd is false, and
                            // Print passes true. On the first visit, when its text starts with a
                            // space, every space is stripped and the result is cached in Tag.
                            // Later visits rebuild from that cached Tag, so the optional prefix
                            // added when isThirdPrintAdd is true never stacks on earlier output.
                            if (!SkipThd && tb.Name == "numIDDTMain")
                            {
                                if (tb.Text.StartsWith(" ") || (tb.Tag is string && !string.IsNullOrEmpty((string)tb.Tag)))
                                {
                                    if ((tb.Tag is string && !string.IsNullOrEmpty((string)tb.Tag)) == true)
                                    {
                                        initial = (isThirdPrintAdd ? "*ДТ содержит товары изъятия   " : "") + (string)tb.Tag;
                                    }
                                    else if (tb.Text.StartsWith(" "))
                                    {
                                        tb.Tag = tb.Text.Replace(" ", "");
                                        initial = (isThirdPrintAdd ? "*ДТ содержит товары изъятия   " : "") + (string)tb.Tag;
                                    }
                                }
                            }
                            // Resolves the tags for this page; its own template supplies the print
                            // template ID for the local count.
                            tb.Text = ReplaceSysTags(initial, fVisualTemplates[i].Pages[j], fVisualTemplates[i]);
                        }
                    }
                }
            }
        }
        public string ReplaceSysTags(string inputString,VisualPage page,VisualTemplate template)
        {
            int firstIndex = -1;
            int secondIndex = -1;
            // Scans for pairs of '#': the first '#' opens a candidate, the next one closes it, and
            // the enclosed text including both '#' is classified, ignoring case. Example: with
            // LocalNum 2 and five pages for the template, "Page #localpagenum# of
            // #LOCALPAGECOUNT#" becomes "Page 2 of 5".
            for (int i = 0; i < inputString.Length; i++)
            {
                if (inputString[i] == '#')
                {
                    if (firstIndex == -1)
                    {
                        firstIndex = i;
                        continue;
                    }
                    if (firstIndex > -1)
                    {
                        secondIndex = i;
                    }

                    string sysTagStr = inputString.Substring(firstIndex, secondIndex - firstIndex + 1);
                    SysTagType sysTagType = DetectSysTagType(sysTagStr);
                    if (sysTagType == SysTagType.None)
                    {
                        // An unrecognised pair is dropped, and scanning resumes just after its
                        // opening '#' so that its closing '#' can open the next candidate. In
                        // "#x#GLOBALPAGENUM#" the pair "#x#" is skipped and "#GLOBALPAGENUM#" is
                        // then found.
                        i = firstIndex + 1;
                        firstIndex = -1;
                        continue;
                    }

                    switch (sysTagType)
                    {
                        case SysTagType.GlobalPageCount:
                            {
                                // Each case cuts the tag out, inserts its value at the same
                                // position and passes the whole rewritten string to a recursive
                                // call. That call resolves whatever tags remain, including any
                                // inside the inserted value.
                                inputString = inputString.Remove(firstIndex, secondIndex - firstIndex + 1);
                                inputString = inputString.Insert(firstIndex, GetGlobalPageCount().ToString());
                                inputString = ReplaceSysTags(inputString, page, template);
                                continue;
                            }
                        case SysTagType.GlobalPageNum:
                            {
                                inputString = inputString.Remove(firstIndex, secondIndex - firstIndex + 1);
                                inputString = inputString.Insert(firstIndex, page.GlobalNum.ToString());
                                inputString = ReplaceSysTags(inputString, page, template);
                                continue;
                            }
                        case SysTagType.LocalPageCount:
                            {
                                inputString = inputString.Remove(firstIndex, secondIndex - firstIndex + 1);
                                // Requires the page's template to have a PrintTemplate, whose ID
                                // selects which pages are counted.
                                inputString = inputString.Insert(firstIndex, GetLocalPageCount(template.PrintTemplate.ID).ToString());
                                inputString = ReplaceSysTags(inputString, page, template);
                                continue;
                            }
                        case SysTagType.LocalPageNum:
                            {
                                inputString = inputString.Remove(firstIndex, secondIndex - firstIndex + 1);
                                inputString = inputString.Insert(firstIndex, page.LocalNum.ToString());
                                inputString = ReplaceSysTags(inputString, page, template);
                                continue;
                            }
                        case SysTagType.RefGlobalNum:
                            {
                                inputString = inputString.Remove(firstIndex, secondIndex - firstIndex + 1);
                                // Reference tags carry a GUID after the colon. If no page holds
                                // the added text with that ID, the tag becomes an empty string.
                                VisualPage refPage = GetPageByAddedTextID(GetRefID(sysTagStr));
                                inputString = inputString.Insert(firstIndex, refPage == null ? "" : refPage.GlobalNum.ToString());
                                inputString = ReplaceSysTags(inputString, page, template);
                                continue;
                            }
                        case SysTagType.RefLocalNum:
                            {
                                inputString = inputString.Remove(firstIndex, secondIndex - firstIndex + 1);
                                VisualPage refPage = GetPageByAddedTextID(GetRefID(sysTagStr));
                                inputString = inputString.Insert(firstIndex, refPage == null ? "" : refPage.LocalNum.ToString());
                                inputString = ReplaceSysTags(inputString, page, template);
                                continue;
                            }
                            case SysTagType.ExampleTitle:
                            {
                                inputString = inputString.Remove(firstIndex, secondIndex - firstIndex + 1);
                                inputString = inputString.Insert(firstIndex, ExampleTitle);
                                inputString = ReplaceSysTags(inputString, page, template);
                                continue;
                            }
                    }
                    continue;
                }
            }
            return inputString;
        }
        SysTagType DetectSysTagType(string s)
        {
            // Upper-casing makes every comparison case-insensitive. The four page tags and
            // #EXAMPLETITLE# must match exactly.
            if (string.IsNullOrEmpty(s))
            {
                return SysTagType.None;
            }
            s = s.ToUpper();
            if (s=="#LOCALPAGENUM#")
            {
                return SysTagType.LocalPageNum;
            }
            if (s == "#GLOBALPAGENUM#")
            {
                return SysTagType.GlobalPageNum;
            }
            if (s == "#LOCALPAGECOUNT#")
            {
                return SysTagType.LocalPageCount;
            }
            if (s == "#GLOBALPAGECOUNT#")
            {
                return SysTagType.GlobalPageCount;
            }
            // A reference tag counts only if the text between the first ':' and the following '#'
            // parses as a GUID, as in #REFLOCALNUM:<guid>#. Anything else is left as plain text.
            if(s.IndexOf("#REFLOCALNUM:")>-1)
            {
                int startNum = s.IndexOf(":");
                if (startNum > -1)
                {
                    int endNum = s.IndexOf("#", startNum);
                    if (endNum > -1 && endNum < s.Length)
                    {
                        Guid aID;
                        if (Guid.TryParse(s.Substring(startNum+1, endNum - startNum-1), out aID))
                        {
                            return SysTagType.RefLocalNum;
                        }
                    }
                }
                return SysTagType.None;
            }
            if (s.IndexOf("#REFGLOBALNUM:") > -1)
            {
                int startNum = s.IndexOf(":");
                if (startNum > -1)
                {
                    int endNum = s.IndexOf("#", startNum);
                    if (endNum > -1 && endNum < s.Length)
                    {
                        Guid aID;
                        if (Guid.TryParse(s.Substring(startNum+1, endNum - startNum-1), out aID))
                        {
                            return SysTagType.RefGlobalNum;
                        }
                    }
                }
                return SysTagType.None;
            }
            if(s=="#EXAMPLETITLE#")
            {
                return SysTagType.ExampleTitle;
            }
            return SysTagType.None;
        }
        Guid GetRefID(string s)
        {
            // Strips every '#' and parses the text after the first ':' as a GUID. ReplaceSysTags
            // calls this only for tags DetectSysTagType already accepted, and Guid.TryParse
            // accepts either letter case, so the original-case tag parses.
            s = s.Replace("#", "");
            int pos = s.IndexOf(":");
            if (pos == -1)
                throw new Exception("Невозможно прочитать данные с системного тега.");
            Guid aID;
            if (Guid.TryParse(s.Substring(pos+ 1), out aID))
            {
                return aID;
            }
            throw new Exception("Невозможно прочитать данные с системного тега.");
        }
        public void Print()
        {
            // Only resolves system tags, leaving numIDDTMain alone; nothing is sent to a printer
            // here.
            ReplaceSysTags(false,true);
        }
        public TableStruct GetBottoms(int template, int page, double lineBottom)
        {
            return GetVisualTemplate(template).GetBottoms(page, lineBottom);
        }
        public void SetBottoms(int template, int page, TableStruct bottoms, double offset)
        {
            GetVisualTemplate(template).SetBottoms(page, bottoms, offset);
        }
        #region Template designer members
        //*********************************************************************
        public static object ImportXaml(string fileName)
        {
            
            object obj = null;
            string fullPath = System.IO.Path.GetFullPath(fileName);
            string directoryName = System.IO.Path.GetDirectoryName(fullPath);
            using (FileStream stream = File.OpenRead(fullPath))
            {
                ParserContext pc = new ParserContext();
                // Relative URIs inside the XAML resolve against BaseUri, so it is set to the
                // file's own folder. The trailing separator keeps that last folder from being
                // dropped during resolution.
                pc.BaseUri = new Uri(directoryName+"\\");
                obj = XamlReader.Load(stream,pc);
            }
            return obj;
        }
        public static object ExtractUI(FrameworkElement root, string name)
        {
            object found = null;
            // FindName searches the root's name scope and returns null when nothing matches.
            found = root.FindName(name);
            return found;
        }

        public static void SetOwner(object oldOwner, UIElement ui, object newOwner)
        {
            // Reparents through reflection, so any owner exposing a Children property with Remove
            // and Add methods works. Removal runs first because a WPF element may have only one
            // parent at a time. A null owner, or one without such members, is skipped on that
            // side.
            if (oldOwner != null)
            {
                PropertyInfo propInfo = oldOwner.GetType().GetProperty("Children");
                if (propInfo != null)
                {
                    object children = propInfo.GetValue(oldOwner, null);
                    if (children != null)
                    {
                        MethodInfo remove = children.GetType().GetMethod("Remove");
                        if (remove != null)
                        {
                            remove.Invoke(children, new object[] { ui });
                        }
                    }
                }
            }
            if (newOwner != null)
            {
                PropertyInfo propInfo = newOwner.GetType().GetProperty("Children");
                if (propInfo != null)
                {
                    object children = propInfo.GetValue(newOwner, null);
                    if (children != null)
                    {
                        MethodInfo add = children.GetType().GetMethod("Add");
                        if (add != null)
                        {
                            add.Invoke(children, new object[] { ui });
                        }
                    }
                }
            }
        }
        public static string ToXaml(object target)
        {
            return (XamlWriter.Save(target));
        }

        public static object FromXaml(string targetXaml)
        {
            // Parsed without a ParserContext, so relative URIs get no base, unlike in ImportXaml.
            XmlReader reader = XmlReader.Create(new StringReader(targetXaml));
            return XamlReader.Load(reader);
        }
        public static void SetLeftTop(UIElement ui, double left, double top)
        {
            // Positions are set through InkCanvas attached properties, which InkCanvas uses to lay
            // out its children.
            InkCanvas.SetLeft(ui, left);
            InkCanvas.SetTop(ui, top);
        }
        public static double MeasureText(double max, TextBlock tb)
        {
            // Measured with unbounded width and height, so no width limit wraps the text and
            // DesiredSize is its natural height. The larger of that height and max is returned: a
            // desired height of 14 with max 20 gives 20, and 30 gives 30.
            tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double newempty = tb.DesiredSize.Height;
            return newempty> max? newempty:max;
        }
        #endregion
    }
}
