using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Виды документов, удостоверяющих личность (ЕАЭС)» (записи, действующие на дату
    /// из параметров).
    /// </summary>
    [Dictionary]
    public class sprIdentityDocEEC : DateRangeDictionary
    {
        public sprIdentityDocEEC()
        {
            ID = (int)DictionarysID.sprIdentityDocEEC;
            Name = "Виды документов, удостоверяющих личность (ЕАЭС)";
            fList = new BindingList<sprIdentityDocRecEEC>();
            fOriginalList = new BindingList<sprIdentityDocRecEEC>();
            Load("IdentityDocEEC");
        }
    }
}
