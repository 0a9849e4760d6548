/*
 * Tests how a goods item's processing-conditions form builds its display string and how that
 * string becomes item 6 of the box 31 text. Each test takes the first goods item of a new
 * Resolution 2 GTD and fills some GoodsCondition fields and products. It then calls
 * ReCalcStringValue and compares StringValue with an exact comma-separated line. Together the
 * cases fix the field order, the trimming and skipping of blank values, which product fields
 * appear, and that box 31 gains a "6. " line only when the form has content. The condition string
 * is recalculated before the box 31 string that embeds it.
 */
using System;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G31
{
    [TestClass]
    public class G31_6_ProcessingStringValueTests : BaseDbTest
    {
        private const string Inclinometer = "ИНКЛИНОМЕТР REFLEX EZ-TRAC XTF КОМПЛЕКТ ET7690, СОСТОЯНИЕ: Б/У";

        /// <summary>
        /// Resolution 2 is set before the goods item is taken. The description gives box 31 a known
        /// first line, "1. ТЕСТОВЫЙ ТОВАР".
        /// </summary>
        private static GTDGoody CreateR2Goody()
        {
            GTD gtd = new GTD();
            gtd.Resolution = 2;
            GTDGoody goody = gtd.Goodys[0];
            goody.g31.GoodsGroupDescription.GoodsDescription = "ТЕСТОВЫЙ ТОВАР";

            return goody;
        }

        /// <summary>
        /// Gives each of the five text fields a distinct value so the expected string reveals their
        /// order.
        /// </summary>
        private static void FillAllFields(GoodsCondition condition)
        {
            condition.RateOutputGoods = "РЕМОНТ";
            condition.GoodsIdentification = "ET7690";
            condition.Substitute = "123";
            condition.Description = "456";
            condition.OperationDesc = "789";
        }

        /// <summary>
        /// Products are built on the condition's MainObject and appended to WasteProducts, so their
        /// order in the string follows the order of these calls.
        /// </summary>
        private static void AddProduct(
            GoodsCondition condition,
            string tnved,
            string description,
            int kind,
            decimal quantity,
            string unitShortName)
        {
            ConditionsProduct product = new ConditionsProduct(condition.MainObject)
            {
                GoodsTNVEDCode = tnved,
                GoodsDescription = description,
                InformationKindCode = kind
            };
            product.ProcessingGoodsQuantity.QuantityGoods = quantity;
            product.ProcessingGoodsQuantity.Unit.ShortName = unitShortName;
            condition.WasteProducts.Add(product);
        }
        #region StringValue (сценарии из описания состава текста)

        /// <summary>
        /// Expected order is rate of output, identification, then each product's description and
        /// quantity with unit, then substitute, description and operation description. The
        /// product's TNVED code 9015809900 and kind 1 do not appear.
        /// </summary>
        [TestMethod]
        public void FullForm_Is_Joined_In_Decision257_Order()
        {
            GoodsCondition condition = CreateR2Goody().g31.GoodsCondition;
            FillAllFields(condition);
            AddProduct(
                condition,
                "9015809900",
                Inclinometer,
                1,
                1m,
                "ШТ");

            condition.ReCalcStringValue();

            Assert.AreEqual(
                "РЕМОНТ, ET7690, " + Inclinometer + ", 1 ШТ, 123, 456, 789",
                condition.StringValue);
        }

        [TestMethod]
        public void Only_RateOutput_And_Identification()
        {
            GoodsCondition condition = CreateR2Goody().g31.GoodsCondition;
            condition.RateOutputGoods = "РЕМОНТ";
            condition.GoodsIdentification = "ET7690";

            condition.ReCalcStringValue();

            Assert.AreEqual("РЕМОНТ, ET7690", condition.StringValue);
        }

        /// <summary>
        /// Reuses one condition: clearing OperationDesc and setting Substitute must leave only
        /// "123", so the first value is not kept over from the earlier recalculation.
        /// </summary>
        [TestMethod]
        public void Single_Field_Has_No_Leading_Or_Trailing_Separators()
        {
            GoodsCondition condition = CreateR2Goody().g31.GoodsCondition;
            condition.OperationDesc = "789";
            condition.ReCalcStringValue();
            Assert.AreEqual("789", condition.StringValue, "Только описание способа совершения операции");

            condition.OperationDesc = null;
            condition.Substitute = "123";
            condition.ReCalcStringValue();
            Assert.AreEqual("123", condition.StringValue, "Только сведения о замене");
        }

        /// <summary>
        /// "РЕМОНТ " loses its trailing space and the all-space identification is dropped together
        /// with its separator, leaving "РЕМОНТ, 456".
        /// </summary>
        [TestMethod]
        public void Values_Are_Trimmed_And_Blank_Values_Skipped()
        {
            GoodsCondition condition = CreateR2Goody().g31.GoodsCondition;
            condition.RateOutputGoods = "РЕМОНТ ";
            condition.GoodsIdentification = "   ";
            condition.Description = "456";

            condition.ReCalcStringValue();

            Assert.AreEqual("РЕМОНТ, 456", condition.StringValue);
        }

        /// <summary>
        /// The third product has quantity 0 and no unit, and the expected text carries only its
        /// name "ОТХОДЫ" with no quantity part.
        /// </summary>
        [TestMethod]
        public void Several_Products_In_Table_Order_Without_TNVED_And_Kind()
        {
            GoodsCondition condition = CreateR2Goody().g31.GoodsCondition;
            AddProduct(condition, "9015809900", "ПРОДУКТ", 1, 1m, "ШТ");
            AddProduct(condition, "7204210000", "ОСТАТОК", 2, 2m, "КГ");
            AddProduct(condition, "3915100000", "ОТХОДЫ", 3, 0m, null);

            condition.ReCalcStringValue();

            Assert.AreEqual(
                "ПРОДУКТ, 1 ШТ, ОСТАТОК, 2 КГ, ОТХОДЫ",
                condition.StringValue);
        }

        /// <summary>
        /// Place, the address region and city, the organization name and the BIN come after the
        /// operation description. The address is recalculated on its own before the condition
        /// string is built.
        /// </summary>
        [TestMethod]
        public void Place_And_Subject_Follow_Operation_Description()
        {
            GoodsCondition condition = CreateR2Goody().g31.GoodsCondition;
            FillAllFields(condition);
            condition.Place = "ЦЕХ 1";
            condition.AddressPlace.Region = "АКМОЛИНСКАЯ";
            condition.AddressPlace.City = "АСТАНА";
            condition.OrganizationName = "ТОО ПЕРЕРАБОТЧИК";
            condition.ITN.BIN = "123456789012";
            condition.AddressPlace.ReCalcStringValue();

            condition.ReCalcStringValue();

            Assert.AreEqual(
                "РЕМОНТ, ET7690, 123, 456, 789, ЦЕХ 1, АКМОЛИНСКАЯ, АСТАНА, "
                + "ТОО ПЕРЕРАБОТЧИК, 123456789012",
                condition.StringValue);
        }

        /// <summary>
        /// With both names set, only ShortName is written, and the number in ITN.Reserv is shown
        /// when no BIN is given.
        /// </summary>
        [TestMethod]
        public void Subject_ShortName_Wins_Over_Full_Name_And_IIN_Is_Shown()
        {
            GoodsCondition condition = CreateR2Goody().g31.GoodsCondition;
            condition.OrganizationName = "ПОЛНОЕ НАИМЕНОВАНИЕ";
            condition.ShortName = "ИП ИВАНОВ";
            condition.ITN.Reserv = "990101300123";

            condition.ReCalcStringValue();

            Assert.AreEqual("ИП ИВАНОВ, 990101300123", condition.StringValue);
        }

        /// <summary>
        /// Looks for the CR LF "6. " prefix so that a blank form cannot leave an empty item 6 line
        /// in box 31; a null box 31 string counts as empty.
        /// </summary>
        [TestMethod]
        public void Empty_Form_Gives_No_Line_6_In_G31()
        {
            GTDGoody goody = CreateR2Goody();
            goody.g31.GoodsCondition.ReCalcStringValue();
            goody.g31.ReCalcStringValue();

            Assert.AreEqual(string.Empty, goody.g31.GoodsCondition.StringValue);
            Assert.IsFalse(
                (goody.g31.StringValue ?? string.Empty).Contains("\r\n6. "),
                "Пустая форма 31.6 не должна давать строку п.6");
        }

        [TestMethod]
        public void G31_Preview_Contains_Line_6_And_Keeps_Line_1()
        {
            GTDGoody goody = CreateR2Goody();
            GoodsCondition condition = goody.g31.GoodsCondition;
            FillAllFields(condition);
            AddProduct(
                condition,
                "9015809900",
                Inclinometer,
                1,
                1m,
                "ШТ");

            condition.ReCalcStringValue();
            goody.g31.ReCalcStringValue();

            string result = goody.g31.StringValue ?? string.Empty;
            StringAssert.StartsWith(result, "1. ТЕСТОВЫЙ ТОВАР");
            StringAssert.Contains(result, "\r\n6. РЕМОНТ, ET7690, " + Inclinometer + ", 1 ШТ, 123, 456, 789");
        }

        #endregion
    }
}
