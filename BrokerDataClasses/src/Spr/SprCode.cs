/*
 * Dictionary numbers for AppData.Dictionarys, as int constants. Some are literals and others are
 * cast from DictionarysID.
 */
namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников (AppData.Dictionarys).
    /// </summary>
    public static class SprCode
    {
        public const int sprCountry = 1;

        public const int sprTnved = 7;

        /// <summary>
        /// Must match the ID that the sprDealCharacter constructor sets, 46.
        /// </summary>
        public const int sprDealCharacter = 46;

        public const int sprForeignPersons = (int)DictionarysID.sprForeignPerson;

        public const int sprParticipantsVED = (int)DictionarysID.sprParticipantsVED;

        public const int sprLanguage = (int)DictionarysID.sprLang;

        public const int sprIdentificationMeans = (int)DictionarysID.sprTransGroup31_Blank;
    }
}
