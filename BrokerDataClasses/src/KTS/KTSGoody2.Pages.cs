namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// Графы товара КТС под именами формы КТС: это графы товара (g31, g34, g37...), стоимости и вес
    /// после корректировки; Previous* - значения до корректировки (из ДТ).
    /// </summary>
    public partial class KTSGoody2
    {
        public G31 G31
        {
            get { return g31; }
            set { g31 = value; }
        }

        public G37 G37
        {
            get { return g37; }
            set { g37 = value; }
        }

        public G41 G41
        {
            get { return g41; }
            set { g41 = value; }
        }

        public G43 G43
        {
            get { return g43; }
            set { g43 = value; }
        }

        public G44 G44
        {
            get { return g44; }
            set { g44 = value; }
        }

        /// <summary>
        /// Страна происхождения (графа 34).
        /// </summary>
        public CodeInfo OriginCountry
        {
            get { return g34; }
            set { g34 = value; }
        }

        /// <summary>
        /// Фактурная стоимость после корректировки (графа 42).
        /// </summary>
        public decimal InvoicedCost
        {
            get { return g42.Count; }
            set { g42.Count = value; }
        }

        /// <summary>
        /// Таможенная стоимость после корректировки (графа 45).
        /// </summary>
        public decimal CustomsCost
        {
            get { return g45; }
            set { g45 = value; }
        }

        /// <summary>
        /// Вес нетто после корректировки (графа 38).
        /// </summary>
        public decimal NetWeightQuantity
        {
            get { return g38; }
            set { g38 = value; }
        }

        /// <summary>
        /// Статистическая стоимость после корректировки (графа 46).
        /// </summary>
        public decimal StatisticalCost
        {
            get { return g46; }
            set { g46 = value; }
        }

        public decimal PreviousInvoicedCost { get; set; }

        public decimal PreviousCustomsCost { get; set; }

        public decimal PreviousNetWeightQuantity { get; set; }

        /// <summary>
        /// Вид корректировки (значение TypeKTSCorrection).
        /// </summary>
        public string TypeCorrect { get; set; }
    }
}
