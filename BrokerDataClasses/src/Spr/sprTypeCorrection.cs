/*
 * Base for correction-kind code dictionaries: a subclass passes its number, name, table and
 * window, and the constructor loads TRec rows. List1-List6 split those rows by ListNo, and Exec
 * preselects the edited object when the caller gives no selection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник кода вида корректировки: значения знаков кода, по спискам List1-List6 (по ListNo).
    /// Выбор идёт в своём окне; Exec передаёт окну редактируемый код как выбранную строку.
    /// </summary>
    public abstract class sprTypeCorrection<TRec> : BaseDictionary
        where TRec : sprTypeCorrectionRec, new()
    {
        protected sprTypeCorrection(int id, string name, string table, string windowTypeName)
        {
            ID = id;
            Name = name;
            WindowTypeName = windowTypeName;
            fList = new BindingList<TRec>();
            fOriginalList = new BindingList<TRec>();
            Load(table);
        }

        public List<TRec> List1 { get { return GetList(1); } }

        public List<TRec> List2 { get { return GetList(2); } }

        public List<TRec> List3 { get { return GetList(3); } }

        public List<TRec> List4 { get { return GetList(4); } }

        public List<TRec> List5 { get { return GetList(5); } }

        public List<TRec> List6 { get { return GetList(6); } }

        /// <summary>
        /// Rebuilt from the working list on each read and sorted by Code as text, so "10" comes
        /// before "2". Rows whose ListNo is outside 1-6 appear in no list.
        /// </summary>
        private List<TRec> GetList(int listNo)
        {
            return fList.Cast<TRec>().Where(r => r.ListNo == listNo).OrderBy(r => r.Code).ToList();
        }

        public override bool Exec(object obj, object Selected = null)
        {
            return base.Exec(obj, Selected ?? obj);
        }
    }
}
