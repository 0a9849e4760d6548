using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using Cloud.SDK.Models.Declaration;
using Cloud.SDK.Models.Declaration.Goods;
using Cloud.SDK.Requests;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class CloudSDKTests
    {
        [TestMethod]
        public void DeclarationSaveRequestSerialisesWithItsXmlNames()
        {
            var request = new DeclarationSaveRequest
            {
                CorrelationId = new Guid("6f9619ff-8b86-d011-b42d-00cf4fc964ff"),
                VersionFrom = 1,
                VersionTo = 2,
                Declaration = new DeclarationType
                {
                    Consignor = new Cloud.Dto.v1.OrganizationType { OrganizationName = "ТОО Тест", ITN = new Cloud.Dto.v1.ITNType { CountryProgram = Cloud.Dto.CountryProgram.KZ, BIN = "123456789012" } },
                    CurrencsyList = new Cloud.Dto.v1.CurrencyListType { EuroSborStatus = Cloud.Dto.CurrencyRateStatus.Actual, CurrencyInfo = new[] { new Cloud.Dto.v1.CurrencyInfoType { Code = "USD", Rate = 470.5m, Base = 1, Status = Cloud.Dto.CurrencyRateStatus.Actual } } },
                    Goods = new[]
                    {
                        new GoodsType
                        {
                            Key = 1,
                            Packaging = new GoodsPackagingType { PackingInformation = new[] { new PackingInformationType() } },
                            Payment = new GoodsPaymentsType { Payments = new[] { new Cloud.Dto.v1.GoodsPaymentItemType { PaymentModeCode = "1010", PaymentAmount = 5000m, SysPaymentType = Cloud.Dto.PaymentCalculationType.Duty } } },
                        },
                    },
                },
            };

            var serializer = new XmlSerializer(typeof(DeclarationSaveRequest));
            var writer = new StringWriter();
            serializer.Serialize(writer, request);
            var xml = XDocument.Parse(writer.ToString());

            Assert.AreEqual("DeclarationSaveRequest", xml.Root.Name.LocalName);
            var goods = xml.Root.Element("Declaration").Element("Goods").Element("GoodsType");
            Assert.AreEqual("1010", goods.Element("Payment").Element("Payments").Element("GoodsPaymentType").Element("PaymentModeCode").Value);
            Assert.IsNotNull(goods.Element("Packaging").Element("PackingInformation").Element("PackagingInformation"));
            Assert.AreEqual("123456789012", xml.Root.Element("Declaration").Element("Consignor").Element("ITN").Element("BIN").Value);
            Assert.AreEqual("USD", xml.Root.Element("Declaration").Element("CurrencsyList").Element("CurrencyInfo").Element("CurrencyInfoType").Element("Code").Value);

            var back = (DeclarationSaveRequest)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.AreEqual(2, back.VersionTo);
            Assert.AreEqual(5000m, back.Declaration.Goods[0].Payment.Payments[0].PaymentAmount);
            Assert.AreEqual("ТОО Тест", back.Declaration.Consignor.OrganizationName);
        }
    }
}
