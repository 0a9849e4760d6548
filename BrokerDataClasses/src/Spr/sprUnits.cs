using System;
using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Единицы измерения» (записи, действующие на дату из параметров).
    /// </summary>
    [Dictionary]
    public class sprUnits : DateRangeDictionary
    {
        public sprUnits()
        {
            ID = (int)DictionarysID.sprAbsizedTypes;
            Name = "Единицы измерения";
            TypeEditDlgName = "Broker.SprDlg.dlgUnits";
            fList = new BindingList<sprUnitsRec>();
            fOriginalList = new BindingList<sprUnitsRec>();
            Load("Units");
        }

        /// <summary>
        /// Единица с этим кодом (пробелы по краям не учитываются); null, если её нет.
        /// </summary>
        public sprUnitsRec GetUnitByCode(string code)
        {
            if (code == null)
                return null;
            foreach (sprUnitsRec rec in fList)
                if (rec.Code != null && rec.Code.Trim() == code.Trim())
                    return rec;
            return null;
        }

        /// <summary>
        /// Единица, у которой краткое или полное наименование равно name без учёта регистра
        /// ("кг" находит килограмм); null, если её нет.
        /// </summary>
        public sprUnitsRec GetUnitByName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;
            name = name.Trim();
            foreach (sprUnitsRec rec in fList)
                if (string.Equals(rec.ShortName?.Trim(), name, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(rec.Name?.Trim(), name, StringComparison.OrdinalIgnoreCase))
                    return rec;
            return null;
        }
    }
}
