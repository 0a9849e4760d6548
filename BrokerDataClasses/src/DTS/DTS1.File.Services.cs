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
        /// ДТС формы method к декларации fdt; progress - ход загрузки (isCopy и owner вызывающие передают пустыми).
        /// </summary>
        public DTS1(GTD fdt, int method, bool isCopy, IProgress progress, object owner)
        {
            this.fdt = fdt;
            Method = method;
        }
    }
}
