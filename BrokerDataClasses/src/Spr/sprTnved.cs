using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «ТН ВЭД» (записи, действующие на дату из параметров).
    /// </summary>
    [Dictionary]
    public partial class sprTnved : DateRangeDictionary
    {
        public sprTnved()
        {
            ID = 7;
            Name = "ТН ВЭД";
            WindowTypeName = "Broker.SprDlg.dlgTnvedTree";
            fList = new BindingList<sprTnvedRec>();
            fOriginalList = new BindingList<sprTnvedRec>();
            Load("Tnved");
        }

        /// <summary>
        /// Запись кода ТН ВЭД: при onDate - только действующая на дату справочника; null - кода нет.
        /// </summary>
        public sprTnvedTree GetTnvedRecByCode(string code, bool onDate = true)
        {
            return (onDate ? fList : fOriginalList).Cast<sprTnvedRec>().FirstOrDefault(r => r.Code == code);
        }

        /// <summary>
        /// Для каждой пары (дата, код) - действует ли код на эту дату (по всем записям справочника).
        /// </summary>
        public Dictionary<(DateTime, string), bool> GetDictTnvedCodesValidOnDate(List<(DateTime, string)> keys)
        {
            return keys.Distinct().ToDictionary(k => k, k => fOriginalList.Cast<sprTnvedRec>().Any(r => r.Code == k.Item2
                && r.BeginDate.Date <= k.Item1.Date && (!r.EndDate.HasValue || k.Item1.Date <= r.EndDate.Value.Date)));
        }
    }
}
