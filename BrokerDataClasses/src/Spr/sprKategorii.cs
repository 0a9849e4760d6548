/*
 * Categories dictionary, a classifier over sprKategoriiRec records registered under the
 * sprCategoryAll ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprKategorii : sprClassifier<sprKategoriiRec>
    {
        public sprKategorii()
            : base((int)DictionarysID.sprCategoryAll, "Категории")
        {
        }
    }
}
