/*
 * Records the text blocks and lines of a page that fall in a table region. Each record can rebuild
 * a Mirror control from the print object kept in the original control's Tag, and TableStruct
 * gathers these records with page and vertical offsets.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace RepoLibrary
{
    public class TableFieldStruct
    {
        public int Page { get; set; }
        public string Field { get; set; }
        public string Text { get; set; }
        public TextBlock Control { get; set; }
        public TextBlock Mirror { get; set; }

        /// <summary>
        /// Builds Mirror from the PrintText in Control.Tag, so it relies on the Tag set when the
        /// page's controls were created. With no Control, Mirror is cleared.
        /// </summary>
        public void CreateCopy()
        {
            if (Control != null)
                Mirror = PrintCore.CreateTextBlock(Control.Tag as PrintText);
            else
                Mirror = null;
        }
    }

    public class TableLineStruct
    {
        public int Page { get; set; }
        public Line Control { get; set; }
        public Line Mirror { get; set; }

        /// <summary>
        /// Works like the field version, but rebuilds the line from the PrintLine held in
        /// Control.Tag.
        /// </summary>
        public void CreateCopy()
        {
            if (Control != null)
                Mirror = PrintCore.CreateLine(Control.Tag as PrintLine);
            else
                Mirror = null;
        }
    }

    public class TableStruct
    {
        public int PageOffset { get; set; }
        public double TopOffset { get; set; }
        public double Height { get; set; }

        /// <summary>
        /// Both lists start empty and have no setters, so callers add to them rather than replace
        /// them.
        /// </summary>
        public TableStruct()
        {
            fFields = new List<TableFieldStruct>();
            fLines = new List<TableLineStruct>();
        }

        public List<TableFieldStruct> Fields { get { return fFields; } }
        public List<TableLineStruct> Lines { get { return fLines; } }

        private List<TableFieldStruct> fFields;
        private List<TableLineStruct> fLines;
    }
}
