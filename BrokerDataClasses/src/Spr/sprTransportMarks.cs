using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Марки дорожных транспортных средств».
    /// </summary>
    [Dictionary]
    public class sprTransportMarks : BaseDictionary
    {
        public sprTransportMarks()
        {
            ID = (int)DictionarysID.sprTypeTransport;
            Name = "Марки дорожных транспортных средств";
            fList = new BindingList<sprTransportMarksRec>();
            fOriginalList = new BindingList<sprTransportMarksRec>();
            Load("TransportMarks");
        }

        /// <summary>
        /// Марка с этим кодом (точное совпадение); null, если кода нет в справочнике.
        /// </summary>
        public sprTransportMarksRec GetMarkCodeByCode(string code)
        {
            if (code == null)
                return null;
            foreach (sprTransportMarksRec rec in fList)
                if (rec.Code == code)
                    return rec;
            return null;
        }
    }
}
