/*
 * Tests for the dictionary base classes. BaseDictTests fills a small TestDict through a stub
 * ILegacyDataProvider placed in the static BaseDictSettings.DataProvider, then checks lookup by
 * property, the preconditions of Revert and switching languages with fallback. BaseDictRecordTests
 * checks SaveObject's ShallowCopy, IsEqualTo and Assign on a plain record. Filled sets the
 * provider only around its one Load call and clears it in finally, so the static setting does not
 * reach other tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using BaseDict;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;

namespace Tests
{
    [TestClass]
    public class BaseDictTests
    {
        /// <summary>
        /// BaseDictionary holds a WPF window, so its types load only where PresentationFramework
        /// exists (not under Mono).
        /// </summary>
        [TestInitialize]
        public void NeedsWpf()
        {
            // Type.GetType("Mono.Runtime") yields a type only on the Mono runtime. Elsewhere every
            // test runs; under Mono, Inconclusive marks each test as not run rather than failed.
            if (Type.GetType("Mono.Runtime") != null)
            {
                Assert.Inconclusive("PresentationFramework недоступен под Mono");
            }
        }

        /// <summary>
        /// The table name matches the only name Provider.CanHandle accepts and the name Filled
        /// passes to Load.
        /// </summary>
        [SaveClass(TableName = "TestDict")]
        public class TestRec : BaseDictionaryRecord
        {
            private int fID;
            private string fName;

            /// <summary>
            /// Because its name is ID, this [NeedSave] property is also the key column SaveObject
            /// picks.
            /// </summary>
            [NeedSave]
            public int ID { get { return fID; } set { fID = value; DoPropertyChanged("ID"); } }

            [NeedSave]
            public string Name { get { return fName; } set { fName = value; DoPropertyChanged("Name"); } }

            /// <summary>
            /// Note has no [NeedSave], so it is not a column.
            /// </summary>
            public string Note { get; set; }

            /// <summary>
            /// Two records count as the same entry when their IDs match, whatever their names or
            /// languages.
            /// </summary>
            public override bool EqualsID(object obj)
            {
                return obj is TestRec rec && rec.ID == ID;
            }
        }

        [Dictionary]
        public class TestDict : BaseDictionary
        {
            public TestDict()
            {
                ID = 9001;
                // The constructor assigns typed BindingLists of TestRec to the inherited list
                // fields.
                fList = new BindingList<TestRec>();
                fOriginalList = new BindingList<TestRec>();
            }
        }

        private class Provider : ILegacyDataProvider
        {
            public IEnumerable Data;

            public bool CanHandle(string table)
            {
                return table == "TestDict";
            }

            public IEnumerable GetData(string table)
            {
                return Data;
            }
        }

        /// <summary>
        /// Records default to language 570, the language the fallback test expects every ID to fall
        /// back to.
        /// </summary>
        private static TestRec Rec(int id, string name, int lang = 570)
        {
            return new TestRec { ID = id, Name = name, Lang = lang };
        }

        private static TestDict Filled(params TestRec[] records)
        {
            // The provider is installed only for this one Load.
            BaseDictSettings.DataProvider = new Provider { Data = records };
            try
            {
                TestDict dict = new TestDict();
                dict.Load("TestDict");
                return dict;
            }
            finally
            {
                // This runs even when Load throws, so no later test inherits the provider.
                BaseDictSettings.DataProvider = null;
            }
        }

        [TestMethod]
        public void FindMatchesPropertyValueInList()
        {
            TestDict dict = Filled(Rec(1, "a"), Rec(2, null), Rec(3, "c"));
            Assert.AreEqual(3, dict.OriginalList.Count);
            Assert.AreEqual(3, ((TestRec)dict.Find("ID", 3)).ID);
            // A null search value matches the record whose Name is null, which is ID 2.
            Assert.AreEqual(2, ((TestRec)dict.Find("Name", null)).ID);
            Assert.IsNull(dict.Find("Name", "x"));
            Assert.AreSame(dict, ((TestRec)dict.List[0]).Dictionary);
            // An unknown property name is expected to throw, not to return null.
            Assert.ThrowsException<Exception>(() => dict.Find("Missing", 1));
        }

        [TestMethod]
        public void RevertNeedsRevertTableAndOpenConnection()
        {
            TestDict dict = Filled(Rec(1, "a"));
            // With no RevertTable there is nothing to revert from, so CanRevert is false.
            Assert.IsFalse(dict.CanRevert());
            dict.RevertTable = "TestDict_Orig";
            Assert.IsTrue(dict.CanRevert());
            // The connection is created but never opened. It is reset to null in finally so that
            // other tests start without it.
            MSSQLUtils.Connection = new System.Data.SqlClient.SqlConnection("server=127.0.0.1;database=x;integrated security=SSPI;");
            try
            {
                // Revert is expected to reach the closed connection and throw
                // InvalidOperationException, leaving the single loaded record in List.
                Assert.ThrowsException<InvalidOperationException>(() => dict.Revert());
                Assert.AreEqual(1, dict.List.Count);
            }
            finally
            {
                MSSQLUtils.Connection = null;
            }
        }

        [TestMethod]
        public void LanguageFallsBackTo570ForMissingIds()
        {
            // IDs 1 and 2 exist in both language 1 and language 570; ID 3 exists only in 570.
            TestDict dict = Filled(Rec(1, "en1", 1), Rec(2, "en2", 1), Rec(1, "ru1"), Rec(2, "ru2"), Rec(3, "ru3"));
            int changes = 0;
            dict.LanguageChanged += (s, e) => changes++;

            dict.Language = 1;
            // ID 3 has no language-1 record, so it falls back to its 570 record, ru3.
            CollectionAssert.AreEqual(new[] { "en1", "en2", "ru3" }, dict.List.Cast<TestRec>().Select(r => r.Name).ToArray());
            // Setting the language it already has must not raise LanguageChanged, so the count
            // stays at 1.
            dict.Language = 1;
            Assert.AreEqual(1, changes);

            dict.Language = 570;
            CollectionAssert.AreEqual(new[] { "ru1", "ru2", "ru3" }, dict.List.Cast<TestRec>().Select(r => r.Name).ToArray());
            // Language 7 has no records, so all three IDs fall back. The count reaches 3: one
            // event for each switch, to 1, to 570 and to 7.
            dict.Language = 7;
            Assert.AreEqual(3, dict.List.Count);
            Assert.AreEqual(3, changes);
        }
    }

    [TestClass]
    public class BaseDictRecordTests
    {
        [SaveClass(TableName = "PlainRec")]
        public class PlainRec : SaveObject
        {
            private int fID;
            private string fName;

            [NeedSave]
            public int ID { get { return fID; } set { fID = value; DoPropertyChanged("ID"); } }

            [NeedSave]
            public string Name { get { return fName; } set { fName = value; DoPropertyChanged("Name"); } }

            public string Note { get; set; }
        }

        private static PlainRec Rec(int id, string name)
        {
            return new PlainRec { ID = id, Name = name };
        }

        [TestMethod]
        public void RecordCopyCompareAndAssignUseSavedProperties()
        {
            PlainRec rec = Rec(1, "a");
            rec.Note = "n";
            int notices = 0;
            rec.PropertyChanged += (s, e) => notices++;

            // ShallowCopy clears PropertyChanged on the copy, so editing copy.Name leaves notices
            // at 0. Strings are immutable, so rec.Name stays "a".
            PlainRec copy = (PlainRec)rec.ShallowCopy();
            Assert.IsTrue(rec.IsEqualTo(copy));
            copy.Name = "b";
            Assert.AreEqual(0, notices);
            Assert.AreEqual("a", rec.Name);
            Assert.IsFalse(rec.IsEqualTo(copy));
            Assert.IsFalse(rec.IsEqualTo(null));

            // Note is not [NeedSave], so once Name matches again, the differing Notes do not break
            // IsEqualTo.
            copy.Note = "other";
            copy.Name = "a";
            Assert.IsTrue(rec.IsEqualTo(copy));

            PlainRec target = new PlainRec();
            // Assign copies by name only the [NeedSave] properties ID and Name, so target.Note
            // stays null.
            target.Assign(copy);
            Assert.AreEqual(1, target.ID);
            Assert.AreEqual("a", target.Name);
            Assert.IsNull(target.Note);
        }
    }
}
