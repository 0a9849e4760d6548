namespace BrokerDataClasses
{
    public static partial class DictionaryEnum
    {
        /// <summary>Льготы (преференции) по таможенным платежам графы 36; раздел - второй параметр (4 сборы, 1 пошлина, 2 акциз, 3 НДС).</summary>
        public const int SBOR = (int)DictionarysID.sprKindPrefVed;
    }
}
