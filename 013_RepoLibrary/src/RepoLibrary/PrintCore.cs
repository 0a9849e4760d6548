/*
 * Converts report layouts between XML and in-memory print objects, and turns those objects into
 * WPF shapes for display. LoadXML2 reads the groups, styles and pages sections in document order
 * into the caller's lists, then ExpandGroups adds shifted copies of grouped objects. SaveXML2
 * writes the same sections back out and leaves those generated copies out, so the group
 * definitions recreate them on the next load. ImportXML reads a second, element-based layout
 * format onto the first page. CreateLine and CreateTextBlock build the canvas elements, and each
 * element keeps its model object in Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;

namespace RepoLibrary
{
    public class PrintCore
    {
        /// <summary>
        /// Written to XML as its integer value in the "copytype" attribute. On load, the words
        /// "User" and "Template" are also accepted.
        /// </summary>
        public enum TemplateTypes
        {
            User = 0,
            Template = 1
        }

        /// <summary>
        /// Stored as an integer in the "Type" attribute. Elements without that attribute load as 1
        /// (NoCopy).
        /// </summary>
        public enum CopyTypes
        {
            NoCopy = 1,
            Copy = 2,
            CopyWOText = 3
        }

        /// <summary>
        /// Scans only the direct children of the canvas and returns the first TextBlock whose Name
        /// equals ComponentName. Returns null if the canvas is null or nothing matches.
        /// </summary>
        public static TextBlock FindTextBlock(Canvas cnv, string ComponentName)
        {
            if (cnv == null)
            {
                return null;
            }
            foreach (FrameworkElement e in cnv.Children)
            {
                if (e != null && e is TextBlock && e.Name == ComponentName)
                {
                    return e as TextBlock;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps the model line straight onto a WPF Line: Left/Top become the start point and
        /// Right/Bottom the end point. Tag points back to the PrintLine so the shape can be traced
        /// to its model. The dash pattern comes from Utils.GetArrByType for the line's DrawType.
        /// </summary>
        public static Line CreateLine(PrintLine pl)
        {
            return new Line
            {
                Tag = pl,
                Stroke = Brushes.Black,
                StrokeThickness = pl.Thikness,
                X1 = pl.Left,
                Y1 = pl.Top,
                X2 = pl.Right,
                Y2 = pl.Bottom,
                StrokeDashArray = Utils.GetArrByType(pl.DrawType)
            };
        }

        /// <summary>
        /// WPF rejects element names that are not valid identifiers by throwing, so the catch
        /// supplies a fallback name instead of letting block creation fail.
        /// </summary>
        private static void SetName(TextBlock el, string ComponentName)
        {
            try
            {
                el.Name = ComponentName;
            }
            catch
            {
                // A TextBlock that has just been created has not been laid out yet, so ActualWidth
                // is 0 and this produces "text0".
                el.Name = "text" + el.ActualWidth.ToString("0");
            }
        }

        /// <summary>
        /// Builds a TextBlock from a PrintText. The name, tag, alignment, wrapping, size, text,
        /// font and rotation are all copied from the model.
        /// </summary>
        public static TextBlock CreateTextBlock(PrintText pt)
        {
            var tb = new TextBlock();
            SetName(tb, pt.Name);
            tb.Tag = pt;
            tb.TextAlignment = pt.TextAlign;
            tb.TextWrapping = pt.TextWrap;
            // For text objects, Right and Bottom are used as width and height rather than as edge
            // coordinates. MoveObject relies on this and shifts only Left and Top for text.
            tb.Width = pt.Right;
            tb.Height = pt.Bottom;
            tb.Text = pt.Text;
            // Inside an editor (the page's parent is a PrintEditor), an empty text shows its name
            // instead, so the block stays visible and identifiable on the canvas.
            if (pt.Parent != null && pt.Parent.Parent != null && string.IsNullOrEmpty(pt.Text) && pt.Parent.Parent is PrintEditor)
            {
                tb.Text = pt.Name;
            }
            tb.FontFamily = new FontFamily(pt.FontName);
            tb.FontSize = pt.FontSize;
            if (pt.FontItalic)
            {
                tb.FontStyle = FontStyles.Italic;
            }
            else
            {
                tb.FontStyle = FontStyles.Normal;
            }

            if (pt.FontBold)
            {
                tb.FontWeight = FontWeights.Bold;
            }
            else
            {
                tb.FontWeight = FontWeights.Normal;
            }
            // The rotation is applied as a render transform, so it does not change the layout size
            // set above. It turns around the element's top-left corner, the default transform
            // origin.
            if (pt.Angle != 0)
            {
                RotateTransform rtrans = new RotateTransform(pt.Angle);
                tb.RenderTransform = rtrans;
            }
            return tb;
        }

        /// <summary>
        /// Creates a page owned by self and appends it. Returns null without adding anything if the
        /// list is null, which LoadXML2 uses to parse without storing.
        /// </summary>
        public static PrintPage AddPage(List<PrintPage> _pages, object self)
        {
            if (_pages == null)
            {
                return null;
            }
            PrintPage page = new PrintPage(self);
            _pages.Add(page);
            return page;
        }

        /// <summary>
        /// Linear search that returns the first style with an exactly equal name. Returns null when
        /// the list is null or no style matches.
        /// </summary>
        public static PrintFont StyleByName(List<PrintFont> _styles, string styleName)
        {
            if (_styles == null)
            {
                return null;
            }
            PrintFont result = null;
            foreach (PrintFont style in _styles)
            {
                if (style.Name == styleName)
                {
                    result = style;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads a report element produced by SaveXML2. Pages and styles are appended to the lists
        /// passed in, while groups are cleared first. Required attributes that are missing come
        /// back as "" from XmlAttributeValue, so the int, float or bool Parse calls throw
        /// FormatException, and the load stops with the lists partly filled.
        /// </summary>
        public static void LoadXML2(XmlElement root, List<PrintFont> _styles, List<PrintPage> _pages, List<PrintGroup> _groups, object self)
        {
            int pageIndex = _pages == null ? -1 : _pages.Count - 1;
            int templatetype;
            _groups.Clear();
            // Child sections are handled in document order. Text styles are looked up in _styles
            // as each text is read, so "styles" has to come before "pages", which is the order
            // SaveXML2 writes them in.
            for (XmlNode n = root.FirstChild; n != null; n = n.NextSibling)
            {
                switch (n.Name)
                {
                    case "groups":
                        for (XmlNode node = n.FirstChild; node != null; node = node.NextSibling)
                        {
                            PrintGroup pg = new PrintGroup();
                            pg.Name = XmlAttributeValue(node, "name");
                            // Each group needs name, iteratecount, offsetx and offsety. Offsets
                            // are parsed with the same Core.FormatInfo number format that SaveXML2
                            // uses to write them.
                            pg.IterateCount = int.Parse(XmlAttributeValue(node, "iteratecount"));
                            pg.OffsetX = double.Parse(XmlAttributeValue(node, "offsetx"), Core.FormatInfo.NumberFormat);
                            pg.OffsetY = double.Parse(XmlAttributeValue(node, "offsety"), Core.FormatInfo.NumberFormat);
                            _groups.Add(pg);
                        }
                        break;

                    case "styles":
                        for (XmlNode node = n.FirstChild; node != null; node = node.NextSibling)
                        {
                            PrintFont sd = new PrintFont();
                            sd.Name = XmlAttributeValue(node, "name");
                            // The font string is decoded by PrintFont.Parse, the counterpart of
                            // the PrintFont.ToString value that SaveXML2 stores in the same
                            // attribute.
                            sd.Parse(XmlAttributeValue(node, "font"));
                            _styles.Add(sd);
                        }
                        break;

                    case "pages":
                        for (XmlNode node = n.FirstChild; node != null; node = node.NextSibling)
                        {

                            // pageIndex follows the number of pages added here, counting from the
                            // last page already in the list (or -1).
                            // If _pages is null, AddPage returns null and the objects of this page
                            // are parsed but not stored.
                            AddPage(_pages, self);
                            pageIndex += 1;
                            float top = 0f;
                            float bottom = 0f;
                            float left = 0f;
                            float right = 0f;
                            int angle;
                            templatetype = 0;
                            int groupindex = -1;
                            for (XmlNode node2 = node.FirstChild; node2 != null; node2 = node2.NextSibling)
                            {
                                // copytype is resolved per element. "Template" gives 1, "User"
                                // gives 0, and any other non-empty value must be an integer such
                                // as "1". SaveXML2 writes the integer form, so saved files take
                                // the numeric branch.
                                templatetype = -1;
                                string copytype = XmlAttributeValue(node2, "copytype");
                                if (copytype == "Template")
                                {
                                    templatetype = 1;
                                }
                                if (copytype == "User")
                                {
                                    templatetype = 0;
                                }
                                if (templatetype == -1 && !string.IsNullOrEmpty(copytype))
                                {
                                    templatetype = int.Parse(copytype);
                                }
                                if (!string.IsNullOrEmpty(XmlAttributeValue(node2, "groupindex")))
                                {
                                    groupindex = int.Parse(XmlAttributeValue(node2, "groupindex"));
                                }
                                // "Type" holds the CopyTypes value. When it is absent, 1 is used,
                                // which is NoCopy.
                                int type = 1;
                                if (!string.IsNullOrEmpty(XmlAttributeValue(node2, "Type")))
                                {
                                    type = int.Parse(XmlAttributeValue(node2, "Type"));
                                }
                                string Name = XmlAttributeValue(node2, "name");
                                string val = XmlAttributeValue(node2, "angle");
                                // Rotation angle in whole degrees. Texts with angle 0 are saved
                                // without the attribute, and an empty value here maps back to 0.
                                if (val.Length > 0)
                                {
                                    angle = int.Parse(val);
                                }
                                else
                                {
                                    angle = 0;
                                }
                                // left and top are required for every element, unlike right and
                                // bottom, which are only read when present.
                                left = float.Parse(XmlAttributeValue(node2, "left"), Core.FormatInfo.NumberFormat);
                                top = float.Parse(XmlAttributeValue(node2, "top"), Core.FormatInfo.NumberFormat);
                                // When loading into an editor, each coordinate is passed through
                                // Utils.GetWildCoord before use. When loading for any other owner,
                                // the raw values are kept.
                                if (self is PrintEditor)
                                {
                                    left = Utils.GetWildCoord(left);
                                    top = Utils.GetWildCoord(top);
                                }
                                if (!string.IsNullOrEmpty(XmlAttributeValue(node2, "right")))
                                {
                                    right = float.Parse(XmlAttributeValue(node2, "right"), Core.FormatInfo.NumberFormat);
                                }

                                if (!string.IsNullOrEmpty(XmlAttributeValue(node2, "bottom")))
                                {
                                    bottom = float.Parse(XmlAttributeValue(node2, "bottom"), Core.FormatInfo.NumberFormat);
                                }
                                if (self is PrintEditor)
                                {
                                    bottom = Utils.GetWildCoord(bottom);
                                    right = Utils.GetWildCoord(right);
                                }
                                if (node2.Name == "line")
                                {
                                    PrintLine pl;
                                    // An unrotated line is built from its two corner points after
                                    // Utils.Normalize has adjusted them. A rotated line is built
                                    // from its start point, a length (default 100) and the angle,
                                    // so right and bottom are not used for it.
                                    if (angle == 0)
                                    {
                                        Utils.Normalize(ref left, ref top, ref right, ref bottom);
                                        pl = new PrintLine(left, top, right, bottom, null);
                                    }
                                    else
                                    {
                                        float len = 100f;
                                        if (!string.IsNullOrEmpty(XmlAttributeValue(node2, "length")))
                                        {
                                            len = float.Parse(XmlAttributeValue(node2, "length"), Core.FormatInfo.NumberFormat);
                                        }
                                        pl = new PrintLine(left, top, len, angle);
                                    }
                                    // When the attributes are absent, thickness defaults to 0.5
                                    // and draw type to 0.
                                    double thk = 0.5;
                                    if (!string.IsNullOrEmpty(XmlAttributeValue(node2, "thikness")))
                                    {
                                        thk = double.Parse(XmlAttributeValue(node2, "thikness"), Core.FormatInfo.NumberFormat);
                                    }
                                    int Drawtype = 0;
                                    if (!string.IsNullOrEmpty(XmlAttributeValue(node2, "drawtype")))
                                    {
                                        Drawtype = int.Parse(XmlAttributeValue(node2, "drawtype"));
                                    }
                                    pl.Name = Name;
                                    pl.Thikness = thk;
                                    pl.DrawType = Drawtype;
                                    pl.Type = (CopyTypes)type;
                                    pl.TemplateType = (TemplateTypes)templatetype;
                                    pl.GroupIndex = groupindex;
                                    if (_pages != null)
                                    {
                                        _pages[pageIndex].AddObject(pl);
                                    }
                                }
                                else if (node2.Name == "text")
                                {
                                    // For texts, right and bottom go in as width and height (see
                                    // CreateTextBlock).
                                    PrintText pt = new PrintText(left, top, right, bottom, null);
                                    if (_pages != null)
                                    {
                                        pt.Parent = _pages[pageIndex];
                                    }
                                    pt.Name = Name;
                                    pt.Angle = angle;
                                    pt.Type = (CopyTypes)type;
                                    // InnerText joins all descendant text. This includes the
                                    // contents of a "splits" child, which is why Text is reset to
                                    // "" further down when splits are present.
                                    pt.Text = node2.InnerText;
                                    pt.TemplateType = (TemplateTypes)templatetype;
                                    pt.GroupIndex = groupindex;
                                    if (!string.IsNullOrEmpty(XmlAttributeValue(node2, "wrap")))
                                    {
                                        int wrap = int.Parse(XmlAttributeValue(node2, "wrap"));
                                        pt.TextWrap = (TextWrapping)wrap;
                                    }
                                    if (!string.IsNullOrEmpty(XmlAttributeValue(node2, "align")))
                                    {
                                        int align = int.Parse(XmlAttributeValue(node2, "align"));
                                        pt.TextAlign = (TextAlignment)align;
                                    }
                                    // A style name takes precedence over explicit font attributes.
                                    // If the name matches no loaded style, StyleByName returns
                                    // null and that null is what goes to AssignStyle.
                                    string styleName = XmlAttributeValue(node2, "style");
                                    if (styleName.Length > 0)
                                    {
                                        PrintFont pd = StyleByName(_styles, styleName);
                                        pt.AssignStyle(pd);
                                    } else
                                    {
                                        // Without a style, all four font attributes are required.
                                        // bool.Parse accepts the "True"/"False" strings that
                                        // SaveXML2 writes, in any letter case.
                                        pt.FontName = XmlAttributeValue(node2, "fontname");
                                        pt.FontSize = float.Parse(XmlAttributeValue(node2, "fontsize"), Core.FormatInfo.NumberFormat);
                                        pt.FontBold = bool.Parse(XmlAttributeValue(node2, "fontbold"));
                                        pt.FontItalic = bool.Parse(XmlAttributeValue(node2, "fontitalic"));
                                        
                                    }
                                    XmlAttribute xmlAttribute = node2.Attributes["PrintOnDop"];
                                    // The flag is true only for the value "true" after trimming,
                                    // in any letter case. A missing or empty attribute counts as
                                    // false, matching SaveXML2, which writes the attribute only
                                    // when the flag is set.
                                    bool printOnDop = xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.Value) && xmlAttribute.Value.Trim().ToUpper() == "TRUE";
                                    if (printOnDop)
                                    {
                                        pt.PrintOnDop = true;
                                    }
                                    else
                                    {
                                        pt.PrintOnDop = false;
                                    }
                                    XmlNode xmlNode = node2.SelectSingleNode("splits");
                                    if (xmlNode != null)
                                    {
                                        // The split parts replace the plain text. Clearing Text
                                        // stops the split contents that InnerText picked up from
                                        // being shown as well.
                                        pt.Text = "";
                                        pt.Splits = new string[xmlNode.ChildNodes.Count];
                                        for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
                                        {
                                            // Line breaks are stored as the literal token
                                            // "NewLine", the form SaveXML2 writes, and are turned
                                            // back into Environment.NewLine here. Split elements
                                            // keep their order.
                                            bool isNewLine = xmlNode.ChildNodes[i].InnerText == "NewLine";
                                            if (isNewLine)
                                            {
                                                pt.Splits[i] = Environment.NewLine;
                                            }
                                            else
                                            {
                                                pt.Splits[i] = xmlNode.ChildNodes[i].InnerText;
                                            }
                                        }
                                    }
                                    if (_pages != null)
                                    {
                                        _pages[pageIndex].AddObject(pt);
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            // Runs once after every section is read, so each group definition is known before any
            // copies are made.
            ExpandGroups(_pages, _groups);
        }

        /// <summary>
        /// Lines move both end points. Other objects move only Left and Top, because for texts
        /// Right and Bottom hold width and height. Example: a text at (10, 20) with offset (5, 0)
        /// ends up at (15, 20) with its size unchanged.
        /// </summary>
        private static void MoveObject(PrintObject po, double offsetX, double offsetY)
        {
            po.Top += (float)offsetY;
            if (po is PrintLine)
            {
                po.Bottom += (float)offsetY;
            }
            po.Left += (float)offsetX;
            if (po is PrintLine)
            {
                po.Right += (float)offsetX;
            }
        }

        /// <summary>
        /// Replicates grouped objects on every page according to the group they reference. The
        /// original object stays in place as the first iteration. Objects whose GroupIndex is
        /// outside the group list are left alone.
        /// </summary>
        private static void ExpandGroups(List<PrintPage> _pages, List<PrintGroup> _groups)
        {
            if (_pages == null || _groups == null || _groups.Count == 0)
            {
                return;
            }
            foreach (var pp in _pages)
            {
                // Count is read again on each pass, so any clones that AddObject appends are
                // visited too. Their GroupIndex of -2 fails the range check, so they are never
                // expanded again.
                for (int i = 0; i < pp.Items.Count; i++)
                {
                    PrintObject po = pp.Items[i];
                    if (po.GroupIndex > -1 && po.GroupIndex < _groups.Count)
                    {
                        PrintGroup pg = _groups[po.GroupIndex];
                        if (pg != null)
                        {
                            // Iterations start at 1 because the original counts as iteration 0.
                            // Example: with IterateCount 3 and offsets (10, 0), an object named
                            // "A" at Left 5 gains "Agroup1" at 15 and "Agroup2" at 25. An
                            // IterateCount of 0 or 1 adds nothing.
                            for (int g = 1; g < pg.IterateCount; g++)
                            {
                                var newItem = po.GetClone();
                                MoveObject(newItem, g * pg.OffsetX, g * pg.OffsetY);
                                newItem.Name = po.Name + "group" + g.ToString();
                                // -2 marks generated copies. ExpandGroups skips them and SaveXML2
                                // filters them out, so only the originals and the group
                                // definitions are written.
                                newItem.GroupIndex = -2;
                                pp.AddObject(newItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a "report" element (version 1) with groups, styles and pages sections, in the
        /// order LoadXML2 needs. Numbers use the "G" format with Core.FormatInfo so that LoadXML2
        /// parses them back with the same format. Errors from saving the file are passed on to the
        /// caller.
        /// </summary>
        public static void SaveXML2(string xmlFileName, List<PrintFont> _styles, List<PrintPage> _pages, List<PrintGroup> _groups, object self)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode xmlDocDeclaration = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(xmlDocDeclaration);
            XmlElement xmlRoot = xmlDoc.CreateElement("", "report", "");
            XmlAddAttribute(xmlRoot, "version", "1");
            xmlDoc.AppendChild(xmlRoot);
            XmlElement xmlGroups = xmlDoc.CreateElement("", "groups", "");
            xmlRoot.AppendChild(xmlGroups);
            foreach (PrintGroup item in _groups)
            {
                XmlElement xmlGroup = xmlDoc.CreateElement("", "group", "");
                XmlAddAttribute(xmlGroup, "name", item.Name);
                XmlAddAttribute(xmlGroup, "iteratecount", item.IterateCount.ToString());
                XmlAddAttribute(xmlGroup, "offsetx", item.OffsetX.ToString("G", Core.FormatInfo.NumberFormat));
                XmlAddAttribute(xmlGroup, "offsety", item.OffsetY.ToString("G", Core.FormatInfo.NumberFormat));

                xmlGroups.AppendChild(xmlGroup);
            }
            XmlElement xmlStyles = xmlDoc.CreateElement("", "styles", "");
            xmlRoot.AppendChild(xmlStyles);
            foreach (PrintFont font in _styles)
            {
                XmlElement xmlFont = xmlDoc.CreateElement("", "style", "");
                XmlAddAttribute(xmlFont, "name", font.Name);
                XmlAddAttribute(xmlFont, "font", font.ToString());

                xmlStyles.AppendChild(xmlFont);
            }
            XmlElement xmlPages = xmlDoc.CreateElement("", "pages", "");
            xmlRoot.AppendChild(xmlPages);
            // Pages get sequential index attributes starting at 0. LoadXML2 does not read this
            // attribute and relies on the order of the pages instead.
            int pgI = 0;
            foreach (var page in _pages)
            {
                XmlElement xmlPage = xmlDoc.CreateElement("", "page", "");
                XmlAddAttribute(xmlPage, "index", pgI.ToString());
                xmlPages.AppendChild(xmlPage);
                // Copies generated by ExpandGroups are left out. Reloading the file recreates them
                // from the groups section.
                foreach (PrintObject po in page.Items.Where(s => s.GroupIndex != -2))
                {
                    if (po is PrintLine)
                    {
                        var line = po as PrintLine;
                        XmlElement xmlLine = xmlDoc.CreateElement("", "line", "");
                        float x0 = line.Left;
                        float y0 = line.Top;
                        float x1 = line.Right;
                        float y1 = line.Bottom;
                        XmlAddAttribute(xmlLine, "name", line.Name);
                        XmlAddAttribute(xmlLine, "Type", ((int)line.Type).ToString());
                        // The "copytype" attribute holds TemplateTypes and "Type" holds CopyTypes,
                        // both as integers, matching how LoadXML2 reads them.
                        XmlAddAttribute(xmlLine, "copytype", ((int)line.TemplateType).ToString());
                        XmlAddAttribute(xmlLine, "groupindex", line.GroupIndex.ToString());
                        XmlAddAttribute(xmlLine, "left", x0.ToString("G", Core.FormatInfo.NumberFormat));
                        XmlAddAttribute(xmlLine, "top", y0.ToString("G", Core.FormatInfo.NumberFormat));
                        XmlAddAttribute(xmlLine, "right", x1.ToString("G", Core.FormatInfo.NumberFormat));
                        XmlAddAttribute(xmlLine, "bottom", y1.ToString("G", Core.FormatInfo.NumberFormat));
                        XmlAddAttribute(xmlLine, "thikness", line.Thikness.ToString(Core.FormatInfo.NumberFormat));
                        XmlAddAttribute(xmlLine, "drawtype", line.DrawType.ToString());
                        xmlPage.AppendChild(xmlLine);
                    }
                    else if (po is PrintText)
                    {
                        PrintText pt = po as PrintText;
                        XmlElement xmlText = xmlDoc.CreateElement("", "text", "");
                        XmlAddAttribute(xmlText, "copytype", ((int)pt.TemplateType).ToString());
                        XmlAddAttribute(xmlText, "groupindex", pt.GroupIndex.ToString());
                        XmlAddAttribute(xmlText, "name", pt.Name);
                        XmlAddAttribute(xmlText, "Type", ((int)pt.Type).ToString());
                        // The angle is written only when it is non-zero. On load, a missing angle
                        // reads as 0.
                        if (pt.Angle != 0)
                        {
                            XmlAddAttribute(xmlText, "angle", pt.Angle.ToString());
                        }
                        float x0 = pt.Left;
                        float y0 = pt.Top;
                        float x1 = pt.Right;
                        float y1 = pt.Bottom;
                        XmlAddAttribute(xmlText, "left", x0.ToString("G", Core.FormatInfo.NumberFormat));
                        XmlAddAttribute(xmlText, "top", y0.ToString("G", Core.FormatInfo.NumberFormat));
                        XmlAddAttribute(xmlText, "right", x1.ToString("G", Core.FormatInfo.NumberFormat));
                        XmlAddAttribute(xmlText, "bottom", y1.ToString("G", Core.FormatInfo.NumberFormat));
                        XmlAddAttribute(xmlText, "align", ((int)pt.TextAlign).ToString());
                        XmlAddAttribute(xmlText, "wrap", ((int)pt.TextWrap).ToString());
                        // A styled text stores only its style name. Otherwise the four explicit
                        // font attributes are written, and LoadXML2 then requires all of them.
                        if (pt.IsStyled)
                        {
                            XmlAddAttribute(xmlText, "style", pt.TextStyle);
                        }
                        else
                        {
                            XmlAddAttribute(xmlText, "fontbold", pt.FontBold.ToString());
                            XmlAddAttribute(xmlText, "fontitalic", pt.FontItalic.ToString());
                            XmlAddAttribute(xmlText, "fontname", pt.FontName);
                            float size = pt.FontSize;
                            XmlAddAttribute(xmlText, "fontsize", size.ToString("G", Core.FormatInfo.NumberFormat));
                        }

                        // Each part becomes a "split" child, with Environment.NewLine written as
                        // the token "NewLine" so that LoadXML2 can restore it.
                        if (pt.Splits != null)
                        {
                            var xmlSplits = xmlDoc.CreateElement("", "splits", "");
                            foreach (var item in pt.Splits)
                            {
                                var xmlSplit = xmlDoc.CreateElement("", "split", "");
                                if (item == Environment.NewLine)
                                {
                                    xmlSplit.InnerText = "NewLine";
                                } else
                                {
                                    xmlSplit.InnerText = item;
                                }
                                xmlSplits.AppendChild(xmlSplit);
                            }
                            xmlText.AppendChild(xmlSplits);
                        }
                        // The attribute is omitted when the flag is false, and LoadXML2 treats a
                        // missing attribute as false.
                        if (pt.PrintOnDop)
                        {
                            XmlAddAttribute(xmlText, "PrintOnDop", "True");
                        }
                        // The text is added as a text node after any splits element. That is why,
                        // on load, InnerText also contains the split contents.
                        if (pt.Text.Length != 0)
                        {
                            XmlText xmlTextBoxText = xmlDoc.CreateTextNode((po as PrintText).Text);
                            xmlText.AppendChild(xmlTextBoxText);
                        }
                        xmlPage.AppendChild(xmlText);
                    }
                }
                pgI += 1;
            }

            try
            {
                xmlDoc.Save(xmlFileName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads a format in which each child of root has child elements named Type, ComName,
        /// coordinates, Text and Font. Lines and labels are placed on the first page, which is
        /// created when the list is empty. Children of any other type are skipped.
        /// </summary>
        public static void ImportXML(XmlElement root, List<PrintPage> _pages)
        {
            XmlNode n = root.FirstChild;
            while (n != null)
            {
                XmlNode type = n.SelectSingleNode("Type");
                string text;
                if (type.InnerText == "line")
                {
                    text = n.SelectSingleNode("ComName").InnerText;
                    // Coordinates are divided by 3 with integer division before conversion, so the
                    // fraction is dropped. Example: X1 = 301 gives 100, not 100.33.
                    float x0 = (float)(Convert.ToInt32(n.SelectSingleNode("X1").InnerText) / 3);
                    float y0 = (float)(Convert.ToInt32(n.SelectSingleNode("Y1").InnerText) / 3);
                    float x1 = (float)(Convert.ToInt32(n.SelectSingleNode("X2").InnerText) / 3);
                    float y1 = (float)(Convert.ToInt32(n.SelectSingleNode("Y2").InnerText) / 3);
                    Utils.Normalize(ref x0, ref y0, ref x1, ref y1);
                    PrintLine pt = new PrintLine(x0, y0, x1, y1, null);
                    pt.Thikness = 0.5;
                    pt.Name = text;
                    // A line that is taller than it is wide is marked as rotated by 90 degrees.
                    // Example: (0,0)-(2,50) gets Angle 90, while (0,0)-(50,2) keeps its default.
                    if (y1 - y0 > x1 - x0)
                    {
                        pt.Angle = 90;
                    }
                    if (_pages.Count == 0)
                    {
                        AddPage(_pages, null);
                    }
                    _pages[0].AddObject(pt);
                }
                else if (type.InnerText == "label")
                {
                    XmlNode font = n.SelectSingleNode("Font");
                    text = n.SelectSingleNode("ComName").InnerText;
                    float x0 = (float)(Convert.ToInt32(n.SelectSingleNode("X1").InnerText) / 3);
                    float y0 = (float)(Convert.ToInt32(n.SelectSingleNode("Y1").InnerText) / 3);
                    float x1 = (float)(Convert.ToInt32(n.SelectSingleNode("X2").InnerText) / 3);
                    float y1 = (float)(Convert.ToInt32(n.SelectSingleNode("Y2").InnerText) / 3);
                    string text2 = n.SelectSingleNode("Text").InnerText;
                    int height = Convert.ToInt32(font.SelectSingleNode("Height").InnerText);
                    string text3 = font.SelectSingleNode("Name").InnerText;
                    bool bold = font.SelectSingleNode("Bold").InnerText == "1";
                    bool italic = font.SelectSingleNode("Italic").InnerText == "1";
                    // Imported labels ignore their own end coordinates and get a fixed 400 by 20
                    // box at their start point.
                    PrintText pt2 = new PrintText(x0, y0, 400f, 20f, null);
                    pt2.Name = text;
                    pt2.Text = text2;
                    pt2.FontName = text3;
                    // Font height is scaled down by 3 with integer division. Example: Height 32
                    // gives size 10. Bold and italic are on only when the element's text is
                    // exactly "1".
                    pt2.FontSize = height / 3;
                    pt2.FontBold = bold;
                    pt2.FontItalic = italic;
                    if (_pages.Count == 0)
                    {
                        AddPage(_pages, null);
                    }
                    _pages[0].AddObject(pt2);
                }
                n = n.NextSibling;
            }
        }

        /// <summary>
        /// Creates a namespace-less attribute in the element's own document and appends it.
        /// SaveXML2 uses this for every attribute it writes.
        /// </summary>
        private static void XmlAddAttribute(XmlElement element, string attributeName, string attributeValue)
        {
            XmlAttribute attribute = element.OwnerDocument.CreateAttribute("", attributeName, "");
            attribute.Value = attributeValue;
            element.Attributes.Append(attribute);
        }

        /// <summary>
        /// Returns the attribute's value, or "" when the node is null or has no such attribute.
        /// Callers test for empty text rather than null, and required values that are absent fail
        /// in the Parse call that follows.
        /// </summary>
        private static string XmlAttributeValue(XmlNode node, string attributeName)
        {
            string result = "";
            if (node != null)
            {
                XmlNode attribute = node.Attributes.GetNamedItem(attributeName);
                if (attribute != null)
                {
                    result = attribute.Value;
                }
            }
            return result;
        }
    }
}
