using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Филиалы». FullList - филиалы всех участников; OriginalList и List - филиалы
    /// участника, ID которого передан первым параметром GetDictionary (без параметра - все).
    /// </summary>
    [Dictionary]
    public class sprFilials : BaseDictionary
    {
        public sprFilials()
        {
            ID = 21;
            Name = "Филиалы";
            fList = new BindingList<sprFilialRec>();
            fOriginalList = new BindingList<sprFilialRec>();
            Load("Filials");
            foreach (sprFilialRec rec in fOriginalList)
                FullList.Add(rec);
        }

        public BindingList<sprFilialRec> FullList { get; } = new BindingList<sprFilialRec>();

        public override object[] Parameters
        {
            get
            {
                return base.Parameters;
            }
            set
            {
                base.Parameters = value;
                int? orgID = value != null && value.Length > 0 && value[0] is int id ? id : (int?)null;
                fOriginalList.Clear();
                foreach (sprFilialRec rec in FullList)
                    if (orgID == null || rec.OrgID == orgID)
                        fOriginalList.Add(rec);
                // -1 makes SetLanguage rebuild List from the refilled OriginalList.
                int lang = fLanguage;
                fLanguage = -1;
                SetLanguage(lang);
            }
        }
    }
}
