using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses
{
    /// <summary>
    /// Контейнеры товара: список, их количество и строка для графы.
    /// </summary>
    public partial class Containers
    {
        public BindingList<ContainerInfo> ContainerInfo { get; set; } = new BindingList<ContainerInfo>();

        public int ContainerQuantity { get; set; }

        /// <summary>Номера контейнеров через запятую.</summary>
        public string StringValue { get; set; }

        /// <summary>
        /// Удаляет контейнеры без номера и кодов.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (ContainerInfo info in ContainerInfo.Where(c => string.IsNullOrEmpty(c.ContainerNumber) && string.IsNullOrEmpty(c.ContainerTypeCode)
                && string.IsNullOrEmpty(c.ContainerLengthCode) && string.IsNullOrEmpty(c.ContainerWidthHeightCode)).ToList())
            {
                ContainerInfo.Remove(info);
            }
        }

        public void ReCalcStringValue()
        {
            StringValue = string.Join(", ", ContainerInfo.Select(c => c.ContainerNumber).Where(n => !string.IsNullOrEmpty(n)));
        }
    }
}
