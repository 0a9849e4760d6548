/*
 * Classifier of TN VED codes for goods that use the preference system, registered under
 * sprTNGetPreferences and holding sprTNGetPreferencesRec rows.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprTNGetPreferences : sprClassifier<sprTNGetPreferencesRec>
    {
        public sprTNGetPreferences()
            : base((int)DictionarysID.sprTNGetPreferences, "Коды ТН ВЭД товаров, пользующихся системой преференций")
        {
        }
    }
}
