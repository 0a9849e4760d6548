using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    public partial class GuaranteeCurrency : SaveObject
    {
        /// <summary>
        /// Выбор валюты из справочника: буквенный код (его показывает графа) и наименование.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprCurrencyRec rec)
            {
                CurrencyCode = rec.CodeLat;
                Name = rec.Name;
                DoPropertyChanged(nameof(CurrencyCode));
                DoPropertyChanged(nameof(Name));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
