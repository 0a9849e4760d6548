using System.Collections.Generic;

// Stand-in for DW.RtfWriter (not served here): a table cell holding paragraphs.
namespace DW.RtfWriter
{
    public class RtfTableCell
    {
        internal readonly List<RtfParagraph> Paragraphs = new List<RtfParagraph>();

        /// <summary>Ширина ячейки в пунктах; 0 - поровну из ширины страницы.</summary>
        public float Width { get; set; }

        public Align Alignment { get; set; }

        public AlignVertical AlignmentVertical { get; set; }

        public Borders Borders { get; } = new Borders();

        public RtfParagraph addParagraph()
        {
            RtfParagraph p = new RtfParagraph();
            Paragraphs.Add(p);
            return p;
        }
    }
}
