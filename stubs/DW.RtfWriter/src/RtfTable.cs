using System.Text;

// Stand-in for DW.RtfWriter (not served here): a table of rows by columns, written as RTF rows.
namespace DW.RtfWriter
{
    public class RtfTable
    {
        private readonly RtfTableCell[,] cells;

        internal RtfTable(int rows, int cols)
        {
            cells = new RtfTableCell[rows, cols];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                    cells[r, c] = new RtfTableCell();
        }

        public Margins Margins { get; } = new Margins();

        public RtfTableCell cell(int row, int col)
        {
            return cells[row, col];
        }

        internal void Render(StringBuilder sb, float pageWidth)
        {
            int rows = cells.GetLength(0), cols = cells.GetLength(1);
            for (int r = 0; r < rows; r++)
            {
                sb.Append(@"\trowd\trgaph0");
                float right = 0;
                for (int c = 0; c < cols; c++)
                {
                    RtfTableCell cell = cells[r, c];
                    sb.Append(cell.AlignmentVertical == AlignVertical.Middle ? @"\clvertalc"
                        : cell.AlignmentVertical == AlignVertical.Bottom ? @"\clvertalb" : @"\clvertalt");
                    Border(sb, cell, Direction.Top, @"\clbrdrt");
                    Border(sb, cell, Direction.Left, @"\clbrdrl");
                    Border(sb, cell, Direction.Bottom, @"\clbrdrb");
                    Border(sb, cell, Direction.Right, @"\clbrdrr");
                    right += cell.Width > 0 ? cell.Width : pageWidth / cols;
                    sb.Append(@"\cellx").Append(RtfParagraph.Twips(right));
                }
                sb.Append('\n');
                for (int c = 0; c < cols; c++)
                {
                    RtfTableCell cell = cells[r, c];
                    if (cell.Paragraphs.Count == 0)
                        sb.Append(@"\pard\plain\intbl ");
                    for (int i = 0; i < cell.Paragraphs.Count; i++)
                    {
                        if (i > 0)
                            sb.Append(@"\par");
                        cell.Paragraphs[i].Render(sb, cell.Alignment);
                    }
                    sb.Append("\\cell\n");
                }
                sb.Append("\\row\n");
            }
            if (Margins[Direction.Bottom] > 0)
                sb.Append(@"\pard\plain\sl-").Append(RtfParagraph.Twips(Margins[Direction.Bottom])).Append(@"\slmult0\par").Append('\n');
        }

        private static void Border(StringBuilder sb, RtfTableCell cell, Direction d, string word)
        {
            if (cell.Borders[d].Style == BorderStyle.Single)
                sb.Append(word).Append(@"\brdrs\brdrw10");
        }
    }
}
