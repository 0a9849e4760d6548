using System.Collections.Generic;
using System.IO;
using System.Text;

// Stand-in for DW.RtfWriter (not served here): the document, its font table and its tables,
// saved as RTF text.
namespace DW.RtfWriter
{
    public class RtfDocument
    {
        private readonly List<string> fonts = new List<string>();
        private readonly List<RtfTable> tables = new List<RtfTable>();
        private readonly PaperOrientation orientation;
        private readonly Lcid lcid;

        /// <summary>
        /// The paper argument is ignored and the page is always A4; the DW.RtfWriter library sizes
        /// the page from the paper it is given.
        /// </summary>
        public RtfDocument(PaperSize paper, PaperOrientation orientation, Lcid lcid)
        {
            this.orientation = orientation;
            this.lcid = lcid;
        }

        public Margins Margins { get; } = new Margins();

        public FontDescriptor createFont(string fontName)
        {
            int i = fonts.IndexOf(fontName);
            if (i < 0)
            {
                fonts.Add(fontName);
                i = fonts.Count - 1;
            }
            return new FontDescriptor(i);
        }

        public RtfTable addTable(int rows, int cols)
        {
            RtfTable t = new RtfTable(rows, cols);
            tables.Add(t);
            return t;
        }

        /// <summary>Текст документа в формате RTF.</summary>
        public string render()
        {
            // A4 in points: 595 x 842.
            float w = orientation == PaperOrientation.Portait ? 595 : 842;
            float h = orientation == PaperOrientation.Portait ? 842 : 595;
            StringBuilder sb = new StringBuilder();
            sb.Append(@"{\rtf1\ansi\deff0\deflang").Append((int)lcid).Append(@"{\fonttbl");
            for (int i = 0; i < fonts.Count; i++)
            {
                sb.Append(@"{\f").Append(i).Append(@"\fnil\fcharset204 ");
                RtfParagraph.Escape(sb, fonts[i]);
                sb.Append(";}");
            }
            sb.Append("}\n");
            sb.Append(@"\paperw").Append(RtfParagraph.Twips(w)).Append(@"\paperh").Append(RtfParagraph.Twips(h));
            if (orientation == PaperOrientation.Landscape)
                sb.Append(@"\landscape");
            sb.Append(@"\margl").Append(RtfParagraph.Twips(Margins[Direction.Left]));
            sb.Append(@"\margr").Append(RtfParagraph.Twips(Margins[Direction.Right]));
            sb.Append(@"\margt").Append(RtfParagraph.Twips(Margins[Direction.Top]));
            sb.Append(@"\margb").Append(RtfParagraph.Twips(Margins[Direction.Bottom]));
            sb.Append('\n');
            float pageWidth = w - Margins[Direction.Left] - Margins[Direction.Right];
            foreach (RtfTable t in tables)
                t.Render(sb, pageWidth);
            sb.Append("}");
            return sb.ToString();
        }

        public void save(string fileName)
        {
            File.WriteAllText(fileName, render(), Encoding.ASCII);
        }
    }
}
