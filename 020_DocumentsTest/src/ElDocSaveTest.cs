/*
 * Unit tests for ElDocSave.WriteObjectDataToNode. The method takes three arguments: a template XML
 * element whose Property attribute names a path into an object, the object itself, and a target
 * element that should receive the selected values. Each test builds the template from an inline
 * string and fills a MainCl or a plain string list. It then runs the write into a fresh
 * XmlDocument and checks the target's child count and combined InnerText. The cases cover a dotted
 * path, a nested template whose child Property starts with a dot, lists of objects and of strings,
 * and the SplitStr attribute that breaks one long string into several nodes.
 */
using System;
using System.Collections.Generic;

using BrokerDataClasses.ElDoc;

using Core;

using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Xml;

namespace DocumentsTest
{
    [TestClass]
    public class ElDocSaveTest
    {
        /// <summary>
        /// Small object the tests navigate into: RegimeCode is read by the path cases and BigString
        /// by the SplitStr cases.
        /// </summary>
        public class RegimeCl
        {
            public string RegimeCode { get; set; }
            public string BigString { get; set; }
        }
        /// <summary>
        /// Root object passed to WriteObjectDataToNode; its property names are the ones the
        /// template Property attributes refer to.
        /// </summary>
        public class MainCl
        {
            public RegimeCl Regime { get; set; }
            public List<RegimeCl> RegimeList { get; set; }
            public List<string> StringList { get; set; }

            /// <summary>
            /// Every member is created here so tests can assign Regime.RegimeCode or add to the
            /// lists without null checks; the nested initializer Regime = { BigString = ... } in
            /// SplitBigStringTest needs Regime to exist already.
            /// </summary>
            public MainCl()
            {
                Regime = new RegimeCl();
                RegimeList = new List<RegimeCl>();
                StringList = new List<string>();
            }
        }


        [TestMethod]
        public void ElDocSave_SimpleTagTest()
        {
            var xmlSourceDoc = new XmlDocument();
            // A single template element whose Property is the full dotted path Regime.RegimeCode
            // from the root object; the other attributes are present but not checked by this test.
            xmlSourceDoc.LoadXml("<CustomsModeCode minOccurs=\"0\" Object=\"\" Property=\"Regime.RegimeCode\" Comment=\"\" TypeComment=\"\" length=\"2\" />");
            var sourceNode = xmlSourceDoc.DocumentElement;

            var main = new MainCl();
            main.Regime.RegimeCode = "40";

            var targetDoc = new XmlDocument();
            targetDoc.LoadXml("<TestNode/>");
            var targetNode = targetDoc.DocumentElement;
            var elDocSave = new ElDocSave();
            // With RegimeCode set to "40", the target is expected to gain at least one child and
            // to read back exactly "40" as its text.
            elDocSave.WriteObjectDataToNode(sourceNode, main, targetNode);
            Assert.IsTrue(targetNode.ChildNodes.Count > 0);
            Assert.AreEqual("40", targetNode.InnerText);
        }

        [TestMethod]
        public void ElDocSave_CombineTagTest()
        {
            var xmlSourceDoc = new XmlDocument();
            // Same value as the simple test, split across two levels: the outer element selects
            // Regime, and the inner Property ".RegimeCode" starts with a dot. The test expects
            // that inner path to be read from the object the outer element selected, giving "40".
            xmlSourceDoc.LoadXml(@"<CustomsModeCode minOccurs=""0"" Object="""" Property=""Regime"" Comment="""" TypeComment="""" length=""2"">
<Internal minOccurs=""0"" Object="""" Property="".RegimeCode"" Comment="""" TypeComment="""" length=""2""/> </CustomsModeCode>");
            var sourceNode = xmlSourceDoc.DocumentElement;

            var main = new MainCl();
            main.Regime.RegimeCode = "40";

            var targetDoc = new XmlDocument();
            targetDoc.LoadXml("<TestNode/>");
            var targetNode = targetDoc.DocumentElement;
            var elDocSave = new ElDocSave();
            elDocSave.WriteObjectDataToNode(sourceNode, main, targetNode);
            Assert.IsTrue(targetNode.ChildNodes.Count > 0);
            Assert.AreEqual("40", targetNode.InnerText);
        }

        [TestMethod]
        public void ElDocSave_CombineListTest()
        {
            var xmlSourceDoc = new XmlDocument();
            // The outer Property names a list here, so the inner .RegimeCode template is expected
            // to be applied to each of the three RegimeCl items in order.
            xmlSourceDoc.LoadXml(@"<CustomsModeCode minOccurs=""0"" Object="""" Property=""RegimeList"" Comment="""" TypeComment="""" length=""2"">
<Internal minOccurs=""0"" Object="""" Property="".RegimeCode"" Comment="""" TypeComment="""" length=""2""/> </CustomsModeCode>");
            var sourceNode = xmlSourceDoc.DocumentElement;

            var main = new MainCl();

            var item = new RegimeCl { RegimeCode = "1" };
            main.RegimeList.Add(item);
            item = new RegimeCl { RegimeCode = "2" };
            main.RegimeList.Add(item);
            item = new RegimeCl { RegimeCode = "3" };
            main.RegimeList.Add(item);

            var targetDoc = new XmlDocument();
            // The target already holds a CustomsModeCode/Internal pair, and the call is made on
            // the inner Internal element, so the output for the items lands under that shared
            // parent.
            targetDoc.LoadXml("<CustomsModeCode><Internal></Internal></CustomsModeCode>");
            var targetNode = targetDoc.DocumentElement.FirstChild as XmlElement;
            
            var elDocSave = new ElDocSave();
            elDocSave.WriteObjectDataToNode(sourceNode, main, targetNode);
            Assert.IsTrue(targetNode.ChildNodes.Count > 0);
            targetNode.Attributes.RemoveAll();
            targetNode.ParentNode.Attributes.RemoveAll();
            // The parent's InnerText joins the text of all its descendants, so "123" shows all
            // three codes were written in list order with nothing extra.
            Assert.AreEqual("123", targetNode.ParentNode.InnerText);
        }


        /// <summary>
        /// Тестирует работу со списком строк
        /// </summary>
        [TestMethod]
        public void ElDocSave_SimpleListTest()
        {
            var xmlSourceDoc = new XmlDocument();
            // A Property of just "." on the inner template stands for the current list item
            // itself; a List<string> item has no member to select.
            xmlSourceDoc.LoadXml(@"<CustomsModeCode minOccurs=""0"" Object="""" Property=""StringList"" Comment="""" TypeComment="""" length=""2"">
<Internal minOccurs=""0"" Object="""" Property=""."" Comment="""" TypeComment="""" length=""2""/> </CustomsModeCode>");
            var sourceNode = xmlSourceDoc.DocumentElement;

            var main = new MainCl();
            main.StringList.Add("1");
            main.StringList.Add("2");
            main.StringList.Add("3");

            var targetDoc = new XmlDocument();
            targetDoc.LoadXml("<CustomsModeCode><Internal></Internal></CustomsModeCode>");
            var targetNode = targetDoc.DocumentElement.FirstChild as XmlElement;
            var elDocSave = new ElDocSave();
            elDocSave.WriteObjectDataToNode(sourceNode, main, targetNode);
            // The parent must end with exactly three children for three strings, so no extra empty
            // element may remain beside the written ones.
            Assert.IsTrue(targetNode.ParentNode.ChildNodes.Count == 3);
            Assert.AreEqual("123", targetNode.ParentNode.InnerText);
        }

        [TestMethod]
        public void ElDocSave_SimpleListTest2()
        {
            var xmlSourceDoc = new XmlDocument();
            // The root object passed in is the list itself, and the only template element has
            // Property ".". Each of the four strings is expected to become its own node under the
            // target's parent: four children, text "1234".
            xmlSourceDoc.LoadXml(@"<CustomsModeCode minOccurs=""0"" Object="""" Property=""."" Comment="""" TypeComment="""" length=""2""/>");
            var sourceNode = xmlSourceDoc.DocumentElement;

            var main = new List<string> { "1", "2", "3", "4" };

            var targetDoc = new XmlDocument();
            targetDoc.LoadXml("<CustomsModeCode><n></n></CustomsModeCode>");
            var targetNode = targetDoc.DocumentElement.FirstChild as XmlElement;
            var elDocSave = new ElDocSave();
            elDocSave.WriteObjectDataToNode(sourceNode, main, targetNode);
            Assert.IsTrue(targetNode.ParentNode.ChildNodes.Count == 4);
            Assert.AreEqual("1234", targetNode.ParentNode.InnerText);
        }

        [TestMethod]
        public void ElDocSave_SplitStringTest()
        {
            var xmlSourceDoc = new XmlDocument();
            // SplitStr = "20" on the inner template asks for BigString to be written in pieces;
            // the length attribute of 2 is present, yet the test expects the full text back.
            xmlSourceDoc.LoadXml(@"<CustomsModeCode minOccurs=""0"" Object="""" Property=""Regime"" Comment="""" TypeComment="""" length=""2"">
<Internal minOccurs=""0"" Object="""" Property="".BigString"" SplitStr = ""20"" Comment="""" TypeComment="""" length=""2""/> </CustomsModeCode>");
            var sourceNode = xmlSourceDoc.DocumentElement;
            var strBig = "Я шел спозаранку по чистой полянке Играя мячем при ходьбе....";
            var main = new MainCl();
            main.Regime.BigString = strBig;

            var targetDoc = new XmlDocument();
            targetDoc.LoadXml("<CustomsModeCode><n></n></CustomsModeCode>");
            var targetNode = targetDoc.DocumentElement.FirstChild as XmlElement;
            
            var elDocSave = new ElDocSave();
            elDocSave.WriteObjectDataToNode(sourceNode, main, targetNode);
            // strBig is 61 characters, so pieces of at most 20 give 20 + 20 + 20 + 1, the four
            // children the next assertion requires under targetNode.
            int nc = targetNode.ChildNodes.Count;
            Assert.IsTrue(nc == 4, $"Количество строк не совпадает {nc}!={4}");
            // The expected text is strBig.ToUpper(), so the writer is expected to upper-case the
            // value as well as split it, and the rejoined pieces must reproduce it with no
            // characters lost or added.
            Assert.AreEqual(targetNode.ParentNode.InnerText, strBig.ToUpper());
        }

        [TestMethod]
        public void ElDocSave_SplitBigStringTest()
        {
            var xmlSourceDoc = new XmlDocument();
            // Same nesting as the split test, but with SplitStr 10 and a much longer
            // multi-sentence text, checking that splitting stays lossless over many pieces.
            xmlSourceDoc.LoadXml(@"<CustomsModeCode minOccurs=""0"" Object="""" Property=""Regime"" Comment="""" TypeComment="""" length=""2"">
<Internal minOccurs=""0"" Object="""" Property="".BigString"" SplitStr = ""10"" Comment="""" TypeComment="""" length=""2""/> </CustomsModeCode>");
            var sourceNode = xmlSourceDoc.DocumentElement;

            var testStr = @"Я шел спозаранку по чистой полянке Играя мячем при ходьбе. И вдруг у овражка я встретил барашка, Который проблеял 'бе'. Давно я заметил, как только барашек Гуляющий сам по себе, Меня замечает и громко встречает Меня своим звонким 'бе'. Наверное этот весёлый барашек Меня подзывает к себе. Чтоб вместе по полю носиться на воле И громко горланить 'бе'. ";
            var main = new MainCl
            {
                Regime = { BigString = testStr }
            };
            
            var targetDoc = new XmlDocument();
            targetDoc.LoadXml("<CustomsModeCode></CustomsModeCode>");
            // targetNode is the document element here, so targetNode.ParentNode below is the
            // XmlDocument itself, and its InnerText covers everything written.
            var targetNode = targetDoc.DocumentElement;
            var elDocSave = new ElDocSave();
            elDocSave.WriteObjectDataToNode(sourceNode, main, targetNode);
            // Only the rejoined upper-cased text is checked, not the piece count; the message
            // repeats the expected string so a failure shows both texts side by side.
            Assert.IsTrue(string.Equals(targetNode.ParentNode.InnerText, @"Я шел спозаранку по чистой полянке Играя мячем при ходьбе. И вдруг у овражка я встретил барашка, Который проблеял 'бе'. Давно я заметил, как только барашек Гуляющий сам по себе, Меня замечает и громко встречает Меня своим звонким 'бе'. Наверное этот весёлый барашек Меня подзывает к себе. Чтоб вместе по полю носиться на воле И громко горланить 'бе'. ".ToUpper()), 
                $"NotEquals должно '{@"Я шел спозаранку по чистой полянке Играя мячем при ходьбе. И вдруг у овражка я встретил барашка, Который проблеял 'бе'. Давно я заметил, как только барашек Гуляющий сам по себе, Меня замечает и громко встречает Меня своим звонким 'бе'. Наверное этот весёлый барашек Меня подзывает к себе. Чтоб вместе по полю носиться на воле И громко горланить 'бе'. ".ToUpper()}' а оно '{targetNode.ParentNode.InnerText}'");
        }
    }
}
