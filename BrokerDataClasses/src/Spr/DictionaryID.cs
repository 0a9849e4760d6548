/*
 * Gathers dictionary numbers for AppData.Dictionarys; most come from the DictionarysID
 * enumeration, while sprPaymentSpecific and Filials are fixed literals, the former equal to
 * DictID.PaymentSpecific.
 */
namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников (AppData.Dictionarys).
    /// </summary>
    public static class DictionaryID
    {
        public const int sprPaymentSpecific = 42;

        public const int ForeignPersons = (int)DictionarysID.sprForeignPerson;

        public const int ParticipantsVED = (int)DictionarysID.sprParticipantsVED;

        public const int Filials = 21;

        public const int Language = (int)DictionarysID.sprLang;

        public const int Kato = (int)DictionarysID.sprKato;

        public const int Kategorii = (int)DictionarysID.sprCategoryAll;
    }
}
