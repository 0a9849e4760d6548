using System;
using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Услуги прайс-листа». FullList — услуги всех прайс-листов; OriginalList и List —
    /// услуги прайс-листа, ID которого передан первым параметром GetDictionary (без него — все).
    /// </summary>
    [Dictionary]
    public class sprService : BaseDictionary
    {
        public sprService()
        {
            ID = 52;
            Name = "Услуги";
            fList = new BindingList<sprServiceRec>();
            fOriginalList = new BindingList<sprServiceRec>();
            Load("ActService");
            foreach (sprServiceRec rec in fOriginalList)
                FullList.Add(rec);
        }

        public BindingList<sprServiceRec> FullList { get; } = new BindingList<sprServiceRec>();

        public override object[] Parameters
        {
            get
            {
                return base.Parameters;
            }
            set
            {
                base.Parameters = value;
                Guid? priceID = value != null && value.Length > 0 && value[0] is Guid id ? id : (Guid?)null;
                fOriginalList.Clear();
                foreach (sprServiceRec rec in FullList)
                    if (priceID == null || rec.PriceID == priceID)
                        fOriginalList.Add(rec);
                // -1 makes SetLanguage rebuild List from the refilled OriginalList.
                int lang = fLanguage;
                fLanguage = -1;
                SetLanguage(lang);
            }
        }
    }
}
