using System;
using System.Linq;
using System.Text.Json;
using Cloud.Dto;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class CloudDtoTests
    {
        const string V2Declaration = @"{
  ""id"": ""6f9619ff-8b86-d011-b42d-00cf4fc964ff"",
  ""owner_bin"": ""123456789012"",
  ""main_data"": { ""gtm_tags"": [ { ""name"": ""g"", ""value"": ""1"" } ] },
  ""main_contract"": { ""delivery_term"": { ""delivery_terms_string_code"": ""FCA"", ""delivery_place"": ""Алматы"" } },
  ""consignor"": {
    ""organization_name"": ""ТОО Тест"",
    ""itn"": { ""country_program"": 398, ""bin"": ""123456789012"" },
    ""identity_card"": { ""identity_card_number"": ""N1"", ""identity_card_date"": ""2020-01-02T00:00:00"" },
    ""address"": { ""country_code"": ""KZ"", ""city"": ""Алматы"", ""street_house"": ""Абая 1"" },
    ""contact"": { ""phone"": ""+7 727 0000000"" },
    ""is_organization"": true
  },
  ""currency_list"": { ""currency_info"": [ { ""code"": ""USD"", ""rate"": 470.5, ""base"": 1, ""status"": 1 } ], ""euro_sbor"": 0.5 },
  ""goods"": [ {
    ""key"": 1,
    ""measurement"": {
      ""goods_quantity1"": { ""quantity"": 12.5, ""unit_code"": ""166"", ""unit_name"": ""кг"" },
      ""quantity_fact_unit"": { ""code"": ""796"", ""name"": ""шт"" }
    },
    ""delivery_term_list"": { ""items"": [ { ""delivery_terms_string_code"": ""DAP"" } ] },
    ""presented_document_list"": { ""items"": [ { ""document_mode_code"": ""01011"", ""document_number"": ""К-1"", ""document_date"": ""2024-01-05T00:00:00"" } ] }
  } ],
  ""dts"": { ""id"": ""6f9619ff-8b86-d011-b42d-00cf4fc964fe"", ""method"": 1, ""goods"": [ { ""cost"": 10.5 } ] },
  ""dts_exists"": true,
  ""version"": 3
}";

        [TestMethod]
        public void V2DeclarationReadsSnakeCaseAndWritesTheSameKeysBack()
        {
            var declaration = JsonSerializer.Deserialize<Cloud.Dto.v2.Declaration>(V2Declaration);
            Assert.AreEqual("123456789012", declaration.Consignor.ITN.BIN);
            Assert.AreEqual(CountryProgram.KZ, declaration.Consignor.ITN.CountryProgram);
            Assert.AreEqual("Абая 1", declaration.Consignor.Address.StreetHouse);
            Assert.AreEqual(new DateTime(2020, 1, 2), declaration.Consignor.IdentityCard.IdentityCardDate);
            Assert.AreEqual("FCA", declaration.MainContract.DeliveryTerm.DeliveryTermsStringCode);
            Assert.AreEqual(470.5m, declaration.CurrencyList.CurrencyInfo[0].Rate);
            Assert.AreEqual(CurrencyRateStatus.Actual, declaration.CurrencyList.CurrencyInfo[0].Status);
            var goods = declaration.Goods.Single();
            Assert.AreEqual(12.5m, goods.Measurement.GoodsQuantity1.Quantity);
            Assert.AreEqual("796", goods.Measurement.QuantityFactUnit.Code);
            Assert.AreEqual("DAP", goods.DeliveryTermList.Items[0].DeliveryTermsStringCode);
            Assert.AreEqual("К-1", goods.PresentedDocumentList.Items[0].DocumentNumber);
            Assert.AreEqual(new Guid("6f9619ff-8b86-d011-b42d-00cf4fc964fe"), declaration.DTS.Id);

            // Every key and value read comes back under the same path, the DTS keys this model
            // does not name included.
            using (var input = JsonDocument.Parse(V2Declaration))
            using (var output = JsonDocument.Parse(JsonSerializer.Serialize(declaration)))
                AssertContains(input.RootElement, output.RootElement, "$");
        }

        [TestMethod]
        public void StringEnumsRoundTripAsNames()
        {
            var save = JsonSerializer.Serialize(new Cloud.Dto.v1.DeclarationSaveResponse { Success = true, Status = SaveStatus.OwnerConflict });
            StringAssert.Contains(save, "\"Status\":\"OwnerConflict\"");
            Assert.AreEqual(SaveStatus.OwnerConflict, JsonSerializer.Deserialize<Cloud.Dto.v1.DeclarationSaveResponse>(save).Status);

            var ticket = JsonSerializer.Serialize(new Cloud.Dto.v1.TicketUpdateRequest { Permission = TicketPermission.GTD_XD3 | TicketPermission.GTD_PDF });
            StringAssert.Contains(ticket, "\"Permission\":\"GTD_XD3, GTD_PDF\"");
            Assert.AreEqual(TicketPermission.GTD_XD3 | TicketPermission.GTD_PDF, JsonSerializer.Deserialize<Cloud.Dto.v1.TicketUpdateRequest>(ticket).Permission);

            var rate = JsonSerializer.Serialize(new Cloud.Dto.v1.GoodsRateType { RateExcise = RateType.ETT });
            StringAssert.Contains(rate, "\"RateExcise\":\"ETT\"");
            StringAssert.Contains(rate, "\"RateDuty\":\"None\"");
            Assert.AreEqual(RateType.ETT, JsonSerializer.Deserialize<Cloud.Dto.v1.GoodsRateType>(rate).RateExcise);

            Assert.AreEqual("\"Draft\"", JsonSerializer.Serialize(SearchMode.Draft));
            Assert.AreEqual(SearchMode.Draft, JsonSerializer.Deserialize<SearchMode>("\"Draft\""));
            Assert.ThrowsException<JsonException>(() => JsonSerializer.Deserialize<SaveStatus>("\"Saved\""));
        }

        [TestMethod]
        public void V1DeclarationAnswerReadsWithOrganizationsAsObjects()
        {
            // The answer of GET /api/v1/declaration as the G47 comparison reads it (web defaults:
            // camelCase, case-insensitive).
            const string answer = @"{""success"":true,""message"":null,""version"":2,""declaration"":{
  ""id"":""6f9619ff-8b86-d011-b42d-00cf4fc964ff"",
  ""consignor"":{""organizationName"":""ТОО Тест"",""itn"":{""bin"":""123456789012"",""countryProgram"":398},""address"":{""city"":""Алматы""}},
  ""currencsyList"":{""currencyInfo"":[{""code"":""USD"",""rate"":470.5,""base"":1}]},
  ""goods"":[{""key"":7,""measurement"":{""goodsQuantity1"":{""quantity"":3,""unitCode"":""796""},""statisticalCost"":12.30},
              ""payment"":{""payments"":[{""paymentModeCode"":""1010"",""paymentAmount"":5000}]}}]}}";
            var response = JsonSerializer.Deserialize<Cloud.Dto.v1.DeclarationResponse>(answer, new JsonSerializerOptions(JsonSerializerDefaults.Web));
            Assert.IsTrue(response.Success);
            Assert.AreEqual(2, response.Version);
            var declaration = response.Declaration;
            Assert.AreEqual("ТОО Тест", declaration.Consignor.OrganizationName);
            Assert.AreEqual("123456789012", declaration.Consignor.ITN.BIN);
            Assert.AreEqual(1, declaration.CurrencsyList.CurrencyInfo[0].Base);
            Assert.AreEqual(7, declaration.Goods[0].Key);
            Assert.AreEqual(12.30m, declaration.Goods[0].Measurement.StatisticalCost);
            Assert.AreEqual("796", declaration.Goods[0].Measurement.GoodsQuantity1.UnitCode);
            Assert.AreEqual(5000m, declaration.Goods[0].Payment.Payments[0].PaymentAmount);
            Assert.IsNull(declaration.ChildGoods);
        }

        static void AssertContains(JsonElement expected, JsonElement actual, string path)
        {
            Assert.AreEqual(expected.ValueKind, actual.ValueKind, path);
            if (expected.ValueKind == JsonValueKind.Object)
            {
                foreach (var property in expected.EnumerateObject())
                {
                    Assert.IsTrue(actual.TryGetProperty(property.Name, out var value), path + "." + property.Name + " is missing");
                    AssertContains(property.Value, value, path + "." + property.Name);
                }
            }
            else if (expected.ValueKind == JsonValueKind.Array)
            {
                Assert.AreEqual(expected.GetArrayLength(), actual.GetArrayLength(), path);
                for (int i = 0; i < expected.GetArrayLength(); i++)
                    AssertContains(expected[i], actual[i], path + "[" + i + "]");
            }
            else if (expected.ValueKind == JsonValueKind.Number)
                Assert.AreEqual(expected.GetDecimal(), actual.GetDecimal(), path);
            else
                Assert.AreEqual(expected.ToString(), actual.ToString(), path);
        }
    }
}
