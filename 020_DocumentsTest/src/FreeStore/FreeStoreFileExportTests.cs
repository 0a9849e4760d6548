/*
 * Tests for the private static `GTD.PrepareFreeStoreXml`, called through reflection on a parsed
 * `XDocument` that it changes in place. The first two tests read an escaped XML fragment stored in
 * a `SpecificationData` tag. They expect `OriginalInvoiceCost` to be filled either from the
 * `InvoiceCostTS` attribute or from the sum of the `Product/InvoiceCost` values. The third test
 * checks that `Regime`, `g2`, `g22`, `g37`, `g44` and `g47` are still present after preparation.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BrokerDataClasses;

namespace DocumentsTest.FreeStore
{
	[TestClass]
	public class FreeStoreFileExportTests
	{
		[TestMethod]
		public void PrepareFreeStoreXml_FillsOriginalInvoiceCostFromInvoiceCostTs()
		{
			// The `Value` element holds escaped XML. The test expects its `InvoiceCostTS`
			// attribute of 123.45 to replace the existing 0 in `OriginalInvoiceCost`. The empty
			// `g9` element is there so its removal can be checked.
			XDocument xdoc = XDocument.Parse(@"<Root>
                    <Goodys>
                      <Item>
                        <g9 />
                        <g31>
                          <GoodsGroupDescription>
                            <List>
                              <Item>
                                <OriginalInvoiceCost>0</OriginalInvoiceCost>
                                <GtmSecretTags>
                                  <Item>
                                    <Name>SpecificationData</Name>
                                    <Value>&lt;Data InvoiceCostTS=""123.45"" /&gt;</Value>
                                  </Item>
                                </GtmSecretTags>
                              </Item>
                            </List>
                          </GoodsGroupDescription>
                        </g31>
                      </Item>
                    </Goodys>
                  </Root>");

			PrepareFreeStoreXml(xdoc);

			Assert.AreEqual(123.45m, ReadOriginalInvoiceCost(xdoc));
			// Preparation is expected to drop every `g9` element.
			Assert.IsFalse(xdoc.Descendants("g9").Any());
		}

		[TestMethod]
		public void PrepareFreeStoreXml_FillsOriginalInvoiceCostFromProductInvoiceCost()
		{
			// There is no `OriginalInvoiceCost` element here, and `ReadOriginalInvoiceCost` needs
			// exactly one. So the test expects the element to be created from the two
			// `Product/InvoiceCost` values.
			XDocument xdoc = XDocument.Parse(@"<Root>
                    <Goodys>
                      <Item>
                        <g31>
                          <GoodsGroupDescription>
                            <List>
                              <Item>
                                <GtmSecretTags>
                                  <Item>
                                    <Name>SpecificationData</Name>
                                    <Value>&lt;Data&gt;&lt;Product&gt;&lt;InvoiceCost&gt;70.5&lt;/InvoiceCost&gt;&lt;/Product&gt;&lt;Product&gt;&lt;InvoiceCost&gt;29.5&lt;/InvoiceCost&gt;&lt;/Product&gt;&lt;/Data&gt;</Value>
                                  </Item>
                                </GtmSecretTags>
                              </Item>
                            </List>
                          </GoodsGroupDescription>
                        </g31>
                      </Item>
                    </Goodys>
                  </Root>");

			PrepareFreeStoreXml(xdoc);

			// 70.5 + 29.5 = 100.
			Assert.AreEqual(100m, ReadOriginalInvoiceCost(xdoc));
		}

		[TestMethod]
		public void PrepareFreeStoreXml_KeepsFieldsUsedByGtmXd3Merge()
		{
			// Only the presence of these elements is asserted afterwards, not their contents.
			XDocument xdoc = XDocument.Parse(@"<Root>
                    <Regime><DirectionName>ИМ</DirectionName><RegimeCode>78</RegimeCode></Regime>
                    <g2><OrganizationName>Отправитель</OrganizationName></g2>
                    <g22><Currency><Code>840</Code></Currency></g22>
                    <Goodys>
                      <Item>
                        <g37><G37_1>40</G37_1><G37_2>78</G37_2><G37_3>000</G37_3></g37>
                        <g44><List><Item><DocumentCode>03011</DocumentCode><DocumentNum>Договор</DocumentNum></Item></List></g44>
                        <g47><List><Item><PaymentModeCode>1010</PaymentModeCode><PaymentAmount>100</PaymentAmount><PaymentCode>ИУ</PaymentCode></Item></List></g47>
                      </Item>
                    </Goodys>
                  </Root>");

			PrepareFreeStoreXml(xdoc);

			Assert.IsTrue(xdoc.Descendants("Regime").Any());
			Assert.IsTrue(xdoc.Descendants("g2").Any());
			Assert.IsTrue(xdoc.Descendants("g22").Any());
			Assert.IsTrue(xdoc.Descendants("g37").Any());
			Assert.IsTrue(xdoc.Descendants("g44").Any());
			Assert.IsTrue(xdoc.Descendants("g47").Any());
		}

		private static void PrepareFreeStoreXml(XDocument xdoc)
		{
			// `GetMethod` returns null when the name or binding flags do not match. The assert
			// then fails clearly instead of `Invoke` throwing a `NullReferenceException`.
			MethodInfo method = typeof(GTD).GetMethod("PrepareFreeStoreXml", BindingFlags.Static | BindingFlags.NonPublic);
			Assert.IsNotNull(method);
			// The target is null because the method is static. An exception thrown inside it
			// arrives wrapped in `TargetInvocationException`.
			method.Invoke(null, new object[] { xdoc });
		}

		private static decimal ReadOriginalInvoiceCost(XDocument xdoc)
		{
			// `Single` throws when there are zero or several `OriginalInvoiceCost` elements. The
			// invariant culture parses "123.45" with a dot on any machine culture.
			return decimal.Parse(xdoc.Descendants("OriginalInvoiceCost").Single().Value, CultureInfo.InvariantCulture);
		}
	}
}
