/*
 * Base record for code–name classifiers with a validity period. ID, Code and Name raise a property
 * change only when the value actually changes. Identity is decided by the exact runtime type and
 * the code.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись классификатора "код - наименование" со сроком действия. Ключ записи - ID
    /// (счётчик таблицы), одна и та же запись - один и тот же код.
    /// </summary>
    public abstract class sprClassifierRec : DateRangeDictionaryRecord
    {
        /// <summary>
        /// Backing fields let each setter compare the old value with the new one before notifying.
        /// </summary>
        private int fID;
        private string fCode;
        private string fName;

        [NeedSave]
        public int ID
        {
            get { return fID; }
            set
            {
                // Assigning the same value returns early, so no change event is raised and bound
                // grids are not refreshed for nothing.
                if (fID == value) return;
                fID = value;
                DoPropertyChanged("ID");
            }
        }

        [DictionaryGridColumn(Name = "Код", Width = 80, Sort = GridColumnSort.Ascending, VisibleIndex = 0),
         NeedSave]
        public string Code
        {
            get { return fCode; }
            set
            {
                if (fCode == value) return;
                fCode = value;
                DoPropertyChanged("Code");
            }
        }

        [DictionaryGridColumn(Name = "Наименование", Width = 400, ColumnFilter = GridColumnFilter.Contains, VisibleIndex = 1),
         NeedSave]
        public string Name
        {
            get { return fName; }
            set
            {
                if (fName == value) return;
                fName = value;
                DoPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Identity ignores ID. A match needs exactly the same runtime type and an ordinal,
        /// case-sensitive equal Code, and two null codes match. A record of a sibling classifier
        /// with the same code does not match, and neither does null.
        /// </summary>
        public override bool EqualsID(object obj)
        {
            return obj != null && obj.GetType() == GetType() && ((sprClassifierRec)obj).Code == Code;
        }
    }
}
