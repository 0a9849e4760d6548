namespace BrokerDataClasses
{
    public static partial class DictID
    {
        /// <summary>Виды таможенных процедур (sprRegime).</summary>
        public const int GTDRegime = (int)DictionarysID.sprViewDocumentVyvType_Blank;
    }
}
