/*
 * Checks that the customs value declaration template v1.5 and its related templates keep the data
 * bindings required by a JSON mapping contract and by hard-coded expectations. It also checks that
 * exporting fixture documents through the old and new templates yields the same values. Templates
 * are parsed into flat lists of nodes or export targets whose paths are slash-joined local element
 * names from the root, and scopes are case-insensitive substrings of those paths. Dotted binding
 * paths are resolved by reflection over the DTS1 and DTS2 model types, with hint tables that
 * replace the declared type of MainObject. Each test gathers problems in a list of strings and
 * asserts once at the end, so a single run reports every violation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json;
using Sector.Core;
using UnitTests;
using System.Xml.Linq;

namespace DocumentsTest.ElCopy
{
    /// <summary>
    /// Every helper below is static and reads templates and the contract directly from disk, so the
    /// tests share no state beyond the files they locate. A template or contract file that cannot
    /// be located makes the resolver throw FileNotFoundException, which fails the test at once
    /// rather than being recorded as an issue.
    /// </summary>
    [TestClass]
    public class TemplateMappingContractTests : BaseDbTest
    {
        /// <summary>
        /// Bare file name only; ResolveContractPath turns it into a full path by probing several
        /// folders under and above the test output directory.
        /// </summary>
        private const string ContractFileName = "dts_goods_mapping_contract.json";

        /// <summary>
        /// Validates every context of the mapping contract against the parsed templates. Each
        /// distinct template is parsed once up front, and then ValidateContext checks each context
        /// against the cached node lists.
        /// </summary>
        [TestMethod]
        public void GoodsMappingContract_ShouldBeSatisfied_For_CustomsValueDeclaration_v1_5()
        {
            GoodsMappingContract contract = LoadContract();
            // Old and new template names from all contexts are merged into one list. Blank names
            // are dropped, and names that differ only in letter case collapse to a single entry so
            // that file is parsed only once.
            List<string> templateFiles = contract.Contexts
                .SelectMany(c => new[] { c.OldTemplate, c.NewTemplate })
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            // The cache uses the same case-insensitive comparer as the Distinct call above, so
            // ValidateContext finds a template whatever casing a context spells it with. A blank
            // template name never enters the cache, and ValidateContext reports it as not loaded.
            Dictionary<string, List<TemplateBindingNode>> templateCache = new Dictionary<string, List<TemplateBindingNode>>(StringComparer.OrdinalIgnoreCase);
            foreach (string templateFile in templateFiles)
            {
                string templatePath = ResolveTemplatePath(templateFile);
                templateCache[templateFile] = LoadTemplateNodes(templatePath);
            }

            // Issues from all contexts accumulate here, so one failing context does not hide
            // problems in the contexts after it.
            List<string> issues = new List<string>();
            foreach (MappingContext context in contract.Contexts)
            {
                ValidateContext(context, templateCache, issues);
            }

            // FluentAssertions fills the placeholders from the arguments, so the failure message
            // lists every violation on its own line.
            issues.Should().BeEmpty("mapping contract violations detected:{0}{1}", Environment.NewLine, string.Join(Environment.NewLine, issues));
        }

        /// <summary>
        /// Finds the first PresentedDocDetails element anywhere in the v1.0 goods declaration
        /// template. Within that branch it requires a SectorValue bound to ".CountryCode" whose
        /// pattern attribute is exactly the regular expression for two uppercase Latin letters.
        /// Elements are matched by local name, so XML namespaces do not affect the lookup.
        /// </summary>
        [TestMethod]
        public void GoodsDeclaration_v1_0_ShouldContain_G44PresentedDocument_CountryCodeMapping()
        {
            string templatePath = ResolveTemplatePath("GoodsDeclaration_v1_0.xml");
            XDocument doc = XDocument.Load(templatePath);
            XElement presentedDocDetails = doc
                .Descendants()
                .FirstOrDefault(e => string.Equals(e.Name.LocalName, "PresentedDocDetails", StringComparison.Ordinal));

            Assert.IsNotNull(presentedDocDetails, "Не найден узел PresentedDocDetails (ветка гр.44) в GoodsDeclaration_v1_0.xml.");

            // A missing Property attribute casts to null and is replaced by an empty string before
            // Trim, so elements without the attribute are skipped instead of throwing.
            XElement sectorValue = presentedDocDetails
                .Descendants()
                .FirstOrDefault(e => string.Equals(e.Name.LocalName, "SectorValue", StringComparison.Ordinal)
                                     && string.Equals((((string)e.Attribute("Property")) ?? string.Empty).Trim(), ".CountryCode", StringComparison.Ordinal));

            Assert.IsNotNull(sectorValue, "В ветке PresentedDocDetails отсутствует маппинг Property='.CountryCode'.");
            Assert.AreEqual("[A-Z]{2}", (((string)sectorValue.Attribute("pattern")) ?? string.Empty).Trim(), "CountryCode должен выгружаться как буквенный alpha-2 код.");
        }

        /// <summary>
        /// Takes every binding attribute (Property, dotted Object, ImportProperty) found under
        /// CVDGoodsItemDetails and requires it to resolve as a property chain on at least one model
        /// type. Relative paths are tried on the item types that fit their position in the
        /// template, and absolute paths are tried on the two document roots.
        /// </summary>
        [TestMethod]
        public void GoodsBindings_ShouldResolve_ToKnownModelPaths_For_CustomsValueDeclaration_v1_5()
        {
            string templatePath = ResolveTemplatePath("CustomsValueDeclaration_v1_5.xml");
            List<TemplateBindingAttributeNode> allBindings = LoadTemplateBindingAttributes(templatePath);
            List<TemplateBindingAttributeNode> goodsBindings = allBindings
                .Where(b => PathContains(b.Path, "CVDGoodsItemDetails"))
                .ToList();

            goodsBindings.Should().NotBeEmpty("goods scope must contain bound attributes in template");

            // One template serves both document models, so each scope has a DTS1 root and a DTS2
            // root. A binding only has to resolve on one of them.
            List<PathValidationRoot> goodsRoots = new List<PathValidationRoot>
            {
                new PathValidationRoot(
                    "DTS1 goods",
                    typeof(GoodyCost),
                    CreateMainObjectHints(typeof(GoodyCost), typeof(DTS1))),
                new PathValidationRoot(
                    "DTS2 goods",
                    typeof(GoodsCustomsCostType),
                    CreateMainObjectHints(typeof(GoodsCustomsCostType), typeof(DTSout_CUType)))
            };

            // Used for relative bindings nested inside CVDCurrencyExchangeDetails, where the
            // current object is a currency row rather than a goods item.
            List<PathValidationRoot> currencyExchangeRoots = new List<PathValidationRoot>
            {
                new PathValidationRoot(
                    "DTS1 currency-exchange item",
                    typeof(RecalcInfoItem),
                    CreateMainObjectHints(typeof(RecalcInfoItem), typeof(DTS1))),
                new PathValidationRoot(
                    "DTS2 currency-exchange item",
                    typeof(DTSCurrencyPaymentType),
                    CreateMainObjectHints(typeof(DTSCurrencyPaymentType), typeof(DTSout_CUType)))
            };

            // Used for relative bindings nested inside CVDAdditionalInformationDetails, where the
            // current object is an additional-information row.
            List<PathValidationRoot> additionalInfoRoots = new List<PathValidationRoot>
            {
                new PathValidationRoot(
                    "DTS1 additional-info item",
                    typeof(AdditionalDataItem),
                    CreateMainObjectHints(typeof(AdditionalDataItem), typeof(DTS1))),
                new PathValidationRoot(
                    "DTS2 additional-info item",
                    typeof(AdditionalDataType),
                    CreateMainObjectHints(typeof(AdditionalDataType), typeof(DTSout_CUType)))
            };

            // Paths that do not start with a dot are resolved from the document type itself. Only
            // the document-level MainObject hint applies there.
            List<PathValidationRoot> docRoots = new List<PathValidationRoot>
            {
                new PathValidationRoot("DTS1 root", typeof(DTS1), CreateDocumentRootHints(typeof(DTS1))),
                new PathValidationRoot("DTS2 root", typeof(DTSout_CUType), CreateDocumentRootHints(typeof(DTSout_CUType))),
            };

            List<string> issues = new List<string>();
            foreach (TemplateBindingAttributeNode binding in goodsBindings)
            {
                // For example, ".CurrencyAmount" at
                // ".../CVDCurrencyExchangeDetails/CAValueAmount/SectorValue" is tried on
                // RecalcInfoItem and then on DTSCurrencyPaymentType. ".GTDGoodsNumber" at
                // ".../CVDGoodsItemDetails/ConsignmentItemOrdinal" is tried on GoodyCost and then
                // on GoodsCustomsCostType.
                List<PathValidationRoot> roots = IsRelativeBindingPath(binding.AttributeValue)
                    ? SelectRelativeGoodsRootsForPath(
                        binding.Path,
                        goodsRoots,
                        currencyExchangeRoots,
                        additionalInfoRoots)
                    : docRoots;

                // The loop stops at the first root that resolves the binding. Errors are collected
                // only from roots that failed, and they are reported only if none of the roots
                // succeeded.
                bool resolvedInAtLeastOneRoot = false;
                List<string> perRootErrors = new List<string>();
                foreach (PathValidationRoot root in roots)
                {
                    string error;
                    if (TryResolveBindingPath(binding.AttributeValue, root, out error))
                    {
                        resolvedInAtLeastOneRoot = true;
                        break;
                    }

                    perRootErrors.Add(root.Name + ": " + error);
                }

                if (!resolvedInAtLeastOneRoot)
                {
                    // Each issue carries the attribute name, its value, the template path, the
                    // source line and the element's Comment attribute, so the offending template
                    // element can be found directly.
                    issues.Add(string.Format(
                        "[{0}] '{1}' at {2}:{3} (Comment='{4}'). {5}",
                        binding.AttributeName,
                        binding.AttributeValue,
                        binding.Path,
                        binding.LineNumber,
                        binding.Comment,
                        string.Join(" | ", perRootErrors)));
                }
            }

            issues.Should().BeEmpty(
                "invalid binding paths detected in goods scope:{0}{1}",
                Environment.NewLine,
                string.Join(Environment.NewLine, issues));
        }

        /// <summary>
        /// For each DTS2 method branch, checks three things: the branch exists, the listed leaf
        /// properties are bound somewhere inside it, and every listed container tag carries a
        /// non-empty Property that resolves on the DTS2 goods type.
        /// </summary>
        [TestMethod]
        public void Dts2AdditionalMethodSections_ShouldKeepExpectedBindings_For_CustomsValueDeclaration_v1_5()
        {
            string templatePath = ResolveTemplatePath("CustomsValueDeclaration_v1_5.xml");
            List<TemplateBindingNode> nodes = LoadTemplateNodes(templatePath);

            // Each check holds a name, a scope matched as a case-insensitive substring, the
            // container tags required inside the scope, and the exact Property values that must
            // occur. A scope also matches every deeper node, so the checks cover the whole branch.
            List<MethodSectionCheck> methodChecks = new List<MethodSectionCheck>
            {
                new MethodSectionCheck(
                    "dts2_method236",
                    "CVDGoodsItemDetails/CVDMethod236CalculationDetails",
                    new[] { "CVDMethod236CalculationDetails", "DeductionAdjustmentsDetails", "AdditionsAdjustmentsDetails", "IdenticalGoodsMeasureDetails", "GoodsMeasureDetails" },
                    new[]
                    {
                        ".DTS_CUCustomsCostCalculation.ElDTSMethod236.Method2Basis.IdenticalDealNationalAmount",
                        ".DTS_CUCustomsCostCalculation.ElDTSMethod236.Method2DealCorrect.TotalDealCorrect",
                        ".DTS_CUCustomsCostCalculation.ElDTSMethod236.DeclaratedGoodsQuantity.QuantityGoods"
                    }),
                new MethodSectionCheck(
                    "dts2_method46",
                    "CVDGoodsItemDetails/CVDMethod46CalculationDetails",
                    new[] { "CVDMethod46CalculationDetails", "GoodsMeasureDetails" },
                    new[]
                    {
                        ".DTS_CUCustomsCostCalculation.ElDTSMethod46.Method46Basis.IdenticalDealNationalPrice",
                        ".DTS_CUCustomsCostCalculation.ElDTSMethod46.Method46Deduction.TotalDeductionAmount",
                        ".DTS_CUCustomsCostCalculation.ElDTSMethod46.DeclaratedGoodsQuantity.QuantityGoods"
                    }),
                new MethodSectionCheck(
                    "dts2_method56",
                    "CVDGoodsItemDetails/CVDMethod56CalculationDetails",
                    new[] { "CVDMethod56CalculationDetails" },
                    new[]
                    {
                        ".DTS_CUCustomsCostCalculation.ElDTSMethod56.Method56Basis.ProductionStoreExpense",
                        ".DTS_CUCustomsCostCalculation.ElDTSMethod56.Method56Basis.CommerceExpense",
                        ".DTS_CUCustomsCostCalculation.ElDTSMethod56.Method56Basis.InsuranceCharges"
                    })
            };

            // Containers are resolved against the DTS2 goods type only, unlike the goods-binding
            // test, which also accepts DTS1.
            PathValidationRoot dts2GoodsRoot = new PathValidationRoot(
                "DTS2 goods",
                typeof(GoodsCustomsCostType),
                CreateMainObjectHints(typeof(GoodsCustomsCostType), typeof(DTSout_CUType)));

            List<string> issues = new List<string>();
            foreach (MethodSectionCheck check in methodChecks)
            {
                // The branch element itself is part of the scope because its own path ends with
                // the scope string. This is why the branch tag can appear in the required
                // container list.
                List<TemplateBindingNode> scopeNodes = nodes
                    .Where(n => PathContains(n.Path, check.ScopePath))
                    .ToList();

                if (scopeNodes.Count == 0)
                {
                    issues.Add(string.Format("[{0}] Scope '{1}' not found in template.", check.Name, check.ScopePath));
                    continue;
                }

                // Only non-blank Property values are collected. The comparison is ordinal, so a
                // difference in case or a stray dot counts as a missing property.
                HashSet<string> actualProperties = new HashSet<string>(
                    scopeNodes.Where(n => !string.IsNullOrWhiteSpace(n.Property)).Select(n => n.Property),
                    StringComparer.Ordinal);

                foreach (string expectedProperty in check.ExpectedProperties)
                {
                    if (!actualProperties.Contains(expectedProperty))
                    {
                        issues.Add(string.Format("[{0}] Missing expected property '{1}' in scope '{2}'.", check.Name, expectedProperty, check.ScopePath));
                    }
                }

                // A container tag may occur several times inside one scope under different
                // parents. Every occurrence must have a Property, and each one is checked
                // separately.
                foreach (string requiredContainerTag in check.RequiredContainerTags)
                {
                    List<TemplateBindingNode> containerNodes = scopeNodes
                        .Where(n => string.Equals(n.Tag, requiredContainerTag, StringComparison.Ordinal))
                        .ToList();

                    if (containerNodes.Count == 0)
                    {
                        issues.Add(string.Format("[{0}] Required container tag '{1}' not found in scope '{2}'.",
                            check.Name, requiredContainerTag, check.ScopePath));
                        continue;
                    }

                    foreach (TemplateBindingNode containerNode in containerNodes)
                    {
                        if (string.IsNullOrWhiteSpace(containerNode.Property))
                        {
                            issues.Add(string.Format("[{0}] Container '{1}' has empty Property at path '{2}'.",
                                check.Name, containerNode.Tag, containerNode.Path));
                            continue;
                        }

                        string error;
                        // TryResolveBindingPath accepts "." as valid, so a container bound to the
                        // current object passes without any reflection.
                        if (!TryResolveBindingPath(containerNode.Property, dts2GoodsRoot, out error))
                        {
                            issues.Add(string.Format("[{0}] Container '{1}' has invalid Property '{2}' at '{3}': {4}",
                                check.Name, containerNode.Tag, containerNode.Property, containerNode.Path, error));
                        }
                    }
                }
            }

            issues.Should().BeEmpty(
                "dts2 additional method sections must keep explicit and valid bindings:{0}{1}",
                Environment.NewLine,
                string.Join(Environment.NewLine, issues));
        }

        /// <summary>
        /// Looks at the first CVDGoodsItemDetails element only, and only at its direct children.
        /// All four method branch tags must be present there, and each branch must carry
        /// ChoiceElement equal to "1" after trimming.
        /// </summary>
        [TestMethod]
        public void CvdGoodsMethodBranches_ShouldBeMarked_AsChoiceGroup_For_CustomsValueDeclaration_v1_5()
        {
            string templatePath = ResolveTemplatePath("CustomsValueDeclaration_v1_5.xml");
            XDocument doc = XDocument.Load(templatePath);
            XElement goodsDetails = doc.Descendants().FirstOrDefault(e =>
                string.Equals(e.Name.LocalName, "CVDGoodsItemDetails", StringComparison.Ordinal));

            // Should().NotBeNull throws when the section is absent, so the lines below never
            // dereference a null element.
            goodsDetails.Should().NotBeNull("template must contain CVDGoodsItemDetails section for method-specific goods export");

            HashSet<string> methodTags = new HashSet<string>(StringComparer.Ordinal)
            {
                "CVDMethod1CalculationDetails",
                "CVDMethod236CalculationDetails",
                "CVDMethod46CalculationDetails",
                "CVDMethod56CalculationDetails"
            };

            List<XElement> methodBranches = goodsDetails.Elements()
                .Where(e => methodTags.Contains(e.Name.LocalName))
                .ToList();

            methodBranches.Should().NotBeEmpty("goods node must expose method-specific calculation branches");

            // A tag counts as missing when no direct child has that exact local name. Nested
            // occurrences deeper in the tree do not count.
            List<string> missingBranches = methodTags
                .Where(tag => methodBranches.All(e => !string.Equals(e.Name.LocalName, tag, StringComparison.Ordinal)))
                .ToList();
            missingBranches.Should().BeEmpty("missing method branch tags under CVDGoodsItemDetails:{0}{1}", Environment.NewLine, string.Join(Environment.NewLine, missingBranches));

            // Offending branches are reported by their root-first path, for example
            // "CustomsValueDeclaration/CVDGoodsItemDetails/CVDMethod46CalculationDetails".
            // AncestorsAndSelf yields the element first, which is why the sequence is reversed.
            List<string> missingChoiceFlags = methodBranches
                .Where(e => !string.Equals((((string)e.Attribute("ChoiceElement")) ?? string.Empty).Trim(), "1", StringComparison.Ordinal))
                .Select(e => string.Join("/", e.AncestorsAndSelf().Reverse().Select(a => a.Name.LocalName)))
                .ToList();
            missingChoiceFlags.Should().BeEmpty("goods method branches must be marked with ChoiceElement='1' to preserve one-of branch semantics:{0}{1}",
                Environment.NewLine, string.Join(Environment.NewLine, missingChoiceFlags));
        }

        /// <summary>
        /// Pins the bindings of the common (non-method) part of the goods item. Each expected
        /// template path must exist, and at least one node at that path must carry the expected
        /// Property. Relative properties must then resolve on every model root of their scope, not
        /// just on one.
        /// </summary>
        [TestMethod]
        public void CvdGoodsCommonBindings_ShouldKeepExpectedMappings_For_CustomsValueDeclaration_v1_5()
        {
            string templatePath = ResolveTemplatePath("CustomsValueDeclaration_v1_5.xml");
            List<TemplateBindingNode> nodes = LoadTemplateNodes(templatePath);

            // Several entries share a path because the template repeats that element.
            // CustomsValueAmount, for example, appears once with national and once with dollar
            // bindings. Each entry is satisfied by any node at the path.
            List<ExpectedBinding> expected = new List<ExpectedBinding>
            {
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/ConsignmentItemOrdinal", ".GTDGoodsNumber"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/PageOrdinal", ".SheetNumber"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CommodityCode", ".GoodsTNVEDCode"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/ValuationMethodCode/SectorAttribute/Value", ".MainObject.ElValuationMethodCodeListId"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/ValuationMethodCode/SectorValue", ".MethodNumberCode"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/BaseValuationMethodCode/SectorAttribute/Value", ".MainObject.ElValuationMethodCodeListId"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/BaseValuationMethodCode/SectorValue", ".BaseMethodNumberCode"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CustomsValueAmount/SectorAttribute/Value", ".MainObject.CurrencyCode"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CustomsValueAmount/SectorAttribute/Value", ".MainObject.ElUsdCurrencyCode"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CustomsValueAmount/SectorAttribute/Value", ".MainObject.ElCurrencyCodeListId"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CustomsValueAmount/SectorValue", ".NationalDeclaredCustomsCost"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CustomsValueAmount/SectorValue", ".DollarDeclaredCustomsCost"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/ExchangeRate/SectorAttribute/Value", ".MainObject.CurrencyCode"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/ExchangeRate/SectorAttribute/Value", ".MainObject.ElCurrencyCodeListId"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/ExchangeRate/SectorAttribute/Value", ".MainObject.ElCurrencyScaleNumber"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/ExchangeRate/SectorValue", ".MainObject.USDRate"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDCurrencyExchangeDetails", ".DTSCurrencyPayment"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDCurrencyExchangeDetails/DocumentBoxId", ".PositionsNumber"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDCurrencyExchangeDetails/CAValueAmount/SectorValue", ".CurrencyAmount"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDCurrencyExchangeDetails/ExchangeRate/SectorAttribute/Value", ".CurrencyScaleNumber"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDCurrencyExchangeDetails/ExchangeRate/SectorValue", ".CurrencyRate"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDAdditionalInformationDetails", ".AdditionalData"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDAdditionalInformationDetails/CVDAdditionalInformationKindCode", ".CVDAdditionalInformationKindCode"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDAdditionalInformationDetails/DescriptionText", ".AdditionalInformation"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDAdditionalInformationDetails/CustomsDocIdDetails/CustomsOfficeCode", ".CustomsDocOfficeCode"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDAdditionalInformationDetails/CustomsDocIdDetails/DocCreationDate", ".CustomsDocCreationDate"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDAdditionalInformationDetails/CustomsDocIdDetails/CustomsDocumentId", ".CustomsDocumentId"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDAdditionalInformationDetails/CustomsDocIdDetails/CustomsDocumentOrdinalId", ".CustomsDocumentOrdinalId"),
                new ExpectedBinding("CustomsValueDeclaration/CVDGoodsItemDetails/CVDAdditionalInformationDetails/DTConsignmentItemOrdinal", ".DTConsignmentItemOrdinal"),
            };

            List<PathValidationRoot> goodsRoots = new List<PathValidationRoot>
            {
                new PathValidationRoot(
                    "DTS1 goods",
                    typeof(GoodyCost),
                    CreateMainObjectHints(typeof(GoodyCost), typeof(DTS1))),
                new PathValidationRoot(
                    "DTS2 goods",
                    typeof(GoodsCustomsCostType),
                    CreateMainObjectHints(typeof(GoodsCustomsCostType), typeof(DTSout_CUType)))
            };

            List<PathValidationRoot> currencyExchangeRoots = new List<PathValidationRoot>
            {
                new PathValidationRoot(
                    "DTS1 currency-exchange item",
                    typeof(RecalcInfoItem),
                    CreateMainObjectHints(typeof(RecalcInfoItem), typeof(DTS1))),
                new PathValidationRoot(
                    "DTS2 currency-exchange item",
                    typeof(DTSCurrencyPaymentType),
                    CreateMainObjectHints(typeof(DTSCurrencyPaymentType), typeof(DTSout_CUType)))
            };

            List<PathValidationRoot> additionalInfoRoots = new List<PathValidationRoot>
            {
                new PathValidationRoot(
                    "DTS1 additional-info item",
                    typeof(AdditionalDataItem),
                    CreateMainObjectHints(typeof(AdditionalDataItem), typeof(DTS1))),
                new PathValidationRoot(
                    "DTS2 additional-info item",
                    typeof(AdditionalDataType),
                    CreateMainObjectHints(typeof(AdditionalDataType), typeof(DTSout_CUType)))
            };

            List<string> issues = new List<string>();
            foreach (ExpectedBinding expectation in expected)
            {
                // Unlike the substring scopes elsewhere, this is an exact, ordinal, full-path
                // match from the root. Renaming or moving any ancestor element therefore breaks
                // it.
                List<TemplateBindingNode> nodesAtPath = nodes
                    .Where(n => string.Equals(n.Path, expectation.Path, StringComparison.Ordinal))
                    .ToList();

                if (nodesAtPath.Count == 0)
                {
                    issues.Add(string.Format("Expected node '{0}' not found in CVD goods common section.", expectation.Path));
                    continue;
                }

                // When the property is absent, the message lists all Property values found at that
                // path, which shows at a glance what the template binds instead.
                if (!nodesAtPath.Any(n => string.Equals(n.Property, expectation.Property, StringComparison.Ordinal)))
                {
                    issues.Add(string.Format(
                        "Expected Property '{0}' at '{1}', actual: [{2}]",
                        expectation.Property,
                        expectation.Path,
                        string.Join(", ", nodesAtPath.Select(n => "'" + n.Property + "'"))));
                    continue;
                }

                // Only relative bindings are checked by reflection here. Absolute ones count as
                // satisfied once they appear in the template.
                if (!IsRelativeBindingPath(expectation.Property))
                {
                    continue;
                }

                // Unlike the goods-binding test, each root in the chosen group must resolve the
                // property, so the binding has to exist on both the DTS1 and the DTS2 model.
                List<PathValidationRoot> samGoodsRoots = SelectRelativeGoodsRootsForPath(
                    expectation.Path,
                    goodsRoots,
                    currencyExchangeRoots,
                    additionalInfoRoots);
                foreach (PathValidationRoot goodsRoot in samGoodsRoots)
                {
                    string error;
                    if (!TryResolveBindingPath(expectation.Property, goodsRoot, out error))
                    {
                        issues.Add(string.Format("Property '{0}' at '{1}' is invalid for {2}: {3}", expectation.Property, expectation.Path, goodsRoot.Name, error));
                    }
                }
            }

            issues.Should().BeEmpty("CVD goods common bindings must remain explicit and valid for DTS1/DTS2:{0}{1}",
                Environment.NewLine, string.Join(Environment.NewLine, issues));
        }

        /// <summary>
        /// Selects the Value nodes under CVDGoodsItemDetails whose Comment contains the fixed
        /// Russian marker phrase, matched case-insensitively. The test requires at least one such
        /// node, and each one must carry a Property that resolves on a root suited to its position.
        /// </summary>
        [TestMethod]
        public void CvdGoodsScaleNumberBindings_ShouldBeExplicit_AndResolvable_For_CustomsValueDeclaration_v1_5()
        {
            string templatePath = ResolveTemplatePath("CustomsValueDeclaration_v1_5.xml");
            List<TemplateBindingNode> nodes = LoadTemplateNodes(templatePath);

            List<TemplateBindingNode> scaleBindings = nodes
                .Where(n => PathContains(n.Path, "CVDGoodsItemDetails"))
                .Where(n => string.Equals(n.Tag, "Value", StringComparison.Ordinal))
                .Where(n => !string.IsNullOrWhiteSpace(n.Comment) && n.Comment.IndexOf("Масштаб денежной суммы", StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();

            // An empty selection fails here, so renaming the marker comment in the template breaks
            // this test even when the bindings themselves are intact.
            scaleBindings.Should().NotBeEmpty("goods template must explicitly bind scaleNumber for exchange rates");

            List<PathValidationRoot> goodsRoots = new List<PathValidationRoot>
            {
                new PathValidationRoot(
                    "DTS1 goods",
                    typeof(GoodyCost),
                    CreateMainObjectHints(typeof(GoodyCost), typeof(DTS1))),
                new PathValidationRoot(
                    "DTS2 goods",
                    typeof(GoodsCustomsCostType),
                    CreateMainObjectHints(typeof(GoodsCustomsCostType), typeof(DTSout_CUType)))
            };

            List<PathValidationRoot> currencyExchangeRoots = new List<PathValidationRoot>
            {
                new PathValidationRoot(
                    "DTS1 currency-exchange item",
                    typeof(RecalcInfoItem),
                    CreateMainObjectHints(typeof(RecalcInfoItem), typeof(DTS1))),
                new PathValidationRoot(
                    "DTS2 currency-exchange item",
                    typeof(DTSCurrencyPaymentType),
                    CreateMainObjectHints(typeof(DTSCurrencyPaymentType), typeof(DTSout_CUType)))
            };

            List<PathValidationRoot> additionalInfoRoots = new List<PathValidationRoot>
            {
                new PathValidationRoot(
                    "DTS1 additional-info item",
                    typeof(AdditionalDataItem),
                    CreateMainObjectHints(typeof(AdditionalDataItem), typeof(DTS1))),
                new PathValidationRoot(
                    "DTS2 additional-info item",
                    typeof(AdditionalDataType),
                    CreateMainObjectHints(typeof(AdditionalDataType), typeof(DTSout_CUType)))
            };

            List<string> issues = new List<string>();
            foreach (TemplateBindingNode scaleBinding in scaleBindings)
            {
                // Blank bindings are reported with their source line and are not passed to the
                // resolver, which would otherwise accept them as valid.
                if (string.IsNullOrWhiteSpace(scaleBinding.Property))
                {
                    issues.Add(string.Format("scaleNumber binding is empty at '{0}' (Line={1}).", scaleBinding.Path, scaleBinding.LineNumber));
                    continue;
                }

                // As in the goods-binding test, one resolving root out of the chosen group is
                // enough.
                List<PathValidationRoot> roots = SelectRelativeGoodsRootsForPath(
                    scaleBinding.Path,
                    goodsRoots,
                    currencyExchangeRoots,
                    additionalInfoRoots);

                bool resolved = false;
                List<string> errors = new List<string>();
                foreach (PathValidationRoot root in roots)
                {
                    string error;
                    if (TryResolveBindingPath(scaleBinding.Property, root, out error))
                    {
                        resolved = true;
                        break;
                    }

                    errors.Add(root.Name + ": " + error);
                }

                if (!resolved)
                {
                    issues.Add(string.Format(
                        "scaleNumber property '{0}' at '{1}' is invalid. {2}",
                        scaleBinding.Property,
                        scaleBinding.Path,
                        string.Join(" | ", errors)));
                }
            }

            issues.Should().BeEmpty("scaleNumber goods bindings must be explicit and valid:{0}{1}",
                Environment.NewLine, string.Join(Environment.NewLine, issues));
        }

        /// <summary>
        /// Each expected scale is the base-ten exponent of the currency quantity: 1 gives 0, 10
        /// gives 1, 100 gives 2 and 1000 gives 3. A quantity of 0 is expected to give 0 as well.
        /// </summary>
        [TestMethod]
        public void GoodsScaleNumber_ShouldBe_ExponentOfTen_FromCurrencyQuantity()
        {
            var checks = new[]
            {
                new { CurrencyCode = "USD", Quantity = 1, ExpectedScale = 0 },
                new { CurrencyCode = "EUR", Quantity = 1, ExpectedScale = 0 },
                new { CurrencyCode = "AMD", Quantity = 10, ExpectedScale = 1 },
                new { CurrencyCode = "HUF", Quantity = 10, ExpectedScale = 1 },
                new { CurrencyCode = "UZS", Quantity = 100, ExpectedScale = 2 },
                new { CurrencyCode = "KRW", Quantity = 100, ExpectedScale = 2 },
                new { CurrencyCode = "IRR", Quantity = 1000, ExpectedScale = 3 },
                new { CurrencyCode = "KZT", Quantity = 0, ExpectedScale = 0 }
            };

            foreach (var check in checks)
            {
                // The payment is built with a null owner. IsLoaded is written first in the
                // initializer, and initializers assign in the order they are written, so the
                // currency fields are set while IsLoaded is already false.
                DTSCurrencyPaymentType payment = new DTSCurrencyPaymentType((SaveObject)null)
                {
                    IsLoaded = false,
                    CurrencyCode = check.CurrencyCode,
                    CurrencyQuantity = check.Quantity
                };

                int actualScale = payment.CurrencyScaleNumber;
                actualScale.Should().Be(
                    check.ExpectedScale,
                    "scaleNumber must be exponent of 10 for currency {0} with quantity {1}",
                    check.CurrencyCode,
                    check.Quantity);
            }
        }

        /// <summary>
        /// For a DTS1 and a DTS2 fixture, exports the document through its old template and through
        /// the v1.5 template, then compares several things: the common goods values under each
        /// listed mapping, the number of additional-information and currency rows, and the
        /// additional-information kind codes. Any old export of the additional TNVED code is also
        /// flagged.
        /// </summary>
        [TestMethod]
        public void GoodsCommonExport_ShouldMatch_OldTemplates_For_Dts1_And_Dts2()
        {
            string newTemplate = ResolveTemplatePath("CustomsValueDeclaration_v1_5.xml");
            List<string> issues = new List<string>();

            // The two string arrays are root-first element paths in the old output, used to count
            // additional-data and currency rows. The mapping lists pair each old binding property
            // with the one expected to carry the same value in the new template.
            List<GoodsCommonExportScenario> scenarios = new List<GoodsCommonExportScenario>
            {
                new GoodsCommonExportScenario(
                    "DTS1 common",
                    "elDTS1_5_12_0.xml",
                    () => CreateDts1Method1Document(),
                    new[] { "DTSout_CU", "DTSout_CUGoodsCustomsCost", "AdditionalData" },
                    new[] { "DTSout_CU", "DTSout_CUGoodsCustomsCost", "DTSCurrencyPayment" },
                    new List<PropertyMapping>
                    {
                        new PropertyMapping { OldProperty = ".ElSheetNumber", NewProperty = ".SheetNumber" },
                        new PropertyMapping { OldProperty = ".GoodyNum", NewProperty = ".GTDGoodsNumber" },
                        new PropertyMapping { OldProperty = ".TNVED", NewProperty = ".GoodsTNVEDCode" },
                        new PropertyMapping { OldProperty = ".MethodNumberCode", NewProperty = ".MethodNumberCode" },
                        new PropertyMapping { OldProperty = ".G25a", NewProperty = ".NationalDeclaredCustomsCost" },
                        new PropertyMapping { OldProperty = ".G25b", NewProperty = ".DollarDeclaredCustomsCost" },
                        new PropertyMapping { OldProperty = ".AdditionalInformation", NewProperty = ".AdditionalInformation" },
                        new PropertyMapping { OldProperty = ".Position", NewProperty = ".PositionsNumber" },
                        new PropertyMapping { OldProperty = ".El_Summa", NewProperty = ".CurrencyAmount" },
                        new PropertyMapping { OldProperty = ".CurrencyCode", NewProperty = ".CurrencyCode" },
                        new PropertyMapping { OldProperty = ".CurrencyRate", NewProperty = ".CurrencyRate" },
                    }),
                new GoodsCommonExportScenario(
                    "DTS2 common",
                    "elDTS2_5_12_0.xml",
                    () => CreateDts2Document("1", null),
                    new[] { "DTSout_CU", "DTSout_CUGoodsCustomsCost", "AdditionalData" },
                    new[] { "DTSout_CU", "DTSout_CUGoodsCustomsCost", "DTSCurrencyPayment" },
                    new List<PropertyMapping>
                    {
                        new PropertyMapping { OldProperty = ".SheetNumber", NewProperty = ".SheetNumber" },
                        new PropertyMapping { OldProperty = ".GTDGoodsNumber", NewProperty = ".GTDGoodsNumber" },
                        new PropertyMapping { OldProperty = ".GoodsTNVEDCode", NewProperty = ".GoodsTNVEDCode" },
                        new PropertyMapping { OldProperty = ".MethodNumberCode", NewProperty = ".MethodNumberCode" },
                        new PropertyMapping { OldProperty = ".BaseMethodNumberCode", NewProperty = ".BaseMethodNumberCode" },
                        new PropertyMapping { OldProperty = ".NationalDeclaredCustomsCost", NewProperty = ".NationalDeclaredCustomsCost" },
                        new PropertyMapping { OldProperty = ".DollarDeclaredCustomsCost", NewProperty = ".DollarDeclaredCustomsCost" },
                        new PropertyMapping { OldProperty = ".AdditionalInformation", NewProperty = ".AdditionalInformation" },
                        new PropertyMapping { OldProperty = ".PositionsNumber", NewProperty = ".PositionsNumber" },
                        new PropertyMapping { OldProperty = ".CurrencyAmount", NewProperty = ".CurrencyAmount" },
                        new PropertyMapping { OldProperty = ".CurrencyCode", NewProperty = ".CurrencyCode" },
                        new PropertyMapping { OldProperty = ".CurrencyRate", NewProperty = ".CurrencyRate" },
                    })
            };

            foreach (GoodsCommonExportScenario scenario in scenarios)
            {
                string oldTemplate = ResolveTemplatePath(scenario.OldTemplate);

                // CreateDocument runs once per export, so the old and new templates each receive a
                // freshly built document.
                XDocument oldXml = ExportDocumentToXDocument(scenario.CreateDocument(), oldTemplate, scenario.Name + "_old", issues);
                XDocument newXml = ExportDocumentToXDocument(scenario.CreateDocument(), newTemplate, scenario.Name + "_new", issues);

                // ExportDocumentToXDocument has already recorded why an export failed, so the
                // comparison is skipped without adding another issue.
                if (oldXml == null || newXml == null)
                {
                    continue;
                }

                // The old scope is the goods cost section without its calculation subtree. The new
                // scope is CVDGoodsItemDetails without any of the four method branches. Only the
                // common per-item bindings are therefore compared.
                List<ExportBindingTarget> oldGoodsBindings = LoadExportBindingTargets(oldTemplate)
                    .Where(b => PathContains(b.TemplatePath, "DTSout_CUGoodsCustomsCost"))
                    .Where(b => !PathContains(b.TemplatePath, "DTS_CUCustomsCostCalculation"))
                    .ToList();
                List<ExportBindingTarget> newGoodsBindings = LoadExportBindingTargets(newTemplate)
                    .Where(b => PathContains(b.TemplatePath, "CVDGoodsItemDetails"))
                    .Where(b => !PathContains(b.TemplatePath, "CVDMethod1CalculationDetails"))
                    .Where(b => !PathContains(b.TemplatePath, "CVDMethod236CalculationDetails"))
                    .Where(b => !PathContains(b.TemplatePath, "CVDMethod46CalculationDetails"))
                    .Where(b => !PathContains(b.TemplatePath, "CVDMethod56CalculationDetails"))
                    .ToList();

                foreach (PropertyMapping mapping in scenario.PropertyMappings)
                {
                    // A mapping constrains the new template only when the old export actually
                    // produced a value for the old property. Mappings whose old side is empty are
                    // skipped.
                    List<string> oldValues = ExtractBoundValues(oldXml, oldGoodsBindings, mapping.OldProperty);
                    if (oldValues.Count == 0)
                    {
                        continue;
                    }

                    List<string> newValues = ExtractBoundValues(newXml, newGoodsBindings, mapping.NewProperty);
                    // Normalization removes duplicates and sorts, so the comparison works on sets.
                    // For example, old ["5001.00", "5001"] and new ["5001"] both become ["5001"].
                    List<string> normalizedOld = NormalizeValuesForComparison(mapping.OldProperty, oldValues);
                    List<string> normalizedNew = NormalizeValuesForComparison(mapping.NewProperty, newValues);

                    if (!normalizedOld.SequenceEqual(normalizedNew, StringComparer.Ordinal))
                    {
                        issues.Add(string.Format(
                            "[{0}] value mismatch old '{1}' -> new '{2}'. old=[{3}] new=[{4}]",
                            scenario.Name,
                            mapping.OldProperty,
                            mapping.NewProperty,
                            string.Join(", ", normalizedOld),
                            string.Join(", ", normalizedNew)));
                    }
                }

                // Rows are counted at fixed root-first element paths. A mismatch means the two
                // templates emit a different number of additional-information blocks for the same
                // document.
                int oldAdditionalCountCheck = FindElementsByLocalPath(oldXml, scenario.OldAdditionalPath).Count();
                int newAdditionalCountCheck = FindElementsByLocalPath(
                    newXml,
                    new[] { "CustomsValueDeclaration", "CVDGoodsItemDetails", "CVDAdditionalInformationDetails" }).Count();
                if (oldAdditionalCountCheck != newAdditionalCountCheck)
                {
                    issues.Add(string.Format(
                        "[{0}] AdditionalData count mismatch old={1} new={2}.",
                        scenario.Name,
                        oldAdditionalCountCheck,
                        newAdditionalCountCheck));
                }

                int oldCurrencyCountCheck = FindElementsByLocalPath(oldXml, scenario.OldCurrencyPath).Count();
                int newCurrencyCountCheck = FindElementsByLocalPath(
                    newXml,
                    new[] { "CustomsValueDeclaration", "CVDGoodsItemDetails", "CVDCurrencyExchangeDetails" }).Count();
                if (oldCurrencyCountCheck != newCurrencyCountCheck)
                {
                    issues.Add(string.Format(
                        "[{0}] DTSCurrencyPayment count mismatch old={1} new={2}.",
                        scenario.Name,
                        oldCurrencyCountCheck,
                        newCurrencyCountCheck));
                }

                // The old kind code is the first character of each trimmed PositionNumber. Both
                // fixtures use position numbers that begin with "1", so the old side yields ["1"],
                // and the new kind-code values must reduce to the same distinct sorted list.
                List<string> oldPositions = ExtractBoundValues(oldXml, oldGoodsBindings, ".PositionNumber");
                if (oldPositions.Count > 0)
                {
                    List<string> oldCodes = oldPositions
                        .Select(GetAdditionalInfoKindCode)
                        .Where(v => !string.IsNullOrWhiteSpace(v))
                        .Distinct(StringComparer.Ordinal)
                        .OrderBy(v => v, StringComparer.Ordinal)
                        .ToList();

                    List<string> newCodes = ExtractBoundValues(newXml, newGoodsBindings, ".CVDAdditionalInformationKindCode")
                        .Distinct(StringComparer.Ordinal)
                        .OrderBy(v => v, StringComparer.Ordinal)
                        .ToList();

                    if (!oldCodes.SequenceEqual(newCodes, StringComparer.Ordinal))
                    {
                        issues.Add(string.Format(
                            "[{0}] additional-info kind code mismatch old PositionNumber -> new CVDAdditionalInformationKindCode. old=[{1}] new=[{2}]",
                            scenario.Name,
                            string.Join(", ", oldCodes),
                            string.Join(", ", newCodes)));
                    }
                }

                // Any exported value for this property is itself an issue, because the new goods
                // section has no target element for it.
                List<string> oldAddCode = ExtractBoundValues(oldXml, oldGoodsBindings, ".GoodsAddTNVEDCode");
                if (oldAddCode.Count > 0)
                {
                    issues.Add(string.Format(
                        "[{0}] old template exported '.GoodsAddTNVEDCode' values [{1}], but CVDGoodsItemDetails has no direct target. Manual mapping decision required.",
                        scenario.Name,
                        string.Join(", ", oldAddCode)));
                }
            }

            issues.Should().BeEmpty("goods common old/new export mismatch detected:{0}{1}",
                Environment.NewLine, string.Join(Environment.NewLine, issues));
        }

        /// <summary>
        /// Exports one DTS1 document whose two goods carry different border places through both
        /// templates. Each output must contain exactly those two per-item values, and the new
        /// output must match the old one.
        /// </summary>
        [TestMethod]
        public void Dts1Goods17Place_ShouldExport_PerItem_In_Old_And_New_Templates()
        {
            string oldTemplate = ResolveTemplatePath("elDTS1_5_12_0.xml");
            string newTemplate = ResolveTemplatePath("CustomsValueDeclaration_v1_5.xml");
            DTS1 document = CreateDts1Method1Document();

            // Глобальное поле оставлено заполненным специально:
            // проверяем, что графа 17 берется только из goodItem и значения не схлопываются.
            document.MestoPribitia = "GLOBAL-PLACE";
            // The indexes 0 and 1 exist because CreateDts1Method1Document always adds two goods.
            document.Goodys[0].ElBorderPlace = "GOODS-1-PLACE";
            document.Goodys[1].ElBorderPlace = "GOODS-2-PLACE";

            List<string> issues = new List<string>();
            // Unlike the scenario tests, the same document instance is exported twice, so both
            // outputs see the per-item values set above.
            XDocument oldXml = ExportDocumentToXDocument(document, oldTemplate, "dts1_g17_place_old", issues);
            XDocument newXml = ExportDocumentToXDocument(document, newTemplate, "dts1_g17_place_new", issues);

            issues.Should().BeEmpty(
                "DTS1 per-item graph 17 place export should succeed in old/new templates:{0}{1}",
                Environment.NewLine,
                string.Join(Environment.NewLine, issues));
            // These null assertions come after the issues check, so an export failure reports its
            // collected error text before the null check can fire.
            oldXml.Should().NotBeNull();
            newXml.Should().NotBeNull();

            // Here the old scope includes the calculation subtree as well, so a border place bound
            // anywhere under the goods cost section is collected.
            List<ExportBindingTarget> oldGoodsBindings = LoadExportBindingTargets(oldTemplate)
                .Where(b => PathContains(b.TemplatePath, "DTSout_CUGoodsCustomsCost"))
                .ToList();
            List<ExportBindingTarget> newGoodsBindings = LoadExportBindingTargets(newTemplate)
                .Where(b => PathContains(b.TemplatePath, "CVDGoodsItemDetails"))
                .ToList();

            List<string> oldPlaceValues = ExtractBoundValues(oldXml, oldGoodsBindings, ".ElBorderPlace")
                .Distinct(StringComparer.Ordinal)
                .OrderBy(v => v, StringComparer.Ordinal)
                .ToList();
            List<string> newPlaceValues = ExtractBoundValues(newXml, newGoodsBindings, ".ElBorderPlace")
                .Distinct(StringComparer.Ordinal)
                .OrderBy(v => v, StringComparer.Ordinal)
                .ToList();

            string[] expected = new[] { "GOODS-1-PLACE", "GOODS-2-PLACE" };
            // BeEquivalentTo ignores order, and the ordered Equal below passes because both lists
            // were already sorted the same way.
            oldPlaceValues.Should().BeEquivalentTo(expected);
            newPlaceValues.Should().BeEquivalentTo(expected);
            newPlaceValues.Should().Equal(oldPlaceValues);
        }

        /// <summary>
        /// Runs every DTS1 and DTS2 method scenario through the templates named by its contract
        /// context. The required old properties are mapped to new ones through mapped_properties,
        /// and their normalized exported values must match. Properties that resolve to non-scalar
        /// model types are left out of the value comparison.
        /// </summary>
        [TestMethod]
        public void GoodsExport_ShouldMatch_OldTemplates_For_Dts1_And_All_Dts2_MethodScenarios()
        {
            GoodsMappingContract contract = LoadContract();
            // Contexts are keyed case-insensitively by method_context. When two contexts share a
            // key, only the first one in contract order is used.
            Dictionary<string, MappingContext> contextByMethod = contract.Contexts
                .Where(c => !string.IsNullOrWhiteSpace(c.MethodContext))
                .GroupBy(c => c.MethodContext, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

            List<GoodsExportScenario> scenarios = CreateGoodsExportScenarios();
            List<string> issues = new List<string>();

            foreach (GoodsExportScenario scenario in scenarios)
            {
                MappingContext context;
                // A scenario whose method context has no contract entry cannot be compared, so it
                // is reported and skipped.
                if (!contextByMethod.TryGetValue(scenario.MethodContext, out context))
                {
                    issues.Add(string.Format("[{0}] method_context '{1}' is missing in contract.", scenario.Name, scenario.MethodContext));
                    continue;
                }

                string oldTemplate = ResolveTemplatePath(context.OldTemplate);
                string newTemplate = ResolveTemplatePath(context.NewTemplate);

                XDocument oldXml = ExportDocumentToXDocument(scenario.CreateDocument(), oldTemplate, scenario.Name + "_old", issues);
                XDocument newXml = ExportDocumentToXDocument(scenario.CreateDocument(), newTemplate, scenario.Name + "_new", issues);

                if (oldXml == null || newXml == null)
                {
                    continue;
                }

                // The bindings are scoped by the context's own path substrings. A blank scope
                // string matches the whole template, because PathContains treats it as matching
                // everything.
                List<ExportBindingTarget> oldTargets = LoadExportBindingTargets(oldTemplate)
                    .Where(b => PathContains(b.TemplatePath, context.OldPathContains))
                    .ToList();
                List<ExportBindingTarget> newTargets = LoadExportBindingTargets(newTemplate)
                    .Where(b => PathContains(b.TemplatePath, context.NewPathContains))
                    .ToList();

                // An empty scope on either side makes the comparison meaningless, so the scenario
                // is reported and skipped.
                if (oldTargets.Count == 0)
                {
                    issues.Add(string.Format("[{0}] no old bindings in scope '{1}'.", scenario.Name, context.OldPathContains));
                    continue;
                }
                if (newTargets.Count == 0)
                {
                    issues.Add(string.Format("[{0}] no new bindings in scope '{1}'.", scenario.Name, context.NewPathContains));
                    continue;
                }

                List<string> oldProperties = BuildRequiredOldProperties(context, oldTargets);
                Dictionary<string, string> mapping = BuildPropertyMap(context.MappedProperties);
                // The ordinal ordering keeps the order of issues stable between runs, since
                // BuildRequiredOldProperties returns the contents of a hash set.
                foreach (string oldProperty in oldProperties.OrderBy(p => p, StringComparer.Ordinal))
                {
                    // A bare "." binds the current object itself and has no scalar value to
                    // compare.
                    if (string.Equals(oldProperty, ".", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    // Resolves the property's type on the scenario's model. Bindings that end on
                    // an object or on a collection item of a complex type are skipped here.
                    if (!IsComparableBindingProperty(oldProperty, scenario.MethodContext))
                    {
                        continue;
                    }

                    // A property with no explicit mapping is expected under the same name in the
                    // new template. A mapping whose target is "." drops the property from value
                    // comparison.
                    string newProperty = mapping.ContainsKey(oldProperty) ? mapping[oldProperty] : oldProperty;
                    if (string.IsNullOrWhiteSpace(newProperty) || string.Equals(newProperty, ".", StringComparison.Ordinal))
                    {
                        continue;
                    }

                    List<string> oldValues = ExtractBoundValues(oldXml, oldTargets, oldProperty);
                    List<string> newValues = ExtractBoundValues(newXml, newTargets, newProperty);

                    // As in the common-export test, the new template is held to a value only when
                    // the old export produced one.
                    if (oldValues.Count == 0)
                    {
                        continue;
                    }

                    List<string> normalizedOld = NormalizeValuesForComparison(oldProperty, oldValues);
                    List<string> normalizedNew = NormalizeValuesForComparison(newProperty, newValues);

                    if (!normalizedOld.SequenceEqual(normalizedNew, StringComparer.Ordinal))
                    {
                        issues.Add(string.Format(
                            "[{0}] value mismatch old '{1}' -> new '{2}'. old=[{3}] new=[{4}]",
                            scenario.Name,
                            oldProperty,
                            newProperty,
                            string.Join(", ", normalizedOld.OrderBy(v => v, StringComparer.Ordinal)),
                            string.Join(", ", normalizedNew.OrderBy(v => v, StringComparer.Ordinal))));
                    }
                }
            }

            issues.Should().BeEmpty("goods old/new export mismatch detected:{0}{1}",
                Environment.NewLine, string.Join(Environment.NewLine, issues));
        }

        /// <summary>
        /// When the contract lists required_properties, that list is used as is after trimming, and
        /// the old template is not consulted. Otherwise every non-blank Property found in the old
        /// scope is used, minus the dropped and computed lists. For example, old {.A, .B, .C} with
        /// .B dropped gives {.A, .C}. The order of the result is not defined.
        /// </summary>
        private static List<string> BuildRequiredOldProperties(MappingContext context, List<ExportBindingTarget> oldBindings)
        {
            HashSet<string> required = ToSet(context.RequiredProperties);
            if (required.Count > 0)
            {
                return required.ToList();
            }

            HashSet<string> discovered = new HashSet<string>(
                oldBindings.Select(b => b.Property).Where(p => !string.IsNullOrWhiteSpace(p)),
                StringComparer.Ordinal);
            discovered.ExceptWith(ToSet(context.IntentionallyDropped));
            discovered.ExceptWith(ToSet(context.ComputedOrConstant));
            return discovered.ToList();
        }

        /// <summary>
        /// Builds an old-to-new lookup with ordinal keys. Null entries and entries with a blank
        /// side are ignored. When an old property appears twice, the first mapping wins and no
        /// issue is raised, unlike ValidateContext, which reports such duplicates. Keys are used
        /// exactly as written in the contract, without trimming.
        /// </summary>
        private static Dictionary<string, string> BuildPropertyMap(List<PropertyMapping> mappings)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.Ordinal);
            if (mappings == null)
            {
                return result;
            }

            foreach (PropertyMapping mapping in mappings)
            {
                if (mapping == null || string.IsNullOrWhiteSpace(mapping.OldProperty) || string.IsNullOrWhiteSpace(mapping.NewProperty))
                {
                    continue;
                }

                if (!result.ContainsKey(mapping.OldProperty))
                {
                    result.Add(mapping.OldProperty, mapping.NewProperty);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the document through ElDocSaveWrapper to a uniquely named temp file and loads the
        /// result. The name combines the hint, with spaces turned into underscores, and a 32-digit
        /// GUID, so repeated or parallel exports never collide. Failure is detected by the file
        /// being absent, and the wrapper's error text goes into the issue. Exceptions also become
        /// issues, and the method returns null in both cases. The temp file is always deleted; the
        /// document is fully in memory by then.
        /// </summary>
        private static XDocument ExportDocumentToXDocument(SaveObject document, string templatePath, string fileHint, List<string> issues)
        {
            string tempPath = Path.Combine(Path.GetTempPath(), string.Format("elcopy_{0}_{1}.xml", fileHint.Replace(' ', '_'), Guid.NewGuid().ToString("N")));
            try
            {
                ElDocSaveWrapper wrapper = new ElDocSaveWrapper
                {
                    XMLTemplate = templatePath
                };

                wrapper.CreateDocument(new List<SaveObject> { document }, tempPath, false, 1);
                string exportErrors = wrapper.GetErorrList();

                if (!File.Exists(tempPath))
                {
                    issues.Add(string.Format(
                        "[{0}] export failed. Template='{1}'. Errors='{2}'",
                        fileHint,
                        Path.GetFileName(templatePath),
                        exportErrors));
                    return null;
                }

                return XDocument.Load(tempPath, LoadOptions.PreserveWhitespace);
            }
            catch (Exception ex)
            {
                issues.Add(string.Format("[{0}] export exception for template '{1}': {2}", fileHint, Path.GetFileName(templatePath), ex.Message));
                return null;
            }
            finally
            {
                try
                {
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                }
                catch
                {
                    // ignore cleanup errors in test environment
                }
            }
        }

        /// <summary>
        /// Produces one export target for every template element that has a non-blank Property.
        /// Recursion starts from the root with a path made of the root's local name.
        /// </summary>
        private static List<ExportBindingTarget> LoadExportBindingTargets(string templatePath)
        {
            XDocument doc = XDocument.Load(templatePath, LoadOptions.SetLineInfo);
            List<ExportBindingTarget> result = new List<ExportBindingTarget>();
            if (doc.Root == null)
            {
                return result;
            }

            VisitExportBindingElement(doc.Root, doc.Root.Name.LocalName, result);
            return result;
        }

        /// <summary>
        /// Maps each bound template element to the place where its value appears in the exported
        /// XML. Three cases apply. "A/B/SectorValue" produces output path "A/B", read as B's text.
        /// "A/B/SectorAttribute/Value" with a sibling Name of "x" produces output path "A/B", read
        /// from attribute "x". Any other tag is read from its own text. A SectorAttribute without a
        /// Name yields no target.
        /// </summary>
        private static void VisitExportBindingElement(XElement element, string templatePath, List<ExportBindingTarget> targets)
        {
            string property = ((string)element.Attribute("Property") ?? string.Empty).Trim();
            if (!string.IsNullOrWhiteSpace(property))
            {
                string tag = element.Name.LocalName;

                if (string.Equals(tag, "SectorValue", StringComparison.Ordinal))
                {
                    // BinXmlParse writes values into enclosing element (Tag), not into SectorValue itself.
                    XElement outputElement = element.Parent;
                    // Records which same-named sibling the output element is in the template.
                    // ExtractBoundValues can then pick the matching repeated element from the
                    // export instead of reading all of them.
                    int outputIndex = GetSiblingIndex(outputElement);
                    targets.Add(new ExportBindingTarget(templatePath, TrimPathLevels(templatePath, 1), property, null, outputIndex));
                }
                else if (string.Equals(tag, "Value", StringComparison.Ordinal) &&
                         element.Parent != null &&
                         string.Equals(element.Parent.Name.LocalName, "SectorAttribute", StringComparison.Ordinal))
                {
                    // SectorAttribute/Value values are applied to attributes declared in sibling Name.
                    XElement outputElement = element.Parent.Parent;
                    int outputIndex = GetSiblingIndex(outputElement);
                    // When the Name element is absent, a detached empty Name stands in for it. Its
                    // empty Value makes the check below skip the target without a separate null
                    // test.
                    string attributeName = (element.Parent.Elements().FirstOrDefault(e => e.Name.LocalName == "Name") ?? new XElement("Name"))
                        .Value.Trim();
                    if (!string.IsNullOrWhiteSpace(attributeName))
                    {
                        targets.Add(new ExportBindingTarget(templatePath, TrimPathLevels(templatePath, 2), property, attributeName, outputIndex));
                    }
                }
                else
                {
                    int outputIndex = GetSiblingIndex(element);
                    targets.Add(new ExportBindingTarget(templatePath, templatePath, property, null, outputIndex));
                }
            }

            foreach (XElement child in element.Elements())
            {
                // Children are visited whether or not the current element is bound, so bindings
                // nested under unbound containers are still found.
                VisitExportBindingElement(child, templatePath + "/" + child.Name.LocalName, targets);
            }
        }

        /// <summary>
        /// Returns -1 for a null element, for the root, and for an element without same-named
        /// siblings; -1 tells the lookup to take every match. Otherwise it returns the element's
        /// position among siblings with the same local name, compared by reference. For example,
        /// with children X, Y, X, the second X gets 1.
        /// </summary>
        private static int GetSiblingIndex(XElement element)
        {
            if (element == null || element.Parent == null)
            {
                return -1;
            }

            List<XElement> siblings = element.Parent.Elements().Where(e => string.Equals(e.Name.LocalName, element.Name.LocalName, StringComparison.Ordinal)).ToList();
            if (siblings.Count <= 1)
            {
                return -1;
            }

            for (int i = 0; i < siblings.Count; i++)
            {
                if (object.ReferenceEquals(siblings[i], element))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Drops the last levels segments of a slash-separated path. If that would leave nothing,
        /// the path is returned unchanged. For example, "A/B/C/D" with 2 gives "A/B", while "A/B"
        /// with 2 stays "A/B".
        /// </summary>
        private static string TrimPathLevels(string path, int levels)
        {
            if (string.IsNullOrWhiteSpace(path) || levels <= 0)
            {
                return path;
            }

            string[] segments = path.Split(new[] { '/' });
            if (segments.Length <= levels)
            {
                return path;
            }

            return string.Join("/", segments.Take(segments.Length - levels));
        }

        /// <summary>
        /// Collects the exported values of every binding whose Property equals the requested one
        /// exactly, using an ordinal comparison with no trimming. Several bindings with the same
        /// property add their values together. Values come from element text or from the named
        /// attribute, are trimmed, and blank ones are left out. The values are in binding order,
        /// then document order.
        /// </summary>
        private static List<string> ExtractBoundValues(XDocument xml, List<ExportBindingTarget> bindings, string property)
        {
            List<string> values = new List<string>();
            if (xml == null || xml.Root == null || string.IsNullOrWhiteSpace(property))
            {
                return values;
            }

            foreach (ExportBindingTarget binding in bindings.Where(b => string.Equals(b.Property, property, StringComparison.Ordinal)).ToList())
            {
                // Empty entries are removed, so a leading or doubled slash does not produce an
                // empty segment.
                string[] localPath = binding.OutputPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                IEnumerable<XElement> matches = FindElementsByLocalPath(xml, localPath, binding.OutputSiblingIndex);

                foreach (XElement element in matches)
                {
                    string value;
                    if (string.IsNullOrWhiteSpace(binding.AttributeName))
                    {
                        value = GetDirectTextValue(element);
                    }
                    else
                    {
                        value = element.Attributes()
                            .Where(a => string.Equals(a.Name.LocalName, binding.AttributeName, StringComparison.Ordinal))
                            .Select(a => a.Value)
                            .FirstOrDefault();
                    }

                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        values.Add(value.Trim());
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// A negative index means no sibling selection and returns every element at the path.
        /// Otherwise the index is applied to the last segment within each parent. For example, with
        /// two goods items that each contain two CustomsValueAmount elements, index 1 returns the
        /// second one from each item, two elements in total. A one-segment path can match only the
        /// root, so only index 0 returns anything there.
        /// </summary>
        private static IEnumerable<XElement> FindElementsByLocalPath(XDocument xml, string[] localPath, int outputSiblingIndex)
        {
            if (outputSiblingIndex < 0)
            {
                return FindElementsByLocalPath(xml, localPath);
            }

            if (xml == null || xml.Root == null || localPath == null || localPath.Length == 0)
            {
                return Enumerable.Empty<XElement>();
            }

            if (localPath.Length == 1)
            {
                List<XElement> matches = FindElementsByLocalPath(xml, localPath).ToList();
                if (matches.Count == 0 || outputSiblingIndex >= matches.Count)
                {
                    return Enumerable.Empty<XElement>();
                }

                return new[] { matches[outputSiblingIndex] };
            }

            string[] parentPath = localPath.Take(localPath.Length - 1).ToArray();
            string leafName = localPath[localPath.Length - 1];
            List<XElement> parents = FindElementsByLocalPath(xml, parentPath).ToList();
            List<XElement> result = new List<XElement>();

            foreach (XElement parent in parents)
            {
                List<XElement> leaf = parent.Elements()
                    .Where(e => string.Equals(e.Name.LocalName, leafName, StringComparison.Ordinal))
                    .ToList();

                if (outputSiblingIndex < leaf.Count)
                {
                    result.Add(leaf[outputSiblingIndex]);
                }
            }

            return result;
        }

        /// <summary>
        /// The first segment must name the root. Each further segment then selects direct children
        /// by local name, so the path never skips levels. The result is lazy. The segment variable
        /// is declared inside the loop body so that each deferred filter keeps its own segment;
        /// declaring it outside the loop would make every step filter on the last segment.
        /// </summary>
        private static IEnumerable<XElement> FindElementsByLocalPath(XDocument xml, string[] localPath)
        {
            if (xml.Root == null || localPath == null || localPath.Length == 0)
            {
                return Enumerable.Empty<XElement>();
            }

            if (!string.Equals(xml.Root.Name.LocalName, localPath[0], StringComparison.Ordinal))
            {
                return Enumerable.Empty<XElement>();
            }

            IEnumerable<XElement> current = new[] { xml.Root };
            for (int i = 1; i < localPath.Length; i++)
            {
                string segment = localPath[i];
                current = current.SelectMany(e => e.Elements()
                    .Where(c => string.Equals(c.Name.LocalName, segment, StringComparison.Ordinal)));
            }

            return current;
        }

        /// <summary>
        /// Reads only the element's own text nodes, not the text of its child elements. A container
        /// element therefore does not report the values of its nested children as its own value,
        /// and an element that has children but no text of its own yields an empty string.
        /// </summary>
        private static string GetDirectTextValue(XElement element)
        {
            if (element == null)
            {
                return string.Empty;
            }

            string direct = string.Concat(element.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            if (!string.IsNullOrWhiteSpace(direct))
            {
                return direct;
            }

            if (!element.HasElements)
            {
                return (element.Value ?? string.Empty).Trim();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the first character of the trimmed position number, or an empty string for blank
        /// input.
        /// </summary>
        private static string GetAdditionalInfoKindCode(string positionNumber)
        {
            if (string.IsNullOrWhiteSpace(positionNumber))
            {
                return string.Empty;
            }

            return positionNumber.Trim().Substring(0, 1);
        }

        /// <summary>
        /// Normalizes exported values so that old and new outputs compare as sets. Blanks are
        /// dropped. For TNVED properties, all-digit codes lose their leading zeros, so "0101900000"
        /// becomes "101900000" and "0000" becomes "0". For numeric properties, the value is parsed
        /// as a decimal and written in invariant form without trailing zeros, so "13.10" and "13,1"
        /// both become "13.1". The result is distinct and sorted ordinally.
        /// </summary>
        private static List<string> NormalizeValuesForComparison(string propertyPath, List<string> values)
        {
            List<string> result = new List<string>();
            if (values == null)
            {
                return result;
            }

            bool numericComparableProperty = IsNumericComparableProperty(propertyPath);
            foreach (string raw in values)
            {
                if (string.IsNullOrWhiteSpace(raw))
                {
                    continue;
                }

                string normalized = raw.Trim();
                // The TNVED check runs before the numeric branch and matches anywhere in the
                // property name, so ".TNVED" and ".GoodsTNVEDCode" are both handled here. Values
                // that are not all digits are kept as they are.
                if (propertyPath.IndexOf("TNVED", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // В новых шаблонах используется строковый атрибут, в DTS1 число.
                    // Нормализация ведущих нулей предотвращает ложные mismatch.
                    if (normalized.All(char.IsDigit))
                    {
                        normalized = normalized.TrimStart('0');
                        if (normalized.Length == 0)
                        {
                            normalized = "0";
                        }
                    }
                    result.Add(normalized);
                    continue;
                }

                decimal numericValue;
                // When parsing fails, the trimmed text is kept unchanged, so a non-numeric value
                // in a numeric field is still compared as text.
                if (numericComparableProperty && TryParseDecimal(normalized, out numericValue))
                {
                    result.Add(numericValue.ToString("0.############################", CultureInfo.InvariantCulture));
                    continue;
                }

                result.Add(normalized);
            }

            return result.Distinct(StringComparer.Ordinal)
                .OrderBy(v => v, StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>
        /// A property counts as numeric unless its name contains "Code", "Id", "Num" or "Position",
        /// in any letter case; a blank name counts as numeric. For example, ".GTDGoodsNumber"
        /// contains "Num" and ".IdenticalDealNationalAmount" contains "Id", so both are compared as
        /// text, while ".NationalDeclaredCustomsCost" is parsed as a number.
        /// </summary>
        private static bool IsNumericComparableProperty(string propertyPath)
        {
            if (string.IsNullOrWhiteSpace(propertyPath))
            {
                return true;
            }

            string path = propertyPath;
            // Не пытаемся парсить кодовые/идентификаторные сущности:
            // это вызывает лишние конвертации вроде E78 -> 78.
            if (path.IndexOf("Code", StringComparison.OrdinalIgnoreCase) >= 0 ||
                path.IndexOf("Id", StringComparison.OrdinalIgnoreCase) >= 0 ||
                path.IndexOf("Num", StringComparison.OrdinalIgnoreCase) >= 0 ||
                path.IndexOf("Position", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return false;
            }

            return true;
        }

        private static bool TryParseDecimal(string raw, out decimal value)
        {
            // Invariant culture is tried first without group separators, so "13,1" fails there and
            // reaches the ru-RU attempt, where the comma is read as a decimal separator.
            if (decimal.TryParse(raw, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }

            // DTS1 часто содержит decimal в формате "0.01", новый шаблон может иметь культуру ru-RU.
            return decimal.TryParse(raw, NumberStyles.Number, CultureInfo.GetCultureInfo("ru-RU"), out value);
        }

        /// <summary>
        /// Decides whether a binding should take part in the value comparison. The DTS1 types are
        /// chosen when the method context starts with "dts1", ignoring case, and the DTS2 types
        /// otherwise. Relative paths start from the goods type, with both MainObject hints, and
        /// absolute paths start from the document type. Only a resolved final type that
        /// IsSimpleComparableType accepts makes the binding comparable.
        /// </summary>
        private static bool IsComparableBindingProperty(string propertyPath, string methodContext)
        {
            if (string.IsNullOrWhiteSpace(propertyPath) || string.Equals(propertyPath, ".", StringComparison.Ordinal))
            {
                return false;
            }

            bool isDts1 = methodContext != null && methodContext.StartsWith("dts1", StringComparison.OrdinalIgnoreCase);
            Type goodsType = isDts1 ? typeof(GoodyCost) : typeof(GoodsCustomsCostType);
            Type rootType = isDts1 ? typeof(DTS1) : typeof(DTSout_CUType);

            bool relative = IsRelativeBindingPath(propertyPath);
            Type startType = relative ? goodsType : rootType;
            Dictionary<string, Type> hints = relative
                ? CreateMainObjectHints(goodsType, rootType)
                : CreateDocumentRootHints(rootType);

            Type finalType;
            string error;
            if (!TryResolveBindingPathType(propertyPath, new PathValidationRoot("runtime", startType, hints), out finalType, out error))
            {
                // Невалидные/неразрешимые пути уже валидируются отдельными тестами.
                return true;
            }

            return IsSimpleComparableType(finalType);
        }

        /// <summary>
        /// Walks the path like TryResolveBindingPath but also returns the final type. Unlike that
        /// method, a blank path, ".", or a path that is empty after its leading dot returns false
        /// here, because no type can be named for them.
        /// </summary>
        private static bool TryResolveBindingPathType(string rawPath, PathValidationRoot root, out Type finalType, out string error)
        {
            finalType = null;
            error = string.Empty;

            if (string.IsNullOrWhiteSpace(rawPath))
            {
                return false;
            }

            string path = rawPath.Trim();
            if (path == ".")
            {
                return false;
            }
            if (path.StartsWith(".", StringComparison.Ordinal))
            {
                path = path.Substring(1);
            }
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            string[] segments = path.Split('.');
            Type currentType = root.RootType;
            for (int i = 0; i < segments.Length; i++)
            {
                string segment = segments[i];
                if (string.IsNullOrWhiteSpace(segment))
                {
                    error = string.Format("contains an empty segment at position {0}", i + 1);
                    return false;
                }

                PropertyInfo prop = currentType.GetProperty(segment, BindingFlags.Instance | BindingFlags.Public);
                if (prop == null)
                {
                    error = string.Format("property '{0}' not found on type '{1}' (segment {2}/{3})",
                        segment, currentType.FullName, i + 1, segments.Length);
                    return false;
                }

                Type nextType = prop.PropertyType;
                Type hinted;
                // Hint keys join the declaring type's full name and the segment. A match replaces
                // the declared property type. For example, on GoodyCost the segment MainObject
                // continues as DTS1, so ".MainObject.USDRate" resolves. The property itself must
                // still exist on the current type.
                string hintKey = currentType.FullName + "." + segment;
                if (root.TypeHints.TryGetValue(hintKey, out hinted))
                {
                    nextType = hinted;
                }

                // Collection-typed properties continue on their item type, so the next segment is
                // looked up on the row type rather than on the list.
                currentType = UnwrapCollectionItemType(nextType);
            }

            finalType = currentType;
            return true;
        }

        /// <summary>
        /// Nullable types are unwrapped first. Enums and the listed primitive, string, decimal,
        /// DateTime and Guid types count as scalar. Any other type returns false, including types
        /// not in the list such as char or unsigned integers, as does a null type.
        /// </summary>
        private static bool IsSimpleComparableType(Type type)
        {
            if (type == null)
            {
                return false;
            }

            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
            {
                return true;
            }

            return underlying == typeof(string)
                || underlying == typeof(decimal)
                || underlying == typeof(DateTime)
                || underlying == typeof(Guid)
                || underlying == typeof(bool)
                || underlying == typeof(byte)
                || underlying == typeof(short)
                || underlying == typeof(int)
                || underlying == typeof(long)
                || underlying == typeof(float)
                || underlying == typeof(double);
        }

        /// <summary>
        /// Method 6 scenarios are routed to the context of their base method, and methods 2 and 3
        /// share the 236 context, so several scenarios use the same templates. Each factory builds
        /// a new document on every call.
        /// </summary>
        private static List<GoodsExportScenario> CreateGoodsExportScenarios()
        {
            return new List<GoodsExportScenario>
            {
                new GoodsExportScenario("DTS1 method1", "dts1_method1", () => CreateDts1Method1Document()),
                new GoodsExportScenario("DTS2 method1", "dts2_method1", () => CreateDts2Document("1", null)),
                new GoodsExportScenario("DTS2 method2", "dts2_method236", () => CreateDts2Document("2", null)),
                new GoodsExportScenario("DTS2 method3", "dts2_method236", () => CreateDts2Document("3", null)),
                new GoodsExportScenario("DTS2 method4", "dts2_method46", () => CreateDts2Document("4", null)),
                new GoodsExportScenario("DTS2 method5", "dts2_method56", () => CreateDts2Document("5", null)),
                new GoodsExportScenario("DTS2 method6 base1", "dts2_method1", () => CreateDts2Document("6", "1")),
                new GoodsExportScenario("DTS2 method6 base2", "dts2_method236", () => CreateDts2Document("6", "2")),
                new GoodsExportScenario("DTS2 method6 base3", "dts2_method236", () => CreateDts2Document("6", "3")),
                new GoodsExportScenario("DTS2 method6 base4", "dts2_method46", () => CreateDts2Document("6", "4")),
                new GoodsExportScenario("DTS2 method6 base5", "dts2_method56", () => CreateDts2Document("6", "5"))
            };
        }

        /// <summary>
        /// Builds a DTS1 method 1 document with two goods that have different TNVED codes, sheet
        /// numbers 2 and 3, and different amounts. It also adds one additional-data row for each
        /// goods item. Every currency holder the goods amounts use is given a code, so the export
        /// has a currency for each amount.
        /// </summary>
        private static DTS1 CreateDts1Method1Document()
        {
            DTS1 document = new DTS1(null, 1, false, null, null)
            {
                FormDTS = 1,
                CustomsCostMethodCode = "1",
                DateCalculate = new DateTime(2026, 2, 18),
                NationalCurrencyCode = "KZT",
                CurrencyContractCode = "USD",
                CurrencyContractRate = 432.79m,
                USDRate = 432.79m,
                g11CurrencyCode = "USD",
                g11CurrencyRate = 111m,
                MestoPribitia = "BORDER-177",
            };

            document.G10b.FillerSurname = "TEST-SURNAME";
            document.G10b.FillerName = "TEST-NAME";
            document.CurrG11b.CurrencyCode = "KZT";
            document.CurrG13a.CurrencyCode = "USD";
            document.CurrG13a.Rate = 432.79m;
            document.CurrG13b.CurrencyCode = "KZT";
            document.CurrG14a.CurrencyCode = "KZT";
            document.CurrG14b.CurrencyCode = "KZT";
            document.CurrG14v.CurrencyCode = "KZT";
            document.CurrG14g.CurrencyCode = "KZT";
            document.CurrG15.CurrencyCode = "KZT";
            document.CurrG16.CurrencyCode = "KZT";
            document.CurrG17.CurrencyCode = "KZT";
            document.CurrG18.CurrencyCode = "KZT";
            document.CurrG19.CurrencyCode = "KZT";
            document.CurrG21.CurrencyCode = "KZT";
            document.CurrG22.CurrencyCode = "KZT";
            document.CurrG23.CurrencyCode = "KZT";

            GoodyCost good1 = new GoodyCost(document)
            {
                TNVED = "7016907001",
                MethodNumberCode = "1",
                G11a_1 = 11.10m,
                G11b = 11.30m,
                G13a = 13.10m,
                G13b = 13.20m,
                G14a = 14.10m,
                G14b = 14.20m,
                G14v = 14.30m,
                G14g = 14.40m,
                G15 = 15.00m,
                G16 = 16.00m,
                G17 = 17.00m,
                G18 = 18.00m,
                G19 = 19.00m,
                G21 = 21.00m,
                G22 = 22.00m,
                G23 = 23.00m,
            };
            good1.ElSheetNumber = 2;

            GoodyCost good2 = new GoodyCost(document)
            {
                TNVED = "0101900000",
                MethodNumberCode = "1",
                G11a_1 = 7.00m,
                G11b = 8.00m,
                G13a = 13.10m,
                G13b = 2.00m,
                G14a = 3.00m,
                G14b = 4.00m,
                G14v = 5.00m,
                G14g = 6.00m,
                G15 = 7.00m,
                G16 = 8.00m,
                G17 = 9.00m,
                G18 = 10.00m,
                G19 = 11.00m,
                G21 = 12.00m,
                G22 = 13.00m,
                G23 = 14.00m,
            };
            good2.ElSheetNumber = 3;

            // The goods are added only after they are fully set up. Callers rely on their order,
            // indexing them as 0 and 1.
            document.Goodys.Add(good1);
            document.Goodys.Add(good2);

            // The rows reference the goods by numbers 1 and 2. Both position numbers begin with
            // "1", which is the kind code the common-export test derives from them.
            document.AdditionalData.List.Add(new AdditionalDataItem(document)
            {
                GoodyNum = 1,
                PositionNumber = "11\u0410",
                AdditionalInformation = "A-111"
            });
            document.AdditionalData.List.Add(new AdditionalDataItem(document)
            {
                GoodyNum = 2,
                PositionNumber = "11\u0411",
                AdditionalInformation = "B-222"
            });

            return document;
        }

        /// <summary>
        /// Builds a DTS2 document for the given valuation method and optional base method; a null
        /// or blank base becomes an empty string. It contains two goods, two additional-data rows,
        /// and two currency payments in different currencies, each linked to a goods number.
        /// </summary>
        private static DTSout_CUType CreateDts2Document(string methodCode, string baseMethodCode)
        {
            string normalizedBaseMethod = string.IsNullOrWhiteSpace(baseMethodCode) ? string.Empty : baseMethodCode;

            DTSout_CUType document = new DTSout_CUType((SaveObject)null)
            {
                FormDTS = 2,
                CustomsCostMethodCode = methodCode,
                BaseMethodCode = normalizedBaseMethod,
                CurrencyCode = "KZT",
                CurrencyDate = new DateTime(2026, 2, 18),
                DateCalculate = new DateTime(2026, 2, 18),
                USDRate = 489.99m,
                DealCurrencyCode61 = "USD",
                DealCurrencyRate61 = 489.99m,
                IndirectCurrencyCode61 = "EUR",
                IndirectCurrencyRate61 = 111m,
                BorderPlace61 = "BORDER-61",
                MinusBorderPlace236 = "MINUS-BORDER-236",
                MinusArrivalPlace236 = "MINUS-ARRIVAL-236",
                PlusBorderPlace236 = "PLUS-BORDER-236",
                PlusArrivalPlace236 = "PLUS-ARRIVAL-236",
                BorderPlace56 = "BORDER-56",
                ArrivalPlace56 = "ARRIVAL-56",
            };

            // The two shifts make every amount differ between the items. The national customs
            // value is 5000 + shift + number, so 5001 for the first item and 5102 for the second.
            // The dollar customs value is 10 + shift/10 + number, so 11 and 22.
            GoodsCustomsCostType goods1 = CreateDts2Goody(document, 1, methodCode, normalizedBaseMethod, 0m, "7016907001");
            GoodsCustomsCostType goods2 = CreateDts2Goody(document, 2, methodCode, normalizedBaseMethod, 100m, "0101900000");

            document.DTSout_CUGoodsCustomsCost.Add(goods1);
            document.DTSout_CUGoodsCustomsCost.Add(goods2);

            document.AdditionalData.Add(new AdditionalDataType(document)
            {
                GoodsNum = 1,
                PositionNumber = "11\u0410",
                AdditionalInformation = "A-111"
            });
            document.AdditionalData.Add(new AdditionalDataType(document)
            {
                GoodsNum = 2,
                PositionNumber = "11\u0411",
                AdditionalInformation = "B-222"
            });

            document.DTSCurrencyPayment.Add(new DTSCurrencyPaymentType(document)
            {
                GoodsNum = 1,
                PositionsNumber = "13\u0410",
                CurrencyCode = "EUR",
                CurrencyRate = 580.25m,
                CurrencyAmount = 1.00m
            });
            document.DTSCurrencyPayment.Add(new DTSCurrencyPaymentType(document)
            {
                GoodsNum = 2,
                PositionsNumber = "13\u0410",
                CurrencyCode = "RUB",
                CurrencyRate = 4.00m,
                CurrencyAmount = 3.00m
            });

            return document;
        }

        /// <summary>
        /// Fills all four method blocks whatever the method code is. Which branch appears in the
        /// export therefore depends only on the template and the method code fields. Each filler
        /// receives shift plus goods number, which is 1 for the first fixture item and 102 for the
        /// second.
        /// </summary>
        private static GoodsCustomsCostType CreateDts2Goody(DTSout_CUType dts, int goodsNumber, string methodCode, string baseMethodCode, decimal shift, string tnved)
        {
            GoodsCustomsCostType goods = new GoodsCustomsCostType(dts)
            {
                GTDGoodsNumber = goodsNumber,
                SheetNumber = 2,
                GoodsTNVEDCode = tnved,
                MethodNumberCode = methodCode,
                BaseMethodNumberCode = baseMethodCode,
                NationalDeclaredCustomsCost = 5000m + shift + goodsNumber,
                DollarDeclaredCustomsCost = 10m + (shift / 10m) + goodsNumber
            };

            FillDts2Method1(goods, shift + goodsNumber);
            FillDts2Method236(goods, shift + goodsNumber);
            FillDts2Method46(goods, shift + goodsNumber);
            FillDts2Method56(goods, shift + goodsNumber);

            return goods;
        }

        /// <summary>
        /// Every amount is its base value plus shift, so DealCurrencyAmount is 12.10 for the first
        /// fixture item and 113.10 for the second. The border place embeds the goods number, for
        /// example "BORDER-61-2".
        /// </summary>
        private static void FillDts2Method1(GoodsCustomsCostType goods, decimal shift)
        {
            DTSMethod1Type method = goods.DTS_CUCustomsCostCalculation.DTSMethod1;

            method.Method1CalculationBasis.DealCurrencyAmount = 11.10m + shift;
            method.Method1CalculationBasis.DealNationalAmount = 5438.89m + shift;
            method.Method1CalculationBasis.IndirectNationalPayment = 11.30m + shift;
            method.Method1CalculationBasis.BasisNationalAmount = 5450.19m + shift;

            method.Method1AdditionalSum.AgentBonus = 13.10m + shift;
            method.Method1AdditionalSum.PackageExpenses = 13.20m + shift;
            method.Method1AdditionalSum.StoreCost = 14.10m + shift;
            method.Method1AdditionalSum.ProductionToolkitCost = 14.20m + shift;
            method.Method1AdditionalSum.WorkingStockCost = 14.30m + shift;
            method.Method1AdditionalSum.DesignPayment = 14.40m + shift;
            method.Method1AdditionalSum.IntellectualPropertyPayment = 15.00m + shift;
            method.Method1AdditionalSum.SellerIncome = 16.00m + shift;
            method.Method1AdditionalSum.BorderTransportCharges = 17.00m + shift;
            method.Method1AdditionalSum.BorderPlace = string.Format("BORDER-61-{0}", goods.GTDGoodsNumber);
            method.Method1AdditionalSum.LoadCharges = 18.00m + shift;
            method.Method1AdditionalSum.InsuranceCharges = 19.00m + shift;
            method.Method1AdditionalSum.TotalAdditionalSum = 20.00m + shift;

            method.Method1Deduction.BuildingAmount = 21.00m + shift;
            method.Method1Deduction.UnionTransportCharge = 22.00m + shift;
            method.Method1Deduction.UnionTaxPayment = 23.00m + shift;
            method.Method1Deduction.TotalDeductionAmount = 24.00m + shift;
        }

        /// <summary>
        /// Sets the method 2/3/6 amounts with the same shift rule, puts the goods number into both
        /// border places, and assigns unit code values to both quantity blocks through
        /// SetUnitValue.
        /// </summary>
        private static void FillDts2Method236(GoodsCustomsCostType goods, decimal shift)
        {
            DTSMethod236Type method = goods.DTS_CUCustomsCostCalculation.DTSMethod236;

            method.Method2Basis.IdenticalDealNationalAmount = 210.00m + shift;

            method.Method2DealCorrect.MinusQuantityCorrect = 12.10m + shift;
            method.Method2DealCorrect.MinusCommerceCorrect = 12.20m + shift;
            method.Method2DealCorrect.MinusBorderTransportCharges = 12.30m + shift;
            method.Method2DealCorrect.MinusBorderPlace = string.Format("MINUS-BORDER-{0}", goods.GTDGoodsNumber);
            method.Method2DealCorrect.MinusLoadCharges = 12.40m + shift;
            method.Method2DealCorrect.MinusInsuranceCharges = 12.50m + shift;
            method.Method2DealCorrect.MinusTotalSum = 61.50m + shift;

            method.Method2DealCorrect.PlusQuantityCorrect = 14.10m + shift;
            method.Method2DealCorrect.PlusCommerceCorrect = 14.20m + shift;
            method.Method2DealCorrect.PlusBorderTransportCharges = 14.30m + shift;
            method.Method2DealCorrect.PlusBorderPlace = string.Format("PLUS-BORDER-{0}", goods.GTDGoodsNumber);
            method.Method2DealCorrect.PlusLoadCharges = 14.40m + shift;
            method.Method2DealCorrect.PlusInsuranceCharges = 14.50m + shift;
            method.Method2DealCorrect.PlusTotalSum = 71.50m + shift;
            method.Method2DealCorrect.TotalDealCorrect = 220.00m + shift;

            method.IdenticalGoodsQuantity.QuantityGoods = 2.00m + shift;
            method.DeclaratedGoodsQuantity.QuantityGoods = 3.00m + shift;
            SetUnitValue(method.IdenticalGoodsQuantity.Unit, "166", "2016");
            SetUnitValue(method.DeclaratedGoodsQuantity.Unit, "796", "2016");
        }

        /// <summary>
        /// Sets the method 4/6 basis and deduction amounts with the shift rule, and assigns unit
        /// values to the basis price and to the declared quantity.
        /// </summary>
        private static void FillDts2Method46(GoodsCustomsCostType goods, decimal shift)
        {
            DTSMethod46Type method = goods.DTS_CUCustomsCostCalculation.DTSMethod46;

            method.Method46Basis.IdenticalDealNationalPrice = 310.00m + shift;
            SetUnitValue(method.Method46Basis.IdenticalDealCode, "166", "2016");

            method.Method46Deduction.AgentCharge = 12.00m + shift;
            method.Method46Deduction.UnionTransportCharge = 13.00m + shift;
            method.Method46Deduction.UnionTaxPayment = 14.00m + shift;
            method.Method46Deduction.ProcessingAddedCost = 15.00m + shift;
            method.Method46Deduction.TotalDeductionAmount = 54.00m + shift;

            method.DeclaratedGoodsQuantity.QuantityGoods = 4.00m + shift;
            SetUnitValue(method.DeclaratedGoodsQuantity.Unit, "796", "2016");
        }

        /// <summary>
        /// Sets the method 5/6 basis amounts with the shift rule and puts the goods number into the
        /// border place, for example "BORDER-56-1".
        /// </summary>
        private static void FillDts2Method56(GoodsCustomsCostType goods, decimal shift)
        {
            DTSMethod56Type method = goods.DTS_CUCustomsCostCalculation.DTSMethod56;

            method.Method56Basis.ProductionStoreExpense = 110.00m + shift;
            method.Method56Basis.PackageExpenses = 111.00m + shift;
            method.Method56Basis.DesignPaymentProduction = 112.00m + shift;
            method.Method56Basis.GoodsCost = 120.00m + shift;
            method.Method56Basis.StoreCost = 121.00m + shift;
            method.Method56Basis.ProductionToolkitCost = 122.00m + shift;
            method.Method56Basis.ConsumablesCost = 123.00m + shift;
            method.Method56Basis.DesignPayment = 124.00m + shift;
            method.Method56Basis.CommerceExpense = 130.00m + shift;
            method.Method56Basis.BorderTransportCharges = 140.00m + shift;
            method.Method56Basis.BorderPlace = string.Format("BORDER-56-{0}", goods.GTDGoodsNumber);
            method.Method56Basis.LoadCharges = 150.00m + shift;
            method.Method56Basis.InsuranceCharges = 160.00m + shift;
        }

        /// <summary>
        /// The cast to object makes the null test a plain reference comparison, so no equality
        /// operator defined on Unit can run. IsLoaded is turned off before the code and list id are
        /// assigned and turned back on afterwards.
        /// </summary>
        private static void SetUnitValue(Unit unit, string code, string listId)
        {
            if ((object)unit == null)
            {
                return;
            }

            ((SaveObject)unit).IsLoaded = false;
            unit.Code = code;
            unit.ElUnitCodeListId = listId;
            ((SaveObject)unit).IsLoaded = true;
        }

        /// <summary>
        /// Reads the contract as UTF-8 and deserializes it with Json.NET through the snake_case
        /// names declared on the contract classes. A null result or a missing or empty context list
        /// fails the test before any validation runs.
        /// </summary>
        private static GoodsMappingContract LoadContract()
        {
            string contractPath = ResolveContractPath(ContractFileName);
            string json = File.ReadAllText(contractPath, Encoding.UTF8);
            GoodsMappingContract contract = JsonConvert.DeserializeObject<GoodsMappingContract>(json);

            contract.Should().NotBeNull("contract JSON must be valid");
            contract.Contexts.Should().NotBeNull("contract must contain contexts");
            contract.Contexts.Should().NotBeEmpty("contract must contain at least one context");

            return contract;
        }

        /// <summary>
        /// Validates one contract context in stages and records issues as it goes. Missing
        /// templates or an empty old scope end the check early, since later stages depend on them.
        /// The rest of the method classifies the old properties, checks the property sets against
        /// each other, maps required properties into the new scope, and finally scans the new scope
        /// for unbound values.
        /// </summary>
        private static void ValidateContext(
            MappingContext context,
            Dictionary<string, List<TemplateBindingNode>> templateCache,
            List<string> issues)
        {
            if (context == null)
            {
                issues.Add("Context is null in contract.");
                return;
            }

            // A blank template name was never added to the cache, so it reaches this branch and is
            // reported as not loaded.
            if (!templateCache.ContainsKey(context.OldTemplate))
            {
                issues.Add(string.Format("[{0}] Old template '{1}' was not loaded.", context.Name, context.OldTemplate));
                return;
            }

            if (!templateCache.ContainsKey(context.NewTemplate))
            {
                issues.Add(string.Format("[{0}] New template '{1}' was not loaded.", context.Name, context.NewTemplate));
                return;
            }

            List<TemplateBindingNode> oldNodes = templateCache[context.OldTemplate];
            List<TemplateBindingNode> newNodes = templateCache[context.NewTemplate];

            HashSet<string> oldScopedProperties = SelectProperties(oldNodes, context.OldPathContains);
            if (oldScopedProperties.Count == 0)
            {
                issues.Add(string.Format(
                    "[{0}] No old properties found in scope '{1}' for template '{2}'.",
                    context.Name,
                    context.OldPathContains,
                    context.OldTemplate));
                return;
            }

            HashSet<string> droppedProps = ToSet(context.IntentionallyDropped);
            HashSet<string> computedProps = ToSet(context.ComputedOrConstant);
            HashSet<string> requiredProps = ToSet(context.RequiredProperties);
            // Without an explicit required list, everything in the old scope that is neither
            // dropped nor computed becomes required. For example, old {.A, .B, .C} with .C
            // computed gives {.A, .B}.
            if (requiredProps.Count == 0)
            {
                requiredProps = new HashSet<string>(oldScopedProperties, StringComparer.Ordinal);
                requiredProps.ExceptWith(droppedProps);
                requiredProps.ExceptWith(computedProps);
            }

            // A defaulted required set cannot overlap the other two lists, so only explicit
            // contract lists can trigger overlap issues. Every list must also name only properties
            // that really occur in the old scope.
            ValidateDisjointSets(context, requiredProps, droppedProps, computedProps, issues);
            ValidateSubset(context, "required", requiredProps, oldScopedProperties, issues);
            ValidateSubset(context, "intentionally_dropped", droppedProps, oldScopedProperties, issues);
            ValidateSubset(context, "computed_or_constant", computedProps, oldScopedProperties, issues);

            // With full classification on, every old scoped property must belong to at least one
            // of the three lists. For example, old {.A, .B, .C} with required {.A} and dropped
            // {.B} reports ".C" as unclassified.
            if (context.RequireFullOldClassification)
            {
                HashSet<string> classified = new HashSet<string>(requiredProps, StringComparer.Ordinal);
                classified.UnionWith(droppedProps);
                classified.UnionWith(computedProps);

                List<string> unclassified = oldScopedProperties
                    .Where(p => !classified.Contains(p))
                    .OrderBy(p => p, StringComparer.Ordinal)
                    .ToList();

                if (unclassified.Count > 0)
                {
                    issues.Add(string.Format(
                        "[{0}] Unclassified old properties ({1}): {2}",
                        context.Name,
                        unclassified.Count,
                        string.Join(", ", unclassified)));
                }
            }

            Dictionary<string, string> propertyMapping = new Dictionary<string, string>(StringComparer.Ordinal);
            if (context.MappedProperties != null)
            {
                foreach (PropertyMapping mapping in context.MappedProperties)
                {
                    if (mapping == null || string.IsNullOrWhiteSpace(mapping.OldProperty) || string.IsNullOrWhiteSpace(mapping.NewProperty))
                    {
                        continue;
                    }

                    // Unlike BuildPropertyMap, a repeated old property is reported here. The first
                    // mapping is still the one used below.
                    if (propertyMapping.ContainsKey(mapping.OldProperty))
                    {
                        issues.Add(string.Format("[{0}] Duplicate mapping for old property '{1}'.", context.Name, mapping.OldProperty));
                        continue;
                    }

                    propertyMapping.Add(mapping.OldProperty, mapping.NewProperty);
                }
            }

            // Each required old property is translated through the mapping, or kept under its own
            // name. For example, with the mapping .A to .X, required {.A, .B} expects {.X, .B} in
            // the new scope.
            HashSet<string> expectedNewProperties = new HashSet<string>(StringComparer.Ordinal);
            foreach (string oldRequired in requiredProps)
            {
                string targetProp = propertyMapping.ContainsKey(oldRequired) ? propertyMapping[oldRequired] : oldRequired;
                expectedNewProperties.Add(targetProp);
            }

            HashSet<string> newScopedProperties = SelectProperties(newNodes, context.NewPathContains);
            if (newScopedProperties.Count == 0)
            {
                issues.Add(string.Format(
                    "[{0}] No new properties found in scope '{1}' for template '{2}'.",
                    context.Name,
                    context.NewPathContains,
                    context.NewTemplate));
                return;
            }

            List<string> missingInNew = expectedNewProperties
                .Where(p => !newScopedProperties.Contains(p))
                .OrderBy(p => p, StringComparer.Ordinal)
                .ToList();
            if (missingInNew.Count > 0)
            {
                issues.Add(string.Format(
                    "[{0}] Missing required mappings in new template ({1}): {2}",
                    context.Name,
                    missingInNew.Count,
                    string.Join(", ", missingInNew)));
            }

            // A property listed as intentionally dropped must not still be bound anywhere in the
            // new scope.
            List<string> onlyOldDropped = droppedProps
                .Where(newScopedProperties.Contains)
                .OrderBy(p => p, StringComparer.Ordinal)
                .ToList();
            if (onlyOldDropped.Count > 0)
            {
                issues.Add(string.Format(
                    "[{0}] Intentionally dropped properties are still present in new scope ({1}): {2}",
                    context.Name,
                    onlyOldDropped.Count,
                    string.Join(", ", onlyOldDropped)));
            }

            // Properties listed as new-only must be bound in the new scope even though they have
            // no old counterpart.
            List<string> missingNewOnly = ToSet(context.NewOnlyProperties)
                .Where(p => !newScopedProperties.Contains(p))
                .OrderBy(p => p, StringComparer.Ordinal)
                .ToList();
            if (missingNewOnly.Count > 0)
            {
                issues.Add(string.Format(
                    "[{0}] Missing expected new-only properties ({1}): {2}",
                    context.Name,
                    missingNewOnly.Count,
                    string.Join(", ", missingNewOnly)));
            }

            ValidateUnexpectedEmptyBindings(context, newNodes, issues);
        }

        /// <summary>
        /// Reports every pair of the three classification lists that share a property. Each overlap
        /// is listed sorted, with the context name.
        /// </summary>
        private static void ValidateDisjointSets(
            MappingContext context,
            HashSet<string> required,
            HashSet<string> dropped,
            HashSet<string> computed,
            List<string> issues)
        {
            List<string> overlapRequiredDropped = required.Where(dropped.Contains).OrderBy(p => p, StringComparer.Ordinal).ToList();
            List<string> overlapRequiredComputed = required.Where(computed.Contains).OrderBy(p => p, StringComparer.Ordinal).ToList();
            List<string> overlapDroppedComputed = dropped.Where(computed.Contains).OrderBy(p => p, StringComparer.Ordinal).ToList();

            if (overlapRequiredDropped.Count > 0)
            {
                issues.Add(string.Format("[{0}] required_properties overlaps intentionally_dropped: {1}",
                    context.Name, string.Join(", ", overlapRequiredDropped)));
            }
            if (overlapRequiredComputed.Count > 0)
            {
                issues.Add(string.Format("[{0}] required_properties overlaps computed_or_constant: {1}",
                    context.Name, string.Join(", ", overlapRequiredComputed)));
            }
            if (overlapDroppedComputed.Count > 0)
            {
                issues.Add(string.Format("[{0}] intentionally_dropped overlaps computed_or_constant: {1}",
                    context.Name, string.Join(", ", overlapDroppedComputed)));
            }
        }

        /// <summary>
        /// Reports the members of a set that the old scope does not bind, naming the set so the
        /// issue points at the contract list that needs editing.
        /// </summary>
        private static void ValidateSubset(
            MappingContext context,
            string setName,
            HashSet<string> subset,
            HashSet<string> superset,
            List<string> issues)
        {
            List<string> notFound = subset.Where(p => !superset.Contains(p)).OrderBy(p => p, StringComparer.Ordinal).ToList();
            if (notFound.Count > 0)
            {
                issues.Add(string.Format(
                    "[{0}] {1} contains properties not found in old scope ({2}): {3}",
                    context.Name,
                    setName,
                    notFound.Count,
                    string.Join(", ", notFound)));
            }
        }

        /// <summary>
        /// Finds Value and SectorValue nodes in the new scope that have no Property and whose
        /// Comment contains none of the allowed substrings. The substrings are matched
        /// case-insensitively. A single issue reports the total count and up to ten distinct
        /// examples.
        /// </summary>
        private static void ValidateUnexpectedEmptyBindings(MappingContext context, List<TemplateBindingNode> newNodes, List<string> issues)
        {
            List<string> allowedSubstrings = context.AllowedEmptyCommentSubstrings ?? new List<string>();

            List<TemplateBindingNode> emptyBindings = newNodes
                .Where(n => PathContains(n.Path, context.NewPathContains))
                .Where(n => n.Tag == "Value" || n.Tag == "SectorValue")
                .Where(n => string.IsNullOrWhiteSpace(n.Property))
                .Where(n => !HasAnySubstring(n.Comment, allowedSubstrings))
                .ToList();

            if (emptyBindings.Count == 0)
            {
                return;
            }

            // Examples are deduplicated and capped at ten so a large gap does not flood the
            // message. The count above still reflects every node.
            List<string> sample = emptyBindings
                .Select(n => string.Format("{0} (Comment='{1}')", n.Path, n.Comment))
                .Distinct()
                .Take(10)
                .ToList();

            issues.Add(string.Format(
                "[{0}] Unexpected empty bindings in new scope ({1}). Examples: {2}",
                context.Name,
                emptyBindings.Count,
                string.Join("; ", sample)));
        }

        /// <summary>
        /// A blank comment never matches, so an empty binding whose element has no comment cannot
        /// be exempted. Blank allowed substrings are ignored rather than matching everything.
        /// </summary>
        private static bool HasAnySubstring(string source, List<string> substrings)
        {
            if (string.IsNullOrWhiteSpace(source) || substrings == null || substrings.Count == 0)
            {
                return false;
            }

            foreach (string candidate in substrings)
            {
                if (string.IsNullOrWhiteSpace(candidate))
                {
                    continue;
                }

                if (source.IndexOf(candidate, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects the distinct non-blank Property values of the nodes whose path contains the
        /// scope, using an ordinal comparison.
        /// </summary>
        private static HashSet<string> SelectProperties(List<TemplateBindingNode> nodes, string pathContains)
        {
            HashSet<string> result = new HashSet<string>(StringComparer.Ordinal);
            foreach (TemplateBindingNode node in nodes)
            {
                if (!PathContains(node.Path, pathContains))
                {
                    continue;
                }

                if (!string.IsNullOrWhiteSpace(node.Property))
                {
                    result.Add(node.Property);
                }
            }

            return result;
        }

        /// <summary>
        /// A blank scope matches every path, so a context without a scope covers the whole
        /// template. Otherwise this is a case-insensitive substring test, so "CVDMethod46" also
        /// matches "CVDMethod46CalculationDetails".
        /// </summary>
        private static bool PathContains(string value, string pathContains)
        {
            if (string.IsNullOrWhiteSpace(pathContains))
            {
                return true;
            }

            return value.IndexOf(pathContains, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The trailing slash makes the patterns match only descendants of those branches. The
        /// branch element itself stays with the goods roots. For example,
        /// ".../CVDCurrencyExchangeDetails" bound to ".DTSCurrencyPayment" resolves on the goods
        /// types, while its child ".../CVDCurrencyExchangeDetails/DocumentBoxId" resolves on the
        /// currency-row types.
        /// </summary>
        private static List<PathValidationRoot> SelectRelativeGoodsRootsForPath(
            string templatePath,
            List<PathValidationRoot> goodsRoots,
            List<PathValidationRoot> currencyExchangeRoots,
            List<PathValidationRoot> additionalInfoRoots)
        {
            if (PathContains(templatePath, "CVDGoodsItemDetails/CVDCurrencyExchangeDetails/"))
            {
                return currencyExchangeRoots;
            }

            if (PathContains(templatePath, "CVDGoodsItemDetails/CVDAdditionalInformationDetails/"))
            {
                return additionalInfoRoots;
            }

            return goodsRoots;
        }

        /// <summary>
        /// Turns a contract list into an ordinal set of trimmed, non-blank entries. A null list
        /// gives an empty set, which is how properties absent from the JSON are handled.
        /// </summary>
        private static HashSet<string> ToSet(List<string> items)
        {
            HashSet<string> result = new HashSet<string>(StringComparer.Ordinal);
            if (items == null)
            {
                return result;
            }

            foreach (string item in items)
            {
                if (!string.IsNullOrWhiteSpace(item))
                {
                    result.Add(item.Trim());
                }
            }

            return result;
        }

        /// <summary>
        /// The item's MainObject continues as the document type, and the document's MainObject
        /// continues as GTD. A relative path can therefore climb two levels, for example
        /// ".MainObject.MainObject.X" resolves X on GTD.
        /// </summary>
        private static Dictionary<string, Type> CreateMainObjectHints(Type goodsType, Type dtsType)
        {
            return new Dictionary<string, Type>(StringComparer.Ordinal)
            {
                [goodsType.FullName + ".MainObject"] = dtsType,
                [dtsType.FullName + ".MainObject"] = typeof(GTD),
            };
        }

        /// <summary>
        /// An absolute path starts at the document, so only the document-to-GTD hint is needed.
        /// </summary>
        private static Dictionary<string, Type> CreateDocumentRootHints(Type dtsType)
        {
            return new Dictionary<string, Type>(StringComparer.Ordinal)
            {
                [dtsType.FullName + ".MainObject"] = typeof(GTD),
            };
        }

        /// <summary>
        /// Leading whitespace is ignored. A lone "." also counts as relative.
        /// </summary>
        private static bool IsRelativeBindingPath(string rawPath)
        {
            if (string.IsNullOrWhiteSpace(rawPath))
            {
                return false;
            }

            string path = rawPath.TrimStart();
            return path.StartsWith(".", StringComparison.Ordinal);
        }

        /// <summary>
        /// Checks that each dotted segment names a public instance property of the current type,
        /// following type hints and collection item types. A blank path, ".", or a path that is
        /// empty after the leading dot counts as valid. For example, ".A..B" fails with an empty
        /// segment at position 2, and an unknown name reports the segment number and the type it
        /// was looked up on.
        /// </summary>
        private static bool TryResolveBindingPath(string rawPath, PathValidationRoot root, out string error)
        {
            error = string.Empty;

            if (string.IsNullOrWhiteSpace(rawPath))
            {
                return true;
            }

            string path = rawPath.Trim();
            if (path == ".")
            {
                return true;
            }

            if (path.StartsWith(".", StringComparison.Ordinal))
            {
                path = path.Substring(1);
            }

            if (string.IsNullOrWhiteSpace(path))
            {
                return true;
            }

            string[] segments = path.Split('.');
            Type currentType = root.RootType;

            for (int i = 0; i < segments.Length; i++)
            {
                string segment = segments[i];
                if (string.IsNullOrWhiteSpace(segment))
                {
                    error = string.Format("contains an empty segment at position {0}", i + 1);
                    return false;
                }

                // GetProperty with these flags matches the name case-sensitively, so
                // ".sheetNumber" fails where ".SheetNumber" resolves.
                PropertyInfo prop = currentType.GetProperty(segment, BindingFlags.Instance | BindingFlags.Public);
                if (prop == null)
                {
                    error = string.Format("property '{0}' not found on type '{1}' (segment {2}/{3})",
                        segment, currentType.FullName, i + 1, segments.Length);
                    return false;
                }

                Type nextType = prop.PropertyType;
                Type hinted;
                string hintKey = currentType.FullName + "." + segment;
                if (root.TypeHints.TryGetValue(hintKey, out hinted))
                {
                    nextType = hinted;
                }

                currentType = UnwrapCollectionItemType(nextType);
            }

            return true;
        }

        /// <summary>
        /// Returns the item type for arrays and for List, IList, ICollection, IEnumerable and
        /// BindingList of one argument. Strings, non-generic classes, and other generic types such
        /// as Nullable or two-argument dictionaries are returned unchanged. A non-generic class
        /// that derives from a list is therefore not unwrapped.
        /// </summary>
        private static Type UnwrapCollectionItemType(Type type)
        {
            if (type == null || type == typeof(string))
            {
                return type;
            }

            if (type.IsArray)
            {
                return type.GetElementType();
            }

            if (!type.IsGenericType)
            {
                return type;
            }

            Type generic = type.GetGenericTypeDefinition();
            Type[] args = type.GetGenericArguments();
            if (args.Length != 1)
            {
                return type;
            }

            if (generic == typeof(List<>) ||
                generic == typeof(IList<>) ||
                generic == typeof(ICollection<>) ||
                generic == typeof(IEnumerable<>) ||
                generic == typeof(System.ComponentModel.BindingList<>))
            {
                return args[0];
            }

            return type;
        }

        /// <summary>
        /// Collects every binding-like attribute in the template together with its element path,
        /// Comment and source line, which SetLineInfo makes available.
        /// </summary>
        private static List<TemplateBindingAttributeNode> LoadTemplateBindingAttributes(string templatePath)
        {
            XDocument doc = XDocument.Load(templatePath, LoadOptions.SetLineInfo);
            List<TemplateBindingAttributeNode> result = new List<TemplateBindingAttributeNode>();
            if (doc.Root == null)
            {
                return result;
            }

            VisitBindingAttributeNode(doc.Root, doc.Root.Name.LocalName, result);
            return result;
        }

        /// <summary>
        /// One element can produce up to three entries, one for each binding attribute it carries.
        /// They all share the element's path, comment and line number.
        /// </summary>
        private static void VisitBindingAttributeNode(XElement element, string path, List<TemplateBindingAttributeNode> result)
        {
            string comment = ((string)element.Attribute("Comment") ?? string.Empty).Trim();
            IXmlLineInfo line = element;
            int lineNumber = line.HasLineInfo() ? line.LineNumber : 0;

            AddBindingAttributeCandidate(result, path, comment, lineNumber, "Property", element);
            AddBindingAttributeCandidate(result, path, comment, lineNumber, "Object", element);
            AddBindingAttributeCandidate(result, path, comment, lineNumber, "ImportProperty", element);

            foreach (XElement child in element.Elements())
            {
                VisitBindingAttributeNode(child, path + "/" + child.Name.LocalName, result);
            }
        }

        /// <summary>
        /// The value is trimmed, and elements whose attribute is absent or blank add nothing.
        /// Property and ImportProperty values are always kept.
        /// </summary>
        private static void AddBindingAttributeCandidate(
            List<TemplateBindingAttributeNode> result,
            string path,
            string comment,
            int line,
            string attributeName,
            XElement element)
        {
            string value = ((string)element.Attribute(attributeName) ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            // Для Object валидируем только явные пути вида .A.B.
            // Имена блоков/таблиц без точки пропускаем как служебные.
            if (attributeName == "Object" && value.IndexOf('.') < 0)
            {
                return;
            }

            result.Add(new TemplateBindingAttributeNode(path, attributeName, value, comment, line));
        }

        /// <summary>
        /// Records every element, bound or not, so tests can look for container tags and for
        /// unbound Value elements as well as for Property values.
        /// </summary>
        private static List<TemplateBindingNode> LoadTemplateNodes(string templatePath)
        {
            XDocument doc = XDocument.Load(templatePath, LoadOptions.SetLineInfo);
            List<TemplateBindingNode> result = new List<TemplateBindingNode>();
            if (doc.Root == null)
            {
                return result;
            }

            VisitNode(doc.Root, doc.Root.Name.LocalName, result);
            return result;
        }

        /// <summary>
        /// Missing Property and Comment attributes become empty strings. The line number is 0 when
        /// no line information is available.
        /// </summary>
        private static void VisitNode(XElement element, string path, List<TemplateBindingNode> nodes)
        {
            string property = ((string)element.Attribute("Property") ?? string.Empty).Trim();
            string comment = ((string)element.Attribute("Comment") ?? string.Empty).Trim();
            string tag = element.Name.LocalName;
            IXmlLineInfo line = element;
            int lineNumber = line.HasLineInfo() ? line.LineNumber : 0;

            nodes.Add(new TemplateBindingNode(path, tag, property, comment, lineNumber));

            foreach (XElement child in element.Elements())
            {
                VisitNode(child, path + "/" + child.Name.LocalName, nodes);
            }
        }

        /// <summary>
        /// Tries three fixed locations under the base directory, then the same fixed subfolder
        /// chain under the base directory and under each of its ancestors. The first existing file
        /// wins. If none exists, the exception lists every path that was tried.
        /// </summary>
        private static string ResolveContractPath(string fileName)
        {
            List<string> candidates = new List<string>
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElCopy", "Contracts", fileName),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Contracts", fileName),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName)
            };

            DirectoryInfo current = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (current != null)
            {
                candidates.Add(Path.Combine(current.FullName, "MeltaLin", "Tests", "DocumentsTest", "ElCopy", "Contracts", fileName));
                current = current.Parent;
            }

            string found = candidates.FirstOrDefault(File.Exists);
            if (!string.IsNullOrWhiteSpace(found))
            {
                return found;
            }

            throw new FileNotFoundException("Could not resolve mapping contract file. Checked:" + Environment.NewLine + string.Join(Environment.NewLine, candidates));
        }

        /// <summary>
        /// Tries fixed template folders under the base directory, the current directory and
        /// BaseTest.fAppPath, then a fixed folder chain under each ancestor of the base directory.
        /// The first existing file wins. If none exists, the exception names the file and lists
        /// every candidate.
        /// </summary>
        private static string ResolveTemplatePath(string fileName)
        {
            List<string> candidates = new List<string>
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MeltaLin", "Addons", "Templates", fileName),
                Path.Combine(Directory.GetCurrentDirectory(), "MeltaLin", "Addons", "Templates", fileName),
                Path.Combine(UnitTests.BaseTest.fAppPath, "MeltaLin", "Addons", "Templates", fileName),
                Path.Combine(UnitTests.BaseTest.fAppPath, "Templates", fileName),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", fileName)
            };

            DirectoryInfo current = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (current != null)
            {
                candidates.Add(Path.Combine(current.FullName, "MeltaLin", "Addons", "Templates", fileName));
                current = current.Parent;
            }

            string found = candidates.FirstOrDefault(File.Exists);
            if (!string.IsNullOrWhiteSpace(found))
            {
                return found;
            }

            throw new FileNotFoundException("Could not resolve template file '" + fileName + "'. Checked:" + Environment.NewLine + string.Join(Environment.NewLine, candidates));
        }

        /// <summary>
        /// A named starting type for path resolution plus hints keyed as "&lt;type full
        /// name&gt;.&lt;property name&gt;". Passing null hints gives an empty ordinal table.
        /// </summary>
        private sealed class PathValidationRoot
        {
            public PathValidationRoot(string name, Type rootType, Dictionary<string, Type> typeHints)
            {
                Name = name;
                RootType = rootType;
                TypeHints = typeHints ?? new Dictionary<string, Type>(StringComparer.Ordinal);
            }

            public string Name { get; private set; }
            public Type RootType { get; private set; }
            public Dictionary<string, Type> TypeHints { get; private set; }
        }

        /// <summary>
        /// One binding attribute found in a template: its element path, which attribute it came
        /// from, the trimmed value, the element's comment and its source line.
        /// </summary>
        private sealed class TemplateBindingAttributeNode
        {
            public TemplateBindingAttributeNode(string path, string attributeName, string attributeValue, string comment, int lineNumber)
            {
                Path = path;
                AttributeName = attributeName;
                AttributeValue = attributeValue;
                Comment = comment;
                LineNumber = lineNumber;
            }

            public string Path { get; private set; }
            public string AttributeName { get; private set; }
            public string AttributeValue { get; private set; }
            public string Comment { get; private set; }
            public int LineNumber { get; private set; }
        }

        /// <summary>
        /// One template element: its root-first path, local name, trimmed Property and Comment
        /// (empty when absent) and its source line.
        /// </summary>
        private sealed class TemplateBindingNode
        {
            public TemplateBindingNode(string path, string tag, string property, string comment, int lineNumber)
            {
                Path = path;
                Tag = tag;
                Property = property;
                Comment = comment;
                LineNumber = lineNumber;
            }

            public string Path { get; private set; }
            public string Tag { get; private set; }
            public string Property { get; private set; }
            public string Comment { get; private set; }
            public int LineNumber { get; private set; }
        }

        /// <summary>
        /// One method-branch expectation. Null tag or property arrays become empty arrays, which
        /// makes that part of the check pass trivially.
        /// </summary>
        private sealed class MethodSectionCheck
        {
            public MethodSectionCheck(string name, string scopePath, string[] requiredContainerTags, string[] expectedProperties)
            {
                Name = name;
                ScopePath = scopePath;
                RequiredContainerTags = requiredContainerTags ?? new string[0];
                ExpectedProperties = expectedProperties ?? new string[0];
            }

            public string Name { get; private set; }
            public string ScopePath { get; private set; }
            public string[] RequiredContainerTags { get; private set; }
            public string[] ExpectedProperties { get; private set; }
        }

        /// <summary>
        /// A full root-first template path and the exact Property expected at it.
        /// </summary>
        private sealed class ExpectedBinding
        {
            public ExpectedBinding(string path, string property)
            {
                Path = path;
                Property = property;
            }

            public string Path { get; private set; }
            public string Property { get; private set; }
        }

        /// <summary>
        /// One old-versus-new export comparison. The factory is called once per export, and null
        /// arrays or lists become empty ones.
        /// </summary>
        private sealed class GoodsCommonExportScenario
        {
            public GoodsCommonExportScenario(
                string name,
                string oldTemplate,
                Func<SaveObject> createDocument,
                string[] oldAdditionalPath,
                string[] oldCurrencyPath,
                List<PropertyMapping> propertyMappings)
            {
                Name = name;
                OldTemplate = oldTemplate;
                CreateDocument = createDocument;
                OldAdditionalPath = oldAdditionalPath ?? new string[0];
                OldCurrencyPath = oldCurrencyPath ?? new string[0];
                PropertyMappings = propertyMappings ?? new List<PropertyMapping>();
            }

            public string Name { get; private set; }
            public string OldTemplate { get; private set; }
            public Func<SaveObject> CreateDocument { get; private set; }
            public string[] OldAdditionalPath { get; private set; }
            public string[] OldCurrencyPath { get; private set; }
            public List<PropertyMapping> PropertyMappings { get; private set; }
        }

        /// <summary>
        /// Links a document factory to the method_context key that selects its contract context.
        /// </summary>
        private sealed class GoodsExportScenario
        {
            public GoodsExportScenario(string name, string methodContext, Func<SaveObject> createDocument)
            {
                Name = name;
                MethodContext = methodContext;
                CreateDocument = createDocument;
            }

            public string Name { get; private set; }
            public string MethodContext { get; private set; }
            public Func<SaveObject> CreateDocument { get; private set; }
        }

        /// <summary>
        /// Where a bound value appears in the exported XML. OutputPath is the element holding it,
        /// AttributeName is null when the value is element text, and OutputSiblingIndex is -1 when
        /// all elements at the path should be read.
        /// </summary>
        private sealed class ExportBindingTarget
        {
            public ExportBindingTarget(string templatePath, string outputPath, string property, string attributeName, int outputSiblingIndex)
            {
                TemplatePath = templatePath;
                OutputPath = outputPath;
                Property = property;
                AttributeName = attributeName;
                OutputSiblingIndex = outputSiblingIndex;
            }

            public string TemplatePath { get; private set; }
            public string OutputPath { get; private set; }
            public string Property { get; private set; }
            public string AttributeName { get; private set; }
            public int OutputSiblingIndex { get; private set; }
        }

        /// <summary>
        /// Root of the contract JSON. Contexts stays null when the key is absent, which
        /// LoadContract rejects.
        /// </summary>
        private sealed class GoodsMappingContract
        {
            [JsonProperty("contexts")]
            public List<MappingContext> Contexts { get; set; }
        }

        /// <summary>
        /// One mapping context from the contract. Lists absent from the JSON stay null and are read
        /// through ToSet or null checks. RequireFullOldClassification defaults to false when
        /// absent.
        /// </summary>
        private sealed class MappingContext
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("method_context")]
            public string MethodContext { get; set; }

            [JsonProperty("old_template")]
            public string OldTemplate { get; set; }

            [JsonProperty("old_path_contains")]
            public string OldPathContains { get; set; }

            [JsonProperty("require_full_old_classification")]
            public bool RequireFullOldClassification { get; set; }

            [JsonProperty("required_properties")]
            public List<string> RequiredProperties { get; set; }

            [JsonProperty("intentionally_dropped")]
            public List<string> IntentionallyDropped { get; set; }

            [JsonProperty("computed_or_constant")]
            public List<string> ComputedOrConstant { get; set; }

            [JsonProperty("new_template")]
            public string NewTemplate { get; set; }

            [JsonProperty("new_path_contains")]
            public string NewPathContains { get; set; }

            [JsonProperty("new_only_properties")]
            public List<string> NewOnlyProperties { get; set; }

            [JsonProperty("mapped_properties")]
            public List<PropertyMapping> MappedProperties { get; set; }

            [JsonProperty("allowed_empty_comment_substrings")]
            public List<string> AllowedEmptyCommentSubstrings { get; set; }
        }

        /// <summary>
        /// One old-to-new property pair. Blank sides are ignored by both mapping builders.
        /// </summary>
        private sealed class PropertyMapping
        {
            [JsonProperty("old_property")]
            public string OldProperty { get; set; }

            [JsonProperty("new_property")]
            public string NewProperty { get; set; }
        }
    }
}
