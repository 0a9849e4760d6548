using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Декларанты для графы 54».
    /// </summary>
    [Dictionary]
    public class sprDeclarantG54 : BaseDictionary
    {
        public sprDeclarantG54()
        {
            ID = (int)DictionarysID.sprDeclarant;
            Name = "Декларанты для графы 54";
            TypeEditDlgName = "Broker.SprDlg.DlgSprDeclarantG54";
            fList = new BindingList<sprDeclarantG54Rec>();
            fOriginalList = new BindingList<sprDeclarantG54Rec>();
            Load("DeclarantG54");
        }

        /// <summary>
        /// Есть ли в списке декларант с теми же фамилией, именем, отчеством и должностью
        /// (пустое и null равны); контакты и документ не сравниваются.
        /// </summary>
        public bool Find(sprDeclarantG54Rec rec)
        {
            foreach (sprDeclarantG54Rec item in fList)
                if (Same(item.SurName, rec.SurName) && Same(item.Name, rec.Name) &&
                    Same(item.SecondName, rec.SecondName) && Same(item.Post, rec.Post))
                    return true;
            return false;
        }

        private static bool Same(string a, string b)
        {
            return (a ?? "") == (b ?? "");
        }
    }
}
