/*
 * Deal character dictionary, number 46, the same value as SprCode.sprDealCharacter. It is loaded
 * from the DealCharacter table, and its lookups search the current list by exact code.
 */
using System.ComponentModel;
using System.Linq;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Характер сделки».
    /// </summary>
    [Dictionary]
    public class sprDealCharacter : BaseDictionary
    {
        public sprDealCharacter()
        {
            ID = 46;
            Name = "Характер сделки";
            fList = new BindingList<sprDealCharacterRec>();
            fOriginalList = new BindingList<sprDealCharacterRec>();
            Load("DealCharacter");
        }

        /// <summary>
        /// Returns the first record whose Code equals code exactly: no trimming, and case matters.
        /// For a null argument it finds a record whose Code is null.
        /// </summary>
        public sprDealCharacterRec GetDealCharacterByCode(string code)
        {
            return fList.Cast<sprDealCharacterRec>().FirstOrDefault(r => r.Code == code);
        }

        /// <summary>
        /// True only when GetDealCharacterByCode finds a record.
        /// </summary>
        public bool CodeExists(string code)
        {
            return GetDealCharacterByCode(code) != null;
        }
    }
}
