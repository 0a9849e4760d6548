/*
 * Declares a classifier dictionary of sprUnitsEECRec records, identified by DictionarysID.ЕДВ_ЕАЭС
 * and its display name.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprUnitsEEC : sprClassifier<sprUnitsEECRec>
    {
        public sprUnitsEEC()
            : base((int)DictionarysID.ЕДВ_ЕАЭС, "Единицы измерения ЕАЭС")
        {
        }
    }
}
