/*
 * Builds a Resolution 2 declaration whose first goods item has two containers and checks its 31.3
 * container text. It then saves the declaration to a temporary .xd3 file in the default format and
 * loads it into a fresh GTD. The loaded copy must keep Resolution 2. It must also give the same
 * 31.3 text, both on its own and inside the whole graph 31 text, without the document being
 * reopened. The finally block removes the temporary file whether or not the asserts pass.
 */
using System;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using UnitTests;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using DocumentsTest.ElCopy;

namespace DocumentsTest.G31
{
    /// <summary>
    /// Регрессия: 31.3 после загрузки ДТ формата Кеден должна содержать коды размеров и типов
    /// контейнеров и оставаться доступной при переоткрытии экспорта ДТ.
    /// </summary>
    [TestClass]
    public class ContainersStringValueAfterLoadTests : BaseDbTest
    {
        [TestMethod]
        public void Resolution2_LoadFromFile_ContainerTypeAndSizeCodes_ShownWithoutReopen()
        {
            // The test ends as inconclusive rather than failed while the switch date in the
            // properties is still later than the current time.
            if (BrokerDataClasses.AppData.Properties.DTProperty.Solution21SwitchDateTemp >
                DateTime.Now)
            {
                Assert.Inconclusive(
                    "Дата перехода на решение № 21 ещё не наступила — формат 31.3 Кеден не включён.");
            }

            var gtd = new GTD(null, null) {Resolution = 2};
            var goody = gtd.Goodys[0];
            var containers = goody.g31.Containers;
            containers.ContainerType = "ME";
            containers.ContainerQuantity = 2;
            containers.ContainerInfo.Add(new ContainerInfo(goody)
            {
                ContainerNumber = "ULCU2100674",
                ContainerLengthCode = "2",
                ContainerWidthHeightCode = "2",
                ContainerTypeCode = "G1"
            });
            containers.ContainerInfo.Add(new ContainerInfo(goody)
            {
                ContainerNumber = "TGHU1234567",
                ContainerLengthCode = "4",
                ContainerWidthHeightCode = "5",
                ContainerTypeCode = "R1"
            });

            // The expected text is the quantity, a colon, then each container number, a dash and
            // its length, width/height and type codes. For example, 2, 2 and G1 give 22G1, and 4,
            // 5 and R1 give 45R1. The two entries are joined by a comma and a space.
            const string expected = "2: ULCU2100674-22G1, TGHU1234567-45R1";
            Assert.AreEqual(expected, containers.StringValue,
                "Precondition failed: 31.3 исходной ДТ в формате Кеден.");

            // A GUID in the name keeps repeated or parallel runs from sharing the same file.
            var tempFile = Path.Combine(
                Path.GetTempPath(),
                "g31_3_containers_" + Guid.NewGuid().ToString("N") + ".xd3");
            try
            {
                gtd.SaveToFile(tempFile, FileType.MM_DEF_FORMAT);

                var loaded = new GTD(null, null);
                loaded.LoadFromFile(tempFile);
                // A loaded Resolution other than 2 would change the expected format, so this is
                // checked before the text is compared.
                Assert.AreEqual(2, loaded.Resolution,
                    "Precondition failed: загруженная ДТ должна быть Кеден.");

                var g31 = loaded.Goodys[0].g31;
                Assert.AreEqual(expected, g31.Containers.StringValue,
                    "31.3 после загрузки должна содержать коды размеров и типа каждого контейнера.");
                // Inside the whole graph 31 text, the 31.3 part is expected to follow the prefix
                // "3. ".
                StringAssert.Contains(g31.StringValue, "3. " + expected,
                    "Гр.31 на основной форме должна показывать 31.3 с кодами размеров и типа.");
            }
            finally
            {
                if (File.Exists(tempFile))
                    File.Delete(tempFile);
            }
        }
    }
}
