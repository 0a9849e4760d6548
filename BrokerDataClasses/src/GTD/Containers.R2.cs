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

        /// <summary>
        /// Текст графы 31.3: "количество: номер-коды длины, ширины/высоты и типа, ..." (количество и
        /// коды - если указаны), собранный по текущему списку контейнеров; пока в списке нет номеров -
        /// текст, введённый в поле графы.
        /// </summary>
        public string StringValue
        {
            get
            {
                string numbers = string.Join(", ", ContainerInfo.Where(c => !string.IsNullOrEmpty(c.ContainerNumber)).Select(c =>
                {
                    string codes = c.ContainerLengthCode + c.ContainerWidthHeightCode + c.ContainerTypeCode;
                    return string.IsNullOrEmpty(codes) ? c.ContainerNumber : c.ContainerNumber + "-" + codes;
                }));
                return numbers.Length == 0 ? base.StringValue : ContainerQuantity > 0 ? ContainerQuantity + ": " + numbers : numbers;
            }
            set { base.StringValue = value; }
        }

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
    }
}
