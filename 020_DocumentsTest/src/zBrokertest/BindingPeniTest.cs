/*
 * Tests for BindingPeni, which takes its inputs as strings with a comma decimal separator. Peni
 * computes a result that is exposed as the number GetPeni and the text Penistr. The tests check
 * one fixed input set against 2.05, the default of each input property, and that setters keep the
 * string as given. They also check when IsDone treats the inputs as complete, and which messages
 * Penistr shows for empty or bad input.
 */
using Broker.GTD;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace zBrokertest
{
    [TestClass]
    public class BindingPeniTest : BaseTest
    {
        private string _prop1 = "";

        [TestMethod]
        public void BindingPeni_Test()
        {
            Assert.IsNotNull(new BindingPeni(), "Ошибка инициализации класса BindingPeni");
        }

        public string Prop1 { get => _prop1; set => _prop1 = value; }

        [TestMethod]

        public void BindingPeni_Test4()
        {
            // With Coef 2,5, QnDays 5, SumNedoimki 1000, Ratestv 6 and both flags set, Peni must
            // give 2.05.
            BindingPeni bd = new BindingPeni
            {
                Coef = "2,5",
                QnDays = "5",
                SumNedoimki = "1000",
                Ratestv = "6",
                PC = true,
                PMC = true
            };


            bd.Peni();

            Assert.AreEqual(bd.GetPeni, 2.05M);

        }

        [TestMethod]
        public void BindingPeni_Test5()
        {
            BindingPeni bd = new BindingPeni();
            // Coef starts as an empty string.
            Assert.AreEqual(bd.Coef, "");

            string test4 = "-11,1";

            // The setter keeps a negative comma value as the same string, without normalizing or
            // rejecting it.
            bd.Coef = "-11,1";
            test4 = bd.Coef;


            Assert.AreEqual("-11,1", test4);

        }

        [TestMethod]

        public void BindingPeni_Test7()
        {
            BindingPeni bd = new BindingPeni
            {
                Coef = "2,5",
                QnDays = "5",
                SumNedoimki = "1000",
                Ratestv = "6",
                PC = true,
                PMC = true
            };


            bd.Peni();

            Assert.AreEqual(bd.GetPeni, 2.05M);

        }

        [TestMethod]

        public void BindingPeni_Test8()
        {
            BindingPeni bd = new BindingPeni
            {
                Coef = "2,5",
                QnDays = "5",
                SumNedoimki = "1000",
                Ratestv = "6",
                PMC = false,
                PC = true
            };

            // With PMC false, IsDone stays false even though every input is filled.
            Assert.AreEqual(bd.IsDone, false);

            bd.PMC = true;
            // A QnDays of 0 still counts as filled.
            bd.QnDays = "0";
            Assert.AreEqual(bd.IsDone, true);

            bd.Coef = "1";
            bd.QnDays = "1";
            Assert.AreEqual(bd.IsDone, true);

            // An empty Ratestv makes IsDone false, while "0" counts as filled; SumNedoimki follows
            // the same rule below.
            bd.Ratestv = "";
            Assert.AreEqual(bd.IsDone, false);

            bd.Ratestv = "0";
            Assert.AreEqual(bd.IsDone, true);

            bd.SumNedoimki = "";
            Assert.AreEqual(bd.IsDone, false);

            bd.SumNedoimki = "0";
            Assert.AreEqual(bd.IsDone, true);

            // With SumNedoimki at 0 and Peni not called, GetPeni is expected to be 0.
            Assert.AreEqual(bd.GetPeni, 0M);

        }

        [TestMethod]

        public void BindingPeni_Test9()
        {
            BindingPeni bd = new BindingPeni
            {
                Coef = "2,5",
                QnDays = "5",
                SumNedoimki = "1000",
                Ratestv = "6",
                PMC = true,
                PC = true
            };


            bd.Peni();

            // Penistr writes the result with a comma, like the input format.
            Assert.AreEqual(bd.Penistr, "2,05");
            // An empty input gives the text asking to fill in the fields.
            bd.Coef = "";
            Assert.AreEqual(bd.Penistr, "заполните поля");
            bd.Coef = "1";
            Assert.AreEqual(bd.Penistr, bd.GetPeni.ToString());
            // A Coef that is not a number gives the calculation error text.
            bd.Coef = "sdasdas";
            Assert.AreEqual(bd.Penistr, "ошибка расчета");

        }

        [TestMethod]
        public void BindingPeni_Test10()
        {
            BindingPeni bd = new BindingPeni();
            // QnDays defaults to 1, while Coef and Ratestv start empty and SumNedoimki starts at
            // 0.
            Assert.AreEqual(bd.QnDays, "1");

            string test4 = "-11,1";

            bd.QnDays = "-11,1";
            test4 = bd.QnDays;


            Assert.AreEqual("-11,1", test4);

        }

        [TestMethod]
        public void BindingPeni_Test12()
        {
            BindingPeni bd = new BindingPeni();
            Assert.AreEqual(bd.Ratestv, "");

            string test4 = "-11,1";

            bd.Ratestv = "-11,1";
            test4 = bd.Ratestv;


            Assert.AreEqual("-11,1", test4);

        }

        [TestMethod]
        public void BindingPeni_Test13()
        {
            BindingPeni bd = new BindingPeni();
            Assert.AreEqual(bd.SumNedoimki, "0");

            string test4 = "-11,1";

            bd.SumNedoimki = "-11,1";
            test4 = bd.SumNedoimki;


            Assert.AreEqual("-11,1", test4);

        }


    }
}
