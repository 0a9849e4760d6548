/*
 * Numbers of dictionaries as an enum. Most members take their value from DictionarysID, so they
 * follow it; sprTnved alone is the literal 7, the same number as SprCode.sprTnved.
 */
namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Номера справочников; вызывающие приводят их к int.
    /// </summary>
    public enum DictionaryTypes
    {
        sprCountry = DictionarysID.sprLand,
        sprTnved = 7,
        sprLang = DictionarysID.sprLang,
        sprDocumentCode = DictionarysID.sprTypeDoc,
        sprSpecialSimplifiedForm = DictionarysID.sprSpesUproshenia,
        sprModCustoms = DictionarysID.sprPostsOfficers,
        sprGoodsPaymentType = DictionarysID.sprKVTP
    }
}
