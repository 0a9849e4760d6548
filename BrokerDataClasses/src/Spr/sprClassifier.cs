using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Классификатор "код - наименование" со сроком действия: загружается из таблицы, указанной
    /// в [SaveClass] его записи; список фильтруется по дате, переданной в GetDictionary.
    /// </summary>
    public abstract class sprClassifier<TRec> : DateRangeDictionary
        where TRec : sprClassifierRec, new()
    {
        protected sprClassifier(int id, string name)
        {
            ID = id;
            Name = name;
            WindowTypeName = null;
            // The lists must exist before Load fills them.
            fList = new BindingList<TRec>();
            fOriginalList = new BindingList<TRec>();
            Load(((SaveClassAttribute)Attribute.GetCustomAttribute(typeof(TRec), typeof(SaveClassAttribute))).TableName);
        }

        /// <summary>
        /// Первая запись текущего списка с этим кодом; пробелы по краям не учитываются, регистр
        /// учитывается. null - null.
        /// </summary>
        public TRec GetByCode(string code)
        {
            if (code == null)
                return null;
            code = code.Trim();
            foreach (TRec rec in fList)
                if (rec.Code != null && rec.Code.Trim() == code)
                    return rec;
            return null;
        }

        public List<TRec> GetAll()
        {
            return fList.Cast<TRec>().ToList();
        }
    }
}
