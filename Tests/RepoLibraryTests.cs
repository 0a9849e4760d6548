/*
 * Exercises the RepoLibrary template model through PrintEditor. It covers importing the old form
 * and item layout onto one page, naming and adding objects, paging, style fonts, command sets and
 * variables. Each editor test builds its own PrintEditor. Some tests build it by Load on a
 * temporary XML file from WriteTemp, deleted in finally. Others use Init, which leaves a single
 * empty page ready for AddLine and AddText.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using RepoLibrary;

namespace Tests
{
    /// <summary>
    /// 013: the template model, the editor object and the import of the old format. Reading and
    /// writing report version="1" (PrintCore.LoadXML2/SaveXML2 set WPF text alignment and
    /// wrapping), page layout and system tags (PrintDocument, VisualTemplate, VisualPage) and the
    /// text trimming of Printing/Optimization (WPF text formatter) use WPF types, which Mono
    /// doesn't have, so they aren't run here.
    /// </summary>
    [TestClass]
    public class RepoLibraryTests
    {
        /// <summary>
        /// Each call writes to a new GUID-named file in the temp folder, so tests never share a
        /// file; the caller deletes it.
        /// </summary>
        static string WriteTemp(string xml)
        {
            string file = Path.Combine(Path.GetTempPath(), "repo-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, xml);
            return file;
        }

        [TestMethod]
        public void EditorImportsOldFormatOntoFirstPage()
        {
            // Four items go in but only three objects are expected back; the box item, which has
            // no coordinates or name, is not among them.
            string file = WriteTemp(
                "<form>" +
                "<item><Type>line</Type><ComName>L1</ComName><X1>100</X1><Y1>30</Y1><X2>10</X2><Y2>30</Y2></item>" +
                "<item><Type>line</Type><ComName>V1</ComName><X1>0</X1><Y1>0</Y1><X2>6</X2><Y2>90</Y2></item>" +
                "<item><Type>label</Type><ComName>G1</ComName><X1>31</X1><Y1>62</Y1><X2>0</X2><Y2>0</Y2><Text>Графа 1</Text>" +
                "<Font><Height>14</Height><Name>Arial</Name><Bold>1</Bold><Italic>0</Italic></Font></item>" +
                "<item><Type>box</Type></item>" +
                "</form>");
            try
            {
                var editor = new PrintEditor();
                editor.Load(file);

                Assert.AreEqual(1, editor.PageCount);
                // An import leaves FileName empty rather than holding the path it was read from.
                Assert.AreEqual("", editor.FileName);
                var items = editor.Pages[0].Items;
                Assert.AreEqual(3, items.Count);

                // Coordinates are divided by 3 as integers; corners are ordered.
                var l1 = (PrintLine)items[0];
                Assert.AreEqual("L1", l1.Name);
                // Trace: X1=100 and X2=10 become 33 and 3 and are swapped, so Left=3 and Right=33.
                // Both Y values of 30 become 10, giving a horizontal line with Length 33-3=30.
                Assert.AreEqual(3f, l1.Left);
                Assert.AreEqual(10f, l1.Top);
                Assert.AreEqual(33f, l1.Right);
                Assert.AreEqual(10f, l1.Bottom);
                Assert.AreEqual(0, l1.Angle);
                Assert.AreEqual(Orientations.Horizontal, l1.Orientation);
                Assert.AreEqual(30f, l1.Length);

                var v1 = (PrintLine)items[1];
                // V1 runs from (0,0) to (6,90), which is (0,0) to (2,30) after division; the small
                // x offset still yields Angle 90 and Vertical.
                Assert.AreEqual(90, v1.Angle);
                Assert.AreEqual(Orientations.Vertical, v1.Orientation);

                var g1 = (PrintText)items[2];
                Assert.AreEqual("G1", g1.Name);
                Assert.AreEqual("Графа 1", g1.Text);
                // The label's X1=31 and Y1=62 become 10 and 20. With X2 and Y2 at 0, the size
                // comes out as 400 by 20, and the font Height of 14 divided by 3 gives FontSize 4.
                Assert.AreEqual(10f, g1.Left);
                Assert.AreEqual(20f, g1.Top);
                Assert.AreEqual(400f, g1.Width);
                Assert.AreEqual(20f, g1.Height);
                Assert.AreEqual("Arial", g1.FontName);
                Assert.AreEqual(4f, g1.FontSize);
                // The old format's Bold value of 1 and Italic value of 0 are read as true and
                // false.
                Assert.IsTrue(g1.FontBold);
                Assert.IsFalse(g1.FontItalic);
                // Imported objects get the page that holds them as Parent.
                Assert.AreSame(editor.Pages[0], g1.Parent);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void EditorImportSelectsTheFirstPage()
        {
            string file = WriteTemp("<form><item><Type>line</Type><ComName>L1</ComName><X1>0</X1><Y1>0</Y1><X2>30</X2><Y2>0</Y2></item></form>");
            try
            {
                var editor = new PrintEditor();
                editor.Load(file);
                // After Load, PageItems is the very same object as the first page, checked by
                // reference.
                Assert.AreSame(editor.Pages[0], editor.PageItems);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void StyleFontStringRoundTripsWhateverTheCulture()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            // Under ru-RU, 12.5 would not parse and 1,5 would. The assertions need the opposite,
            // so PrintFont reads and writes sizes with a dot whatever the culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                var font = new PrintFont();
                Assert.IsTrue(font.Parse("italic bold 12.5px Times New Roman"));
                Assert.IsTrue(font.Italic);
                Assert.IsTrue(font.Bold);
                Assert.AreEqual(12.5f, font.Size);
                Assert.AreEqual("Times New Roman", font.FontName);
                // ToString writes italic, bold, size and name in the order Parse reads them, so
                // the style string round-trips unchanged.
                Assert.AreEqual("italic bold 12.5px Times New Roman", font.ToString());

                var plain = new PrintFont();
                plain.Parse("10px");
                Assert.AreEqual(10f, plain.Size);
                Assert.AreEqual("", plain.FontName);
                // With only a size given, the font name stays empty and ToString leaves it out.
                Assert.AreEqual("10px", plain.ToString());

                // A bad size leaves the style unread.
                Assert.IsFalse(new PrintFont().Parse("1,5px Arial"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [TestMethod]
        public void EditorNamesObjectsAndSetsFields()
        {
            var editor = new PrintEditor();
            // After Init, AddLine and AddText name objects with a counter kept per kind, so Text1
            // follows Line1 and the next line is Line2.
            editor.Init();
            PrintLine l1 = editor.AddLine();
            PrintText t1 = editor.AddText();
            PrintLine l2 = editor.AddLine();
            Assert.AreEqual("Line1", l1.Name);
            Assert.AreEqual("Text1", t1.Name);
            Assert.AreEqual("Line2", l2.Name);
            Assert.AreEqual("Arial", t1.FontName);
            // A new text gets Arial at size 12 when no master is given.
            Assert.AreEqual(12f, t1.FontSize);

            // The lowest free number is taken; names are unique per kind of object.
            l1.Name = "Top";
            // After Line1 is renamed Top, the name Line1 is free again and is taken before Line3.
            Assert.AreEqual("Line1", editor.AddLine().Name);
            Assert.IsTrue(editor.UniqueName(PrintObjects.Text, "Line2"));
            Assert.IsFalse(editor.UniqueName(PrintObjects.Line, "Line2"));
            // An empty name counts as not unique.
            Assert.IsFalse(editor.UniqueName(PrintObjects.Line, ""));

            Assert.IsTrue(editor.SetTextValue("Text1", "abc"));
            Assert.AreEqual("abc", t1.Text);
            // SetTextValue succeeds only for a text object; a line's name returns false and
            // changes nothing.
            Assert.IsFalse(editor.SetTextValue("Line2", "x"));
            // ParseProperty takes Object.Property, with printeditor addressing the editor itself;
            // an unknown object yields an empty string rather than an exception.
            Assert.AreEqual("abc", editor.ParseProperty("Text1.Text"));
            Assert.AreEqual("1", editor.ParseProperty("printeditor.PageCount"));
            Assert.AreEqual("", editor.ParseProperty("Nothing.Text"));

            // A pasted text keeps the font and text of its master, not its name or place.
            PrintText copy = editor.AddText(50, 60, t1.Width, t1.Height, t1);
            Assert.AreEqual("Text2", copy.Name);
            Assert.AreEqual("abc", copy.Text);
            // The copy takes the position passed in, 50 and 60, and a new name from the counter,
            // while text and font come from t1.
            Assert.AreEqual(50f, copy.Left);

            // Moving past the last page adds one.
            Assert.IsTrue(editor.NextPage());
            Assert.AreEqual(2, editor.PageCount);
            // PageIndex counts from 1: after moving onto the new second page it is 2, and that
            // page has no items yet.
            Assert.AreEqual(2, editor.PageIndex);
            Assert.AreEqual(0, editor.PageItemsCount);
            Assert.IsTrue(editor.PrevPage());
            // PrevPage returns false once the first page is reached.
            Assert.IsFalse(editor.PrevPage());
        }

        [TestMethod]
        public void TextStyleGivesFontUntilFontIsSetDirectly()
        {
            var editor = new PrintEditor();
            editor.Init();
            // AddStyle returns a PrintFont held by the editor; giving it a name makes it findable
            // through StyleByName.
            PrintFont style = editor.AddStyle();
            style.Name = "Head";
            style.Parse("bold 14px Courier New");
            PrintText text = editor.AddText();

            // AssignStyle copies the style's font onto the text and records the style name in
            // TextStyle.
            text.AssignStyle(editor.StyleByName("Head"));
            Assert.IsTrue(text.IsStyled);
            Assert.AreEqual("Head", text.TextStyle);
            Assert.AreEqual("Courier New", text.FontName);
            Assert.AreEqual(14f, text.FontSize);
            Assert.IsTrue(text.FontBold);

            // An unknown style name changes nothing.
            text.AssignStyle(editor.StyleByName("Nope"));
            Assert.AreEqual("Head", text.TextStyle);

            // Setting a font property directly clears IsStyled but keeps the font values already
            // copied from the style.
            text.FontSize = 9;
            Assert.IsFalse(text.IsStyled);
            Assert.AreEqual("Courier New", text.FontName);
        }

        [TestMethod]
        public void EditorReadsCommandSetAndVariables()
        {
            var editor = new PrintEditor();
            // Each command is written as 'caption' (command) {statement}, and CommandsCaption
            // lists the captions in the order they appear.
            editor.CommandSet = "'Печать' (print) {copies=2&duplex=no} 'Выход' (exit) {}";
            CollectionAssert.AreEqual(new[] { "Печать", "Выход" }, editor.CommandsCaption);

            string command = "", statement = "";
            Assert.IsTrue(editor.GetCommand("Печать", ref command, ref statement));
            Assert.AreEqual("print", command);
            // ParseStatement splits copies=2&duplex=no on & and = into ordered name and value
            // pairs, the second being duplex and no.
            var pairs = editor.ParseStatement(statement);
            Assert.AreEqual(2, pairs.Count);
            Assert.AreEqual(new KeyValuePair<string, string>("duplex", "no"), pairs[1]);
            Assert.IsTrue(editor.GetCommand("Выход", ref command, ref statement));
            Assert.AreEqual("exit", command);
            // Empty braces give an empty statement.
            Assert.AreEqual("", statement);
            // An unknown caption returns false.
            Assert.IsFalse(editor.GetCommand("Нет", ref command, ref statement));

            // The indexer stores named variables: a second write replaces the first, and a name
            // never set reads as null.
            editor["a"] = "1";
            editor["a"] = "2";
            Assert.AreEqual("2", editor["a"]);
            Assert.IsNull(editor["b"]);
        }
    }
}
