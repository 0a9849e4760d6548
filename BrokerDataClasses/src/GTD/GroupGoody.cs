using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Группа товаров ДТ для создания списка (или итоговый товар при расформировании списков):
    /// товары с одинаковыми кодом ТН ВЭД, доп. признаком и доп. кодом, страной происхождения,
    /// преференциями, номером в реестре ОИС, видом пошлины и признаками ограничения.
    /// </summary>
    public class GroupGoody
    {
        /// <summary>
        /// Группа выбрана пользователем.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// ID первого товара группы (итогового товара - при расформировании).
        /// </summary>
        public Guid Id { get; set; }

        public string G33 { get; set; }

        public string G33_1_3 { get; set; }

        public string TnvedDopCode { get; set; }

        public string G34 { get; set; }

        public string IPORegistryNumber { get; set; }

        /// <summary>
        /// Пошлина адвалорная (в составе комбинированной ставки).
        /// </summary>
        public bool IsDutyAdvalor { get; set; }

        public string PrefSbor { get; set; }

        public string PrefDuty { get; set; }

        public string PrefExcise { get; set; }

        public string PrefNDS { get; set; }

        public string RestrictionSign { get; set; }

        public string RestrictionSign_lorlavio { get; set; }

        /// <summary>
        /// Количество товаров группы (списочных товаров итогового товара).
        /// </summary>
        public int Count { get; set; }
    }
}
