namespace BrokerDataClasses
{
    public static partial class Directories
    {
        /// <summary>Товарная номенклатура (ТН ВЭД), дерево кодов.</summary>
        public const int Tnved = DictionaryNameEnum.sprTnved;
    }
}
