/*
 * Banks dictionary. The constructor sets its number and name, creates both sprBankRec binding
 * lists and then calls Load for the Banks table to fill them.
 */
using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Банки».
    /// </summary>
    [Dictionary]
    public class sprBanks : BaseDictionary
    {
        public sprBanks()
        {
            ID = (int)DictionarysID.sprBanks;
            Name = "Банки";
            fList = new BindingList<sprBankRec>();
            fOriginalList = new BindingList<sprBankRec>();
            Load("Banks");
        }
    }
}
