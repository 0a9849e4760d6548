/*
 * Loads a source declaration and an expected edited one, then rewrites the g36 codes on four
 * goods. It appends one computed g47 line to the third goods and compares the g47 items of both
 * declarations.
 */
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;
using BrokerDataClasses;
using Broker.GTD;
using static BrokerDataClasses.AppData.Properties;

namespace DocumentsTest.G47
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-78", @"TestDocuments\TST-78")]
    public class TST78 : BaseDbTest
    {
        [TestMethod, Ignore]
        public void TST78_ChangePreferencyAndPeni()
        {
            var path = Path.Combine(fDocPath, @"TST-78", @"ДТ-1.xd3");
            var newPath = Path.Combine(fDocPath, @"TST-78", @"ДТ-5 изм.xd3");
            Assert.IsTrue(File.Exists(path));
            Assert.IsTrue(File.Exists(newPath));
            var gtd = new GTD();
            gtd.LoadFromFile(path);

            var gtdNew = new GTD();
            gtdNew.LoadFromFile(newPath);

            // Arguments go in order to the Tax, Duty, Excise and NDS codes, so Goodys needs at
            // least four items.
            SetPref(gtd.Goodys[0], "ОО", "ПП", "Z", "ПП");
            SetPref(gtd.Goodys[1], "ОО", "ГГ", "Z", "МД");
            SetPref(gtd.Goodys[2], "ОО", "НН", "Z", "НИ");
            SetPref(gtd.Goodys[3], "ОО", "МВ", "Z", "ФБ");

            //данные в колл. дни, ставка, итого вычисляюся
            var ofs_5060 = gtd.Goodys[2];
            //2121	5061	51	Доп.сбор(гр.47)	НДС		0		O
            var inst001 = new G47Item(gtd) { PaymentCode = "ВУ", PaymentModeCode = "5061", NumberDays = 30 };
            var qn_5061 = PrintProperty.QuntityNullsPrintG47_penirate;
            // Normalize takes its count from the penalty-rate print setting.
            inst001.Rate = 5.5m.Normalize(qn_5061);
            // Inputs are strings with comma decimals. Peni() runs before GetPeni is read, so it
            // yields the computed 113.01 that is stored as RateTotal.
            var pd = new BindingPeni() { Coef = "2,5", QnDays = "30", SumNedoimki = "10000", Ratestv = "5,5", PC = true, PMC = true };
            pd.Peni();
            var doppScbor_LastValue = pd.GetPeni;
            Assert.AreEqual(113.01m, doppScbor_LastValue);
            inst001.RateTotal = doppScbor_LastValue;


            //добляем к графе 47.5060 строку инструкции 47.5061
            ofs_5060.g47.List.Add(inst001);

            //сравниваем файлы
            GTDComparer.CompareG47Items(gtdNew, gtd);
        }

        /// <summary>
        /// Overwrites the four codes in place and returns nothing.
        /// </summary>
        private static void SetPref(GTDGoody gTDGoody, string tax, string duty, string excise, string nds)
        {
            gTDGoody.g36.Tax.Code = tax;
            gTDGoody.g36.Duty.Code = duty;
            gTDGoody.g36.Excise.Code = excise;
            gTDGoody.g36.NDS.Code = nds;

        }
    }
}
