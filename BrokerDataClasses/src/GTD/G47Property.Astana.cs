namespace BrokerDataClasses
{
    public partial class G47Property
    {
        /// <summary>
        /// После загрузки электронной копии ДТ (XML для АСТАНА) включаются авторасчёт графы B и
        /// графы 47 и автозаполнение документов графы 44.
        /// </summary>
        public bool G47EnableAutocalcAfterImportingXmlFromAstana { get; set; }
    }
}
