/*
 * Builds the languages dictionary: the constructor sets the ID and display name, creates empty
 * typed current and original lists of sprLanguageRec, then loads the Languages table.
 */
using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Языки».
    /// </summary>
    [Dictionary]
    public class sprLanguage : BaseDictionary
    {
        public sprLanguage()
        {
            ID = (int)DictionarysID.sprLang;
            Name = "Языки";
            fList = new BindingList<sprLanguageRec>();
            fOriginalList = new BindingList<sprLanguageRec>();
            Load("Languages");
        }
    }
}
