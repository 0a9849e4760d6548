using Core;

namespace BrokerDataClasses.DTS
{
    public partial class DTS1
    {
        public DTS1()
        {
            Method = 1;
        }

        /// <summary>
        /// ДТС формы method к документу owner (декларация - fdt); progress - ход загрузки (isCopy и
        /// последний аргумент вызывающие передают пустыми).
        /// </summary>
        public DTS1(BrokerSaveObject owner, int method, bool isCopy, IProgress progress, object ownerWindow)
        {
            fdt = owner as GTD;
            Method = method;
        }
    }
}
