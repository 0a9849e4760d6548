/*
 * Static assertion helpers that compare an expected GTD with one produced by the code under test,
 * failing the MSTest run at the first mismatch. CompareGTD checks header fields by their
 * StringValue, then the goods counts, then a set of per-goods fields matched by index; by default
 * it finishes with Compare47GTDWoDate. Each Compare47 entry point calls CompareGoodysCount first,
 * because the per-goods loops index real.Goodys with expected's indices and rely on the counts
 * having matched. The Fluent variants add a deep FluentAssertions comparison of each G47Item on
 * top of the explicit field checks.
 */
using System;

using BrokerDataClasses;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest
{

    /// <summary>
    /// Класс для удобства сравнения ГТД
    /// </summary>
    public static class GTDComparer
    {


        /// <summary>
        /// Сравнение части полей, 47 лист сравнивается при compare47
        /// </summary>
        public static void CompareGTD(GTD expected, GTD real, bool compare47 = true)
        {
            // Header fields are compared through their StringValue text, with the field name as
            // the failure message; some lines use AssertHelper.AreEqual and the rest use
            // Assert.AreEqual.
            AssertHelper.AreEqual(expected.g2.StringValue, real.g2.StringValue, nameof(expected.g2));
            AssertHelper.AreEqual(expected.g8.StringValue, real.g8.StringValue, nameof(expected.g8));
            AssertHelper.AreEqual(expected.g9.StringValue, real.g9.StringValue, nameof(expected.g9));
            Assert.AreEqual(expected.g10.StringValue, real.g10.StringValue, nameof(expected.g10));
            Assert.AreEqual(expected.g11.StringValue, real.g11.StringValue, nameof(expected.g11));
            AssertHelper.AreEqual(expected.g14.StringValue, real.g14.StringValue, nameof(expected.g14));
            Assert.AreEqual(expected.g15.StringValue, real.g15.StringValue, nameof(expected.g15));
            Assert.AreEqual(expected.g16.StringValue, real.g16.StringValue, nameof(expected.g16));
            Assert.AreEqual(expected.g17.StringValue, real.g17.StringValue, nameof(expected.g17));
            Assert.AreEqual(expected.g18.StringValue, real.g18.StringValue, nameof(expected.g18));
            Assert.AreEqual(expected.g20.StringValue, real.g20.StringValue, nameof(expected.g20));
            Assert.AreEqual(expected.g21.StringValue, real.g21.StringValue, nameof(expected.g21));
            Assert.AreEqual(expected.g22.StringValue, real.g22.StringValue, nameof(expected.g22));
            Assert.AreEqual(expected.g24.StringValue, real.g24.StringValue, nameof(expected.g24));
            Assert.AreEqual(expected.g27.StringValue, real.g27.StringValue, nameof(expected.g27));
            Assert.AreEqual(expected.g28.StringValue, real.g28.StringValue, nameof(expected.g28));
            Assert.AreEqual(expected.g29.StringValue, real.g29.StringValue, nameof(expected.g29));
            Assert.AreEqual(expected.g30.StringValue, real.g30.StringValue, nameof(expected.g30));
            Assert.AreEqual(expected.g30_2.StringValue, real.g30_2.StringValue, nameof(expected.g30_2));
            Assert.AreEqual(expected.g39.StringValue, real.g39.StringValue, nameof(expected.g39));
            Assert.AreEqual(expected.g53.StringValue, real.g53.StringValue, nameof(expected.g53));
            Assert.AreEqual(expected.g55.StringValue, real.g55.StringValue, nameof(expected.g55));

            // GoodyCount and Goodys.Count are both checked. The second must pass before the loop
            // below, which indexes real.Goodys by positions taken from expected.Goodys.
            Assert.AreEqual(expected.GoodyCount, real.GoodyCount, "Goodys Count");

            Assert.AreEqual(expected.Goodys.Count, real.Goodys.Count, "Goodys.Count");
            for (int i = 0; i < expected.Goodys.Count; i++)
            {
                var ge = expected.Goodys[i];
                var gr = real.Goodys[i];
                // Goods are matched by position, so a reordered list fails even when the same
                // goods are present. Some fields are compared by StringValue, and others directly
                // through Assert.AreEqual, which uses Equals on the values.
                AssertHelper.AreEqual(ge.g31.StringValue, gr.g31.StringValue, nameof(ge.g31));
                Assert.AreEqual(ge.g33_1, gr.g33_1, nameof(ge.g33_1));
                Assert.AreEqual(ge.g33_1_1, gr.g33_1_1, nameof(ge.g33_1_1));
                Assert.AreEqual(ge.g33_1_3, gr.g33_1_3, nameof(ge.g33_1_3));
                Assert.AreEqual(ge.g32_2, gr.g32_2, nameof(ge.g32_2));
                Assert.AreEqual(ge.g33, gr.g33, nameof(ge.g33));
                Assert.AreEqual(ge.g34.StringValue, gr.g34.StringValue, nameof(ge.g34));
                Assert.AreEqual(ge.g35, gr.g35, nameof(ge.g35));

                Assert.AreEqual(ge.g37.StringValue, gr.g37.StringValue, nameof(ge.g37));
                Assert.AreEqual(ge.g38, gr.g38, nameof(ge.g38));
                Assert.AreEqual(ge.g38_2, gr.g38_2, nameof(ge.g38_2));
                Assert.AreEqual(ge.g43.StringValue, gr.g43.StringValue, nameof(ge.g43));

            }

            // compare47 defaults to true; passing false stops the comparison after the header and
            // goods fields.
            if (compare47)
                Compare47GTDWoDate(expected, real);
        }


        /// <summary>
        /// Сравнивает графу B целиком
        /// </summary>
        static void CompareGBFull(GTD expected, GTD real)
        {
            // Compares the whole gB value as one string, unlike CompareGBWoDate, which checks
            // selected fields item by item.
            Assert.AreEqual(expected.gB.StringValue, real.gB.StringValue, "\nГрафа B не соответствует!! \n");
        }

        /// <summary>
        ///  Сравнение полей объекта G47Item
        /// </summary>
        public static void CompareG47Item(G47Item expected, G47Item real)
        {
            // Only four fields are checked here; CompareG47ItemFluent calls this first so these
            // fields are asserted even if the deep comparison's exclusions would skip them.
            Assert.AreEqual(expected.PaymentType, real.PaymentType, nameof(G47Item.PaymentType));
            Assert.AreEqual(expected.PaymentAmount, real.PaymentAmount, nameof(G47Item.PaymentAmount));

            Assert.AreEqual(expected.PaymentModeCode, real.PaymentModeCode, nameof(G47Item.PaymentModeCode));
            Assert.AreEqual(expected.PaymentCode, real.PaymentCode, nameof(G47Item.PaymentCode));
        }


        /// <summary>
        /// Сравнение полей объекта G47Item с помощью FluentAssertions
        /// </summary>
        public static void CompareG47ItemFluent(G47Item expected, G47Item real)
        {
            //сравнение старых полей не входящих в метод, если вдруг отсутствуют 
            //в новом алгоритме будут сравниваться при любом раскладе
            CompareG47Item(expected, real);

            //тест библиотеки не охватывает случай с нулевыми значениями, если не путаю нужно 
            //отдельно тестировать на (null, null) и (null, "просто значение") 
            real.Should().BeEquivalentTo(expected, options =>
            options.Excluding(p => p.MainObject)//глубокое тестирование создает циклы т.к объекты из списков ссылаются на основной, а тот ссылается на них
            .Excluding(p => p.IsLoaded)
            .Excluding(p => p.OnlySetValue)
            .Excluding(p => p.CurrencyList)//не уверен что получится попробовать список валют при тестовой базе
            .Excluding(p => p.PaymentDoc)//объект, даже если пустой в real будет пустой строкой =>всегда ошибка
            .Excluding(p => p.PaymentDocstr)//класс, но возможно получится сравнивать и его 
                                    //т.к в отличии от строки его поля стиринговые-храняся в xml формате, 
                                    //объект гарантированно примается класс BasedictNomFiles 
            .Excluding(p => p.RateUseDate)//не уверен что получится попробовать список валют при тестовой базе

            //тест не хочет идти дальше этого, но перед этим два раза параметр Nullable перебрасывает, RateUseDate
            //повторно мне обработку лимитировать незачем
            .Using<decimal>(ctx => ctx.Subject.Should().BeApproximately(ctx.Expectation, 0.0001M)).WhenTypeIs<decimal>()
            .Using<decimal?>(ctx =>
            {

                // Decimals are compared with a tolerance of 0.0001, so 1.00005 matches 1.0001 but
                // 1.0 does not match 1.0002. For decimal? the tolerance applies only when both
                // sides have a value; otherwise an exact Be runs, so null against null passes and
                // null against any number fails.
                if (ctx.Subject != null && ctx.Expectation != null)
                    ctx.Subject.Value.Should().BeApproximately(ctx.Expectation.Value, 0.0001M);
                else
                     //Выдает ошибку, можно проверять поиском материнской строки
                     // Так как оригнальные свойства не могли быть null
                     ctx.Subject.Should().Be(ctx.Expectation);

            }).WhenTypeIs<decimal?>());

        }


        /// <summary>
        /// Сравнивает поля g47 погоодно объектов G47Item
        /// </summary>
        public static void CompareG47Items(GTD expected, GTD real)
        {

            // No count check is made here. It assumes real.Goodys has at least as many items as
            // expected.Goodys, which Compare47GTD and Compare47GTDWoDate ensure by calling
            // CompareGoodysCount first.
            for (int i = 0; i < expected.Goodys.Count; i++)
            {
                var ge = expected.Goodys[i];
                var gr = real.Goodys[i];
                // When both g47 lists are null, the goods item is skipped; when only one is null,
                // the IsNotNull asserts fail, so a list present on one side only counts as a
                // mismatch.
                if (ge.g47.List != null || gr.g47.List != null)
                {
                    Assert.IsNotNull(ge.g47.List);
                    Assert.IsNotNull(gr.g47.List);
                    Assert.AreEqual(ge.g47.List.Count, gr.g47.List.Count, "g47 не соответвует кол-во записей, Goodys index" + i);
                    // Any failure inside the item loop, assertion or otherwise, is caught and
                    // reported again through Assert.Fail with the goods index appended, so the
                    // message tells which goods item held the bad g47 entry.
                    try
                    {
                        for (int jt = 0; jt < ge.g47.List.Count; jt++)
                        {
                            var e = ge.g47.List[jt];
                            var r = gr.g47.List[jt];
                            CompareG47Item(e, r);
                        }
                    }
                    catch (Exception ex)
                    {
                        Assert.Fail(ex.Message + Environment.NewLine + "g47 не соответвует, Goodys index" + i);
                    }
                }
            }
        }


        /// <summary>
        /// Сравнивает все поля g47 объектов G47Item (c помощью FluentAssertions)
        /// </summary>
        public static void CompareG47ItemsFluent(GTD expected, GTD real)
        {

            // Same walk as CompareG47Items, but each item pair goes through CompareG47ItemFluent,
            // so both field-level and deep equivalence failures are reported with the goods index.
            for (int i = 0; i < expected.Goodys.Count; i++)
            {
                var ge = expected.Goodys[i];
                var gr = real.Goodys[i];
                if (ge.g47.List != null || gr.g47.List != null)
                {
                    Assert.IsNotNull(ge.g47.List);
                    Assert.IsNotNull(gr.g47.List);
                    Assert.AreEqual(ge.g47.List.Count, gr.g47.List.Count, "g47 не соответвует кол-во записей, Goodys index" + i);
                    try
                    {
                        for (int jt = 0; jt < ge.g47.List.Count; jt++)
                        {
                            var e = ge.g47.List[jt];
                            var r = gr.g47.List[jt];
                            CompareG47ItemFluent(e, r);
                        }
                    }
                    catch (Exception ex)
                    {
                        Assert.Fail(ex.Message + Environment.NewLine + "g47 не соответвует, Goodys index" + i);
                    }
                }
            }
        }

        /// <summary>
        /// Checks both the stored GoodyCount and the actual list length, since the two are held
        /// separately.
        /// </summary>
        public static void CompareGoodysCount(GTD expected, GTD real)
        {
            Assert.AreEqual(expected.GoodyCount, real.GoodyCount, "GoodysCount");
            Assert.AreEqual(expected.Goodys.Count, real.Goodys.Count, "Goodys.Count");
        }

        /// <summary>
        /// Вторая проверка графы 47
        /// </summary>
        public static void Compare47GTD(GTD expected, GTD real)
        {
            // Order matters: the count check must run before CompareG47Items, which indexes
            // real.Goodys without its own bounds check.
            CompareGoodysCount(expected, real);
            CompareGBFull(expected, real);
            CompareG47Items(expected, real);
        }

        /// <summary>
        /// Вторая проверка графы 47
        /// </summary>
        public static void Compare47GTDFluent(GTD expected, GTD real)
        {
            // Same steps as Compare47GTD, with the deep Fluent comparison of each G47Item in place
            // of the four-field check.
            CompareGoodysCount(expected, real);
            CompareGBFull(expected, real);
            CompareG47ItemsFluent(expected, real);
        }

        /// <summary>
        /// Вторая проверка графы 47
        /// </summary>
        public static void Compare47GTDWoDate(GTD expected, GTD real)
        {
            // Variant used by CompareGTD: gB is compared field by field through CompareGBWoDate
            // instead of as one full string.
            CompareGoodysCount(expected, real);
            CompareGBWoDate(expected, real);
            CompareG47Items(expected, real);
        }

        private static void CompareGBWoDate(GTD expected, GTD real)
        {
            // The list lengths must match first, since the loop reads real.gB.List at every index
            // of expected.gB.List.
            Assert.AreEqual(expected.gB.List.Count, real.gB.List.Count);
            for (int i = 0; i < expected.gB.List.Count; i++)
            {
                // Seven payment fields are compared for each gB item; other members of the item
                // are not compared.
                try
                {
                    var e = expected.gB.List[i];
                    var r = real.gB.List[i];
                    Assert.AreEqual(e.PaymentAmount, r.PaymentAmount, nameof(e.PaymentAmount));
                    Assert.AreEqual(e.PaymentCurrencyCode, r.PaymentCurrencyCode, nameof(e.PaymentCurrencyCode));
                    Assert.AreEqual(e.PaymentModeCode, r.PaymentModeCode, nameof(e.PaymentModeCode));
                    Assert.AreEqual(e.PaymentWayCode, r.PaymentWayCode, nameof(e.PaymentWayCode));
                    Assert.AreEqual(e.PreviousAmount, r.PreviousAmount, nameof(e.PreviousAmount));
                    Assert.AreEqual(e.SumDT, r.SumDT, nameof(e.SumDT));
                    Assert.AreEqual(e.SumDetailValid, r.SumDetailValid, nameof(e.SumDetailValid));
                }
                catch (AssertFailedException ex)
                {
                    // Only AssertFailedException is caught, so the index is added to assertion
                    // failures while any other exception passes through unchanged.
                    Assert.Fail(ex.Message + "\n gb item не соответвует, index" + i);
                }
            }
        }
    }
}
