using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Printing.Optimization;

namespace RepoLibrary
{
    /// <summary>
    /// Pages of one print template as they go to the preview and the printer. Texts added with
    /// AddText (continuation sheets) flow down from under the header; a page that is full gets a
    /// new one with the template's layout.
    /// </summary>
    public class VisualTemplate
    {
        /// <summary>
        /// Left edge of the added texts and the free strip kept at the bottom of the page.
        /// </summary>
        const double Margin = 40;

        private List<VisualPage> fPages = new List<VisualPage>();
        private bool fIsAlbumOrientation;

        public VisualTemplate(PrintTemplate template)
        {
            PrintTemplate = template;
            Name = template != null ? template.Name : "";
            FontFamaly = new FontFamily("Arial");
            FontSize = 10;
            FontStrech = FontStretches.Normal;
            FontStyle = FontStyles.Normal;
            FontWeight = FontWeights.Normal;
            if (template != null)
            {
                foreach (PrintPage page in template.Pages)
                    fPages.Add(new VisualPage(page, false));
            }
        }

        public string Name { get; set; }
        public PrintTemplate PrintTemplate { get; private set; }

        public List<VisualPage> Pages
        {
            get { return fPages; }
        }

        /// <summary>
        /// Альбомная ориентация: страницы 1122 x 794 вместо 794 x 1122.
        /// </summary>
        public bool IsAlbumOrientation
        {
            get { return fIsAlbumOrientation; }
            set
            {
                fIsAlbumOrientation = value;
                foreach (VisualPage page in fPages)
                    SetPageSize(page);
            }
        }

        public FontFamily FontFamaly { get; private set; }
        public double FontSize { get; private set; }
        public FontStretch FontStrech { get; private set; }
        public FontStyle FontStyle { get; private set; }
        public FontWeight FontWeight { get; private set; }

        /// <summary>
        /// Font of the added texts, also applied to the ones already added.
        /// </summary>
        public void SetFont(FontFamily fontFamaly, double fontSize, FontStretch fontStrech, FontStyle fontStyle, FontWeight fontWeight)
        {
            FontFamaly = fontFamaly;
            FontSize = fontSize;
            FontStrech = fontStrech;
            FontStyle = fontStyle;
            FontWeight = fontWeight;
            foreach (VisualPage page in fPages)
            {
                foreach (TextBlock tb in page.Children.OfType<TextBlock>().Where(t => t.Tag is Guid))
                {
                    ApplyFont(tb);
                    MeasureHeight(tb);
                }
            }
        }

        public void SetText(string varName, string text)
        {
            foreach (VisualPage page in fPages)
                page.SetText(varName, text);
        }

        /// <summary>
        /// The first field of that name, with its page index, or null.
        /// </summary>
        public TableFieldStruct GetText(string aName)
        {
            for (int i = 0; i < fPages.Count; i++)
            {
                TextBlock tb = fPages[i].GetText(aName);
                if (tb != null)
                    return new TableFieldStruct { Page = i, Field = aName, Text = tb.Text, Control = tb };
            }
            return null;
        }

        public TableLineStruct GetLine(string aName)
        {
            for (int i = 0; i < fPages.Count; i++)
            {
                Line l = fPages[i].GetLine(aName);
                if (l != null)
                    return new TableLineStruct { Page = i, Control = l };
            }
            return null;
        }

        /// <summary>
        /// Adds a text under the lowest added text of the last page (or under the header), on a
        /// new page when it doesn't fit. The returned id is the text's Tag, used by the
        /// #REFLOCALNUM:id# and #REFGLOBALNUM:id# tags.
        /// </summary>
        public Guid AddText(string text)
        {
            Guid id = Guid.NewGuid();
            VisualPage page = fPages.Count > 0 ? fPages[fPages.Count - 1] : AddPage();
            TextBlock tb = new TextBlock();
            tb.Tag = id;
            tb.Text = text;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Width = page.Width - 2 * Margin;
            ApplyFont(tb);
            MeasureHeight(tb);
            double top = page.GetMaxDown();
            if (page.Children.OfType<TextBlock>().Any(t => t.Tag is Guid) && top + tb.Height > page.Height - Margin)
            {
                page = AddPage();
                top = page.GetMaxDown();
            }
            InkCanvas.SetLeft(tb, Margin);
            InkCanvas.SetTop(tb, top);
            page.Children.Add(tb);
            return id;
        }

        /// <summary>
        /// Puts a table field (or its copy) on the page at aTop. Text below the free part of the
        /// page is cut off into remainder. Returns the bottom of the field.
        /// </summary>
        public double OffsetTextBlock(int page, double left, double aTop, TextBlock control, bool isCopy, ref string remainder)
        {
            VisualPage vp = GetPage(page);
            if (isCopy)
                MoveTo(vp, control);
            InkCanvas.SetLeft(control, left);
            InkCanvas.SetTop(control, aTop);
            if (double.IsNaN(control.Height))
                MeasureHeight(control);
            double free = vp.Height - Margin - aTop;
            remainder = "";
            if (control.Height > free && free > 0)
            {
                string overflow;
                control.Text = TextTrimmer.TrimToFit(control.Text,
                    new Printing.Optimization.PrintText(control.FontFamily.Source, control.FontSize, control.Width, free), out overflow);
                remainder = overflow;
                control.Height = free;
            }
            return aTop + control.Height;
        }

        /// <summary>
        /// Moves a table line (or its copy) so that its top is at aTop; a vertical line gets the
        /// height of the row.
        /// </summary>
        public void OffsetLine(int page, double aTop, double height, Line control, bool isCopy)
        {
            if (isCopy)
                MoveTo(GetPage(page), control);
            double dy = aTop - Math.Min(control.Y1, control.Y2);
            control.Y1 += dy;
            control.Y2 += dy;
            if (control.X1 == control.X2 && height > 0)
                control.Y2 = Math.Min(control.Y1, control.Y2) + height;
        }

        /// <summary>
        /// Fields and lines of the page that lie below lineBottom, with the height they take.
        /// </summary>
        public TableStruct GetBottoms(int page, double lineBottom)
        {
            TableStruct res = null;
            GetPage(page).FillBottomControls(lineBottom, ref res);
            res.PageOffset = page;
            res.TopOffset = lineBottom;
            double bottom = lineBottom;
            foreach (TableFieldStruct f in res.Fields)
            {
                f.Page = page;
                f.Text = f.Control.Text;
                PrintText pt = f.Control.Tag as PrintText;
                f.Field = pt != null ? pt.Name : f.Control.Name;
                double h = double.IsNaN(f.Control.Height) ? 0 : f.Control.Height;
                bottom = Math.Max(bottom, InkCanvas.GetTop(f.Control) + h);
            }
            foreach (TableLineStruct l in res.Lines)
            {
                l.Page = page;
                bottom = Math.Max(bottom, Math.Max(l.Control.Y1, l.Control.Y2));
            }
            res.Height = bottom - lineBottom;
            return res;
        }

        /// <summary>
        /// Moves the fields and lines taken by GetBottoms down by offset, onto the given page.
        /// </summary>
        public void SetBottoms(int page, TableStruct bottoms, double offset)
        {
            if (bottoms == null) return;
            VisualPage vp = GetPage(page);
            foreach (TableFieldStruct f in bottoms.Fields)
            {
                double top = InkCanvas.GetTop(f.Control) + offset;
                MoveTo(vp, f.Control);
                InkCanvas.SetTop(f.Control, top);
                f.Page = page;
            }
            foreach (TableLineStruct l in bottoms.Lines)
            {
                MoveTo(vp, l.Control);
                l.Control.Y1 += offset;
                l.Control.Y2 += offset;
                l.Page = page;
            }
        }

        private VisualPage GetPage(int index)
        {
            while (fPages.Count <= index)
                AddPage();
            return fPages[index];
        }

        /// <summary>
        /// A new page with the template's layout; the fields keep the values set on the first page.
        /// </summary>
        private VisualPage AddPage()
        {
            PrintPage layout = PrintTemplate != null ? PrintTemplate.Pages.FirstOrDefault() : null;
            VisualPage page = new VisualPage(layout, fIsAlbumOrientation);
            if (fPages.Count > 0)
            {
                foreach (TextBlock tb in fPages[0].Children.OfType<TextBlock>().Where(t => t.Tag is PrintText))
                    page.SetText(((PrintText)tb.Tag).Name, tb.Text);
            }
            fPages.Add(page);
            return page;
        }

        private void SetPageSize(VisualPage page)
        {
            page.Width = fIsAlbumOrientation ? 1122 : 794;
            page.Height = fIsAlbumOrientation ? 794 : 1122;
        }

        private void ApplyFont(TextBlock tb)
        {
            tb.FontFamily = FontFamaly;
            tb.FontSize = FontSize;
            tb.FontStretch = FontStrech;
            tb.FontStyle = FontStyle;
            tb.FontWeight = FontWeight;
        }

        private static void MeasureHeight(TextBlock tb)
        {
            tb.Height = double.NaN;
            tb.Measure(new Size(double.IsNaN(tb.Width) ? double.PositiveInfinity : tb.Width, double.PositiveInfinity));
            tb.Height = tb.DesiredSize.Height;
        }

        private static void MoveTo(VisualPage page, FrameworkElement control)
        {
            if (control.Parent == page) return;
            if (control.Parent is InkCanvas)
                ((InkCanvas)control.Parent).Children.Remove(control);
            else if (control.Parent is Panel)
                ((Panel)control.Parent).Children.Remove(control);
            page.Children.Add(control);
        }
    }
}
