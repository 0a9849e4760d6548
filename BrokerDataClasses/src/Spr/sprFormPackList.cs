/*
 * Packaging presence and absence codes, a classifier over sprFormPackListRec records under its own
 * dictionary ID.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprFormPackList : sprClassifier<sprFormPackListRec>
    {
        public sprFormPackList()
            : base((int)DictionarysID.sprFormPackList, "Коды наличия/отсутствия упаковки")
        {
        }
    }
}
