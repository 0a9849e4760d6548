using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графы и сведения ДТ, которые показывает главная страница декларации (GTDMain, KDTKTS_Main).
    /// </summary>
    public partial class GTD
    {
        private G29 fg29;
        private G30 fg30;

        /// <summary>
        /// Виды деклараций (значения Resolution).
        /// </summary>
        public static class ResolutionCodes
        {
            public const int Two = 2;
        }

        /// <summary>
        /// Смена даты расчёта: обработчик может отменить смену (Cancel).
        /// </summary>
        public event EventHandler<DateCalculateChangingEventArgs> DateCalculateChanging;

        /// <summary>
        /// Графа 10: страна первого назначения.
        /// </summary>
        public CodeInfo g10 { get; set; } = new CodeInfo();

        /// <summary>
        /// Графа 16: страна происхождения.
        /// </summary>
        public CodeInfo g16 { get; set; } = new CodeInfo();

        /// <summary>
        /// Графа 18: транспортное средство при отправлении (прибытии).
        /// </summary>
        public G18 g18 { get; set; } = new G18();

        /// <summary>
        /// Графа 19: контейнер ("1" - товары перевозятся в контейнерах, "0" - нет).
        /// </summary>
        public string g19 { get; set; }

        /// <summary>
        /// Графа 25 печатается (флажок "печать" у графы 25).
        /// </summary>
        public bool PrintG25 { get; set; }

        /// <summary>
        /// Графа 26 печатается (флажок "печать" у графы 26).
        /// </summary>
        public bool PrintG26 { get; set; }

        /// <summary>
        /// Графа 3, второй подраздел: число листов декларации - основной лист с первым товаром и
        /// добавочные листы по три товара (как у ТД).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int DocumentCount
        {
            get { return 1 + (Math.Max(Goodys.Count, 1) + 1) / 3; }
        }

        /// <summary>
        /// Графа 27: место погрузки (разгрузки).
        /// </summary>
        public G27 g27 { get; set; } = new G27();

        /// <summary>
        /// Графа 29: таможенный орган на границе.
        /// </summary>
        public G29 g29
        {
            get { return fg29 ?? (fg29 = new G29(this)); }
            set { fg29 = value; }
        }

        /// <summary>
        /// Графа 30: местонахождение товаров (прежний формат; переносится в g30_2).
        /// </summary>
        public G30 g30
        {
            get { return fg30 ?? (fg30 = new G30(this)); }
            set { fg30 = value; }
        }

        /// <summary>
        /// Версия формата, в котором документ загружен (переходы на новый формат её повышают).
        /// </summary>
        public int LoadedVersion { get; set; }

        /// <summary>
        /// Версия формата, в котором документ сохраняется.
        /// </summary>
        public int VerObject { get; private set; }

        public void SetVerObject(int version)
        {
            VerObject = version;
        }

        /// <summary>
        /// Дата курсов валют документа - дата расчёта.
        /// </summary>
        public DateTime CurrencyDate
        {
            get { return DateCalculate; }
        }

        /// <summary>
        /// Таможенные представители (список графы D).
        /// </summary>
        public IReadOnlyList<sprParticipantsVEDRec> CustomsDelegateList
        {
            get { return CustomsDelegates; }
        }

        /// <summary>
        /// Есть товары, поставляемые безвозмездно (их стоимость в графу 22 не входит).
        /// </summary>
        public bool IsG42Gratis
        {
            get { return Goodys.Any(s => s.g42GratisDelivery); }
        }
    }
}
