using System;

namespace BrokerDataClasses
{
    public partial class DocG40
    {
        /// <summary>
        /// Строка не ссылается на предшествующий документ: нет таможни, номера, номера товара и даты.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(CodeCustom) && string.IsNullOrWhiteSpace(DocNumber)
                && string.IsNullOrWhiteSpace(GoodNumber) && DocDate == DateTime.MinValue;
        }
    }
}
