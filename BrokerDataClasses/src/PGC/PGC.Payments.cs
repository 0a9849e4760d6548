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
    }
}
