/*
 * Turns two DictionarysID entries into int constants, one exposed under the name sprDeclarantG54.
 */
namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Номера справочников (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static class DictionaryNames
    {
        public const int sprParticipantsVED = (int)DictionarysID.sprParticipantsVED;

        public const int sprDeclarantG54 = (int)DictionarysID.sprDeclarant;
    }
}
