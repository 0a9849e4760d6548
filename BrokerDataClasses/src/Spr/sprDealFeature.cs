using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Особенности сделки» (второй подраздел графы 24).
    /// </summary>
    [Dictionary]
    public class sprDealFeature : sprClassifier<sprDealFeatureRec>
    {
        public sprDealFeature()
            : base(45, "Особенности сделки")
        {
        }

        /// <summary>
        /// Запись, код которой стоит во втором подразделе графы 24.
        /// </summary>
        public override object GetDictionaryRecord(object obj)
        {
            return obj is G24 box ? GetByCode(box.Name) : base.GetDictionaryRecord(obj);
        }
    }
}
