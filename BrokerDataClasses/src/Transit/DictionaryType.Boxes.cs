namespace BrokerDataClasses
{
    public static partial class DictionaryType
    {
        /// <summary>КАТО (классификатор административно-территориальных объектов).</summary>
        public const int sprKATO = (int)DictionarysID.sprKato;

        /// <summary>Категории участников.</summary>
        public const int sprKATEGORY = (int)DictionarysID.sprCategoryAll;

        /// <summary>Филиалы участника ВЭД.</summary>
        public const int sprFilials = DictionaryID.Filials;
    }
}
