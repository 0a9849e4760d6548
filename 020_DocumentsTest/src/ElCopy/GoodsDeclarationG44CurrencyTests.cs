/*
 * Checks the bindings in the GoodsDeclaration_v1_0.xml template by reading the file with LINQ to
 * XML, without loading any declaration data. The test finds the first PresentedDocDetails element
 * and then the first CAValueAmount beneath it. It asserts that a SectorValue under that element is
 * bound to .ProcessingGoodsCost, and that its direct SectorAttribute children bind currencyCode
 * and currencyCodeListId to .ElCurrencyCode and .ElCurrencyCodeListId. Every lookup compares local
 * names, so namespaces in the template do not affect matching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;
using FluentAssertions;

namespace DocumentsTest.ElCopy
{
    [TestClass]
    public class GoodsDeclarationG44CurrencyTests : BaseDbTest
    {
        [TestMethod]
        public void GoodsDeclaration_v1_0_G44_CAValueAmount_ShouldBind_ElCurrencyAttributes()
        {
            string templatePath = ResolveTemplatePath("GoodsDeclaration_v1_0.xml");
            XDocument document = XDocument.Load(templatePath);

            // FirstOrDefault takes the first match in document order, so if the template has
            // several PresentedDocDetails branches, only the first one is checked.
            XElement presentedDocDetails = document
                .Descendants()
                .FirstOrDefault(e => e.Name.LocalName == "PresentedDocDetails");

            Assert.IsNotNull(presentedDocDetails, "PresentedDocDetails не найден в шаблоне.");

            XElement candidate = presentedDocDetails
                .Descendants()
                .FirstOrDefault(e => e.Name.LocalName == "CAValueAmount");

            Assert.IsNotNull(candidate, "CAValueAmount не найден в ветке PresentedDocDetails.");

            XElement valueAmount = candidate;

            // A missing Property attribute becomes an empty string and the value is trimmed, so
            // surrounding whitespace in the template still matches while an absent binding fails.
            XElement processingCost = valueAmount
                .Descendants()
                .FirstOrDefault(e =>
                    e.Name.LocalName == "SectorValue" &&
                    ((string)e.Attribute("Property") ?? "").Trim() == ".ProcessingGoodsCost");

            processingCost.Should().NotBeNull("SectorValue должен быть привязан к .ProcessingGoodsCost.");

            // Only direct children are collected, so SectorAttribute nodes nested deeper under
            // CAValueAmount are ignored by both attribute lookups below.
            List<XElement> attributes = valueAmount
                .Elements()
                .Where(e => e.Name.LocalName == "SectorAttribute")
                .ToList();

            // The name is accepted either as a direct Name child in no namespace or as any
            // descendant whose local name is Name, so both flat and nested attribute layouts
            // match.
            XElement currencyCodeAttribute = attributes
                .FirstOrDefault(a => (string)a.Element(XName.Get("Name", "")) == "currencyCode"
                                     || a.Descendants().Any(n => n.Name.LocalName == "Name" && (string)n == "currencyCode"));

            // After the null check, the Property of the first Value descendant is compared; First
            // throws when there is no Value element, so that case fails with an exception rather
            // than with the assertion message.
            currencyCodeAttribute.Should().NotBeNull("должен быть SectorAttribute currencyCode.");
            ((string)currencyCodeAttribute.Descendants().First(e => e.Name.LocalName == "Value").Attribute("Property") ?? "")
                .Trim()
                .Should()
                .Be(".ElCurrencyCode", "currencyCode должен читаться из G44_Data.ElCurrencyCode.");

            // Unlike the currencyCode lookup, this one matches only a descendant Name element by
            // local name, in any namespace.
            XElement currencyCodeListIdAttribute = attributes
                .FirstOrDefault(a => a.Descendants().Any(n => n.Name.LocalName == "Name" && (string)n == "currencyCodeListId"));

            currencyCodeListIdAttribute.Should().NotBeNull("должен быть SectorAttribute currencyCodeListId.");
            ((string)currencyCodeListIdAttribute.Descendants().First(e => e.Name.LocalName == "Value").Attribute("Property") ?? "")
                .Trim()
                .Should()
                .Be(".ElCurrencyCodeListId", "currencyCodeListId должен читаться из G44_Data.ElCurrencyCodeListId.");
        }

        /// <summary>
        /// Returns the first path that exists, trying a Templates subfolder of the test assembly's
        /// directory before the directory itself; for example, from bin\Debug it tries
        /// bin\Debug\Templates\x.xml and then bin\Debug\x.xml. A null directory becomes empty,
        /// which makes both candidates relative to the current directory. If neither file exists,
        /// it throws FileNotFoundException listing both paths.
        /// </summary>
        private static string ResolveTemplatePath(string fileName)
        {
            string baseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string[] candidates = new[]
            {
                Path.Combine(baseDir ?? string.Empty, "Templates", fileName),
                Path.Combine(baseDir ?? string.Empty, fileName)
            };

            foreach (string candidate in candidates)
            {
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }

            throw new FileNotFoundException("Не найден шаблон " + fileName + " в каталогах: " + string.Join(", ", candidates));
        }
    }
}
