using System.ComponentModel;
using System.Linq;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Валюты».
    /// </summary>
    [Dictionary]
    public class sprCurrency : BaseDictionary
    {
        public sprCurrency()
        {
            ID = 12;
            Name = "Валюты";
            fList = new BindingList<sprCurrencyRec>();
            fOriginalList = new BindingList<sprCurrencyRec>();
            Load("Currency");
        }

        /// <summary>
        /// Валюта по буквенному коду (без учёта регистра) или цифровому коду; пробелы по краям не
        /// учитываются. null - null.
        /// </summary>
        public sprCurrencyRec GetCurrencyByCode(string code)
        {
            if (code == null)
                return null;
            code = code.Trim();
            return fList.Cast<sprCurrencyRec>().FirstOrDefault(r =>
                string.Equals(r.CodeLat?.Trim(), code, System.StringComparison.OrdinalIgnoreCase) || r.Code?.Trim() == code);
        }

        public sprCurrencyRec GetCurrencyByID(System.Guid id)
        {
            return fList.Cast<sprCurrencyRec>().FirstOrDefault(r => r.ID == id);
        }
    }
}
