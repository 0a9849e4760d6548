using System.Linq;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        /// <summary>
        /// Графы 2, 8, 9 и 14 (отправитель, получатель, лицо, ответственное за финансовое урегулирование, декларант):
        /// из них графа B берёт плательщика новой строки (настройка GB_BinFromGrafa).
        /// </summary>
        public G2 g2 { get; set; } = new G2();

        public G8 g8 { get; set; } = new G8();

        public G9 g9 { get; set; } = new G9();

        public G14 g14 { get; set; } = new G14();

        private bool fAutoCalcG47 = true;

        /// <summary>
        /// Авторасчёт графы 47 (как у ДТ): включение вызывает CalcG47Lines товаров (кроме итоговых товаров списков;
        /// заглушка расчёта строит строки НДС только товарам ДТ), выключение открывает её для ручной правки; смена
        /// сообщается странице графы 47.
        /// </summary>
        public bool AutoCalcG47
        {
            get { return fAutoCalcG47; }
            set
            {
                if (fAutoCalcG47 == value)
                    return;
                fAutoCalcG47 = value;
                if (value)
                    GTDGoody.CalcG47Lines(Goodys.Concat(ListGoodys));
                DoPropertyChanged(nameof(AutoCalcG47));
                DoPropertyChanged(nameof(AutoCalcG47Binding));
            }
        }

        private bool fAutoCalcGB = true;

        /// <summary>
        /// Авторасчёт графы B (флажок страницы графы B): включение пересчитывает суммы по ДТ её записей по графе 47
        /// товаров (CalcResultListGb).
        /// </summary>
        public bool AutoCalcGBBinding
        {
            get { return fAutoCalcGB; }
            set
            {
                if (fAutoCalcGB == value)
                    return;
                fAutoCalcGB = value;
                if (value)
                    CalcResultListGb();
                DoPropertyChanged(nameof(AutoCalcGBBinding));
            }
        }

        /// <summary>
        /// Авторасчёт графы 47 для флажка страницы графы 47 (то же, что AutoCalcG47).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool AutoCalcG47Binding
        {
            get { return AutoCalcG47; }
            set { AutoCalcG47 = value; }
        }
    }
}
