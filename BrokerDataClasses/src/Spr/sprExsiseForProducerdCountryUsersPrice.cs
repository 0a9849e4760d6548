/*
 * Classifier of countries that use the excise rate for producers. sprClassifier loads it from
 * table ExciseProducerCountries.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprExsiseForProducerdCountryUsersPrice : sprClassifier<sprExsiseForProducerdCountryUsersPriceRec>
    {
        public sprExsiseForProducerdCountryUsersPrice()
            : base((int)DictionarysID.sprExsiseForProducerdCountryUsersPrice, "Страны-пользователи ставкой акциза для товаропроизводителей")
        {
        }
    }
}
