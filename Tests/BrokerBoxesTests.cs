/*
 * Tests box 44's document rows and box 36's copy between goods items, built as the editors build
 * them. GoodyG44 makes a declaration holding one goods item and returns that item's box 44. AddRow
 * creates each row with the box's owner, the goods item, as the row's owner, initialises it and
 * appends it. The tests then drop blank rows with RemoveBlankRow and synchronise the box with
 * SyncG44. They check the remaining rows, their owners and the box text built from the filled
 * fields.
 */
using System;
using System.Linq;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// Графа 44 товара ДТ так, как её правят редакторы (eG44_, eG44_R2): строка создаётся от владельца графы,
    /// при закрытии редактора пустые строки удаляются и графа синхронизируется.
    /// </summary>
    [TestClass]
    public class BrokerBoxesTests
    {
        private static G44 GoodyG44()
        {
            GTD gtd = new GTD();
            GTDGoody goody = new GTDGoody(gtd);
            gtd.Goodys.Add(goody);
            return goody.g44;
        }

        private static G44_Data AddRow(G44 g44)
        {
            // The row's owner is the goods item, not the box; the first test asserts this.
            G44_Data row = new G44_Data(g44.MainObject);
            row.Init();
            g44.List.Add(row);
            return row;
        }

        [TestMethod]
        public void DocumentAddedToGoodyKeepsNumberAndDate()
        {
            G44 g44 = GoodyG44();
            G44_Data row = AddRow(g44);
            row.DocumentCode = "04021";
            row.DocumentNum = "INV-7";
            row.DocumentDate = new DateTime(2026, 3, 5);

            g44.RemoveBlankRow();
            // Synchronising after the blank-row pass must keep the same row object with its number
            // and date.
            g44.SyncG44();

            Assert.AreSame(row, g44.List.Single());
            Assert.IsInstanceOfType(row.MainObject, typeof(GTDGoody));
            Assert.AreEqual("INV-7", g44.List[0].DocumentNum);
            Assert.AreEqual(new DateTime(2026, 3, 5), g44.List[0].DocumentDate);
        }

        [TestMethod]
        public void AssignCopiesTheDocument()
        {
            G44_Data source = new G44_Data { DocumentCode = "01011", DocumentName = "Контракт", DocumentNum = "12", DocumentDate = new DateTime(2025, 1, 2), PriznacDocNum = 1 };
            source.AddressOrganization.City = "Алматы";
            G44_Data copy = new G44_Data();

            copy.Assign(source);

            Assert.AreEqual("01011", copy.DocumentCode);
            Assert.AreEqual("Контракт", copy.DocumentName);
            Assert.AreEqual("12", copy.DocumentNum);
            Assert.AreEqual(new DateTime(2025, 1, 2), copy.DocumentDate);
            Assert.AreEqual(1, copy.PriznacDocNum);
            Assert.AreEqual("Алматы", copy.AddressOrganization.City);
            // The organisation address is copied into a separate object, so later edits to one do
            // not reach the other.
            Assert.AreNotSame(source.AddressOrganization, copy.AddressOrganization);
        }

        [TestMethod]
        public void Box36PreferencesCopiedToAnotherGoody()
        {
            GTDGoody total = new GTDGoody(new GTD());
            total.g36.Duty.Code = "ОО";
            total.g36.NDS.Koef = 0.5m;
            GTDGoody listGoody = new GTDGoody(new GTD());

            listGoody.g36.Assign(total.g36);
            // A change to the source after Assign must not show in the copy, so the box's
            // sub-objects are not shared.
            total.g36.Duty.Code = "ЛЛ";

            Assert.AreEqual("ОО", listGoody.g36.Duty.Code);
            Assert.AreEqual(0.5m, listGoody.g36.NDS.Koef);
        }

        [TestMethod]
        public void DocumentCodePickedFromDictionaryFillsCodeAndName()
        {
            G44_Data row = AddRow(GoodyG44());
            row.DocumentNum = "12";

            // A picked dictionary record gives its Code and Name to DocumentCode and DocumentName.
            // DocumentNum, which the record does not carry, is kept.
            row.Assign(new BrokerDataClasses.Spr.sprDocumentCodeRec { Code = "04021", Name = "Инвойс" });

            Assert.AreEqual("04021", row.DocumentCode);
            Assert.AreEqual("Инвойс", row.DocumentName);
            Assert.AreEqual("12", row.DocumentNum);
        }

        [TestMethod]
        public void BlankRowsAreRemoved()
        {
            G44 g44 = GoodyG44();
            // A row with only a date counts as blank; of the three rows, only the one with a
            // document name survives.
            AddRow(g44).DocumentDate = new DateTime(2026, 1, 1);
            AddRow(g44).DocumentName = "Инвойс";
            AddRow(g44);

            g44.RemoveBlankRow();

            Assert.AreEqual("Инвойс", g44.List.Single().DocumentName);
        }

        [TestMethod]
        public void StringValueFollowsTheFilledFields()
        {
            G44 g44 = GoodyG44();
            G44_Data row = AddRow(g44);
            row.DocumentCode = "04021";
            row.PriznacDocNum = 1;
            row.DocumentNum = "INV-7";
            // The empty second row adds nothing to the box text.
            AddRow(g44);

            g44.SyncG44();
            // The text is the code, "/", PriznacDocNum, a space and the number. Once a date is
            // set, " от " and the date in dd.MM.yyyy follow.
            Assert.AreEqual("04021/1 INV-7", g44.StringValue);

            row.DocumentDate = new DateTime(2026, 3, 5);
            g44.SyncG44();
            Assert.AreEqual("04021/1 INV-7 от 05.03.2026", g44.StringValue);
        }
    }
}
