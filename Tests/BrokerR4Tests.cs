using System;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// Декларация говорит главному окну, когда вкладку списков товаров надо закрыть.
    /// </summary>
    [TestClass]
    public class BrokerR4Tests
    {
        private static Guid ListOf(GTD gtd, string g33)
        {
            GTDGoody goody = new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = g33, g35 = 2, g38 = 1 };
            goody.g34.Code = "CN";
            gtd.Goodys.Add(goody);
            return gtd.CreateListGoodys(new GroupGoody { G33 = g33, G34 = "CN", PrefSbor = goody.g36.Tax.Code,
                PrefDuty = goody.g36.Duty.Code, PrefExcise = goody.g36.Excise.Code, PrefNDS = goody.g36.NDS.Code, Enabled = true });
        }

        [TestMethod]
        public void TheListTabClosesOnlyWhenTheLastListIsRemoved()
        {
            GTD gtd = new GTD();
            Guid first = ListOf(gtd, "8471300000");
            Guid second = ListOf(gtd, "6403990000");
            int raised = 0;
            gtd.NeedCloseTabListGoodys += (s, e) => raised++;

            gtd.DeleteListGoodys(first);
            Assert.AreEqual(0, raised);

            gtd.DeleteListGoodys(second);
            Assert.AreEqual(1, raised);
        }
    }
}
