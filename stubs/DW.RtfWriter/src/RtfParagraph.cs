using System.Text;

// Stand-in for DW.RtfWriter (not served here): a paragraph of text with one character format.
namespace DW.RtfWriter
{
    public class RtfParagraph
    {
        public Margins Margins { get; } = new Margins();

        public RtfCharFormat DefaultCharFormat { get; } = new RtfCharFormat();

        public string Text { get; set; }

        internal void Render(StringBuilder sb, Align align)
        {
            sb.Append(@"\pard\plain");
            sb.Append(align == Align.Center ? @"\qc" : align == Align.Right ? @"\qr" : @"\ql");
            sb.Append(@"\li").Append(Twips(Margins[Direction.Left]));
            sb.Append(@"\ri").Append(Twips(Margins[Direction.Right]));
            sb.Append(@"\sb").Append(Twips(Margins[Direction.Top]));
            sb.Append(@"\sa").Append(Twips(Margins[Direction.Bottom]));
            sb.Append(@"\intbl");
            if (DefaultCharFormat.Font != null)
                sb.Append(@"\f").Append(DefaultCharFormat.Font.Index);
            if (DefaultCharFormat.FontSize > 0)
                sb.Append(@"\fs").Append((int)(DefaultCharFormat.FontSize * 2));
            if (DefaultCharFormat.FontStyle.Bold)
                sb.Append(@"\b");
            sb.Append(' ');
            Escape(sb, Text ?? "");
        }

        internal static int Twips(float points)
        {
            return (int)(points * 20);
        }

        internal static void Escape(StringBuilder sb, string text)
        {
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    sb.Append('\\').Append(c);
                else if (c == '\n')
                    sb.Append(@"\line ");
                else if (c == '\r')
                    continue;
                else if (c > 127)
                    sb.Append(@"\u").Append((int)(short)c).Append('?');
                else
                    sb.Append(c);
            }
        }
    }
}
