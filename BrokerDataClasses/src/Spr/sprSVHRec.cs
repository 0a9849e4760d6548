/*
 * One SVH row describing a warehouse and its register document, keyed by a generated integer.
 * Every stored field except ID is a grid column; the grid is sorted by document number and
 * filtered by name containing the typed text. While editing, picking a record from another
 * dictionary fills one field: a location record sets Type, and a customs record sets CustomsPost.
 */
using System;
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «СВХ»: склад временного хранения и документ о его включении в реестр.
    /// </summary>
    [SaveClass(AutoIncKey = true, TableName = "SVH", IsHistoryTable = false)]
    public class sprSVHRec : BaseDictionaryRecord
    {
        [NeedSave]
        public int ID { get; set; }

        [DictionaryGridColumn(Name = "Наименование СВХ", Width = 250, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string SVHName { get; set; }

        [DictionaryGridColumn(Name = "Документ", Width = 150)]
        [NeedSave]
        public string DocName { get; set; }

        [DictionaryGridColumn(Name = "Номер документа", Width = 120, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string DocNumber { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so a value never set holds DateTime.MinValue rather than null.
        /// </summary>
        [DictionaryGridColumn(Name = "Дата документа", Width = 90)]
        [NeedSave]
        public DateTime DocDate { get; set; }

        [DictionaryGridColumn(Name = "Тип", Width = 60)]
        [NeedSave]
        public string Type { get; set; }

        [DictionaryGridColumn(Name = "БИН владельца", Width = 100)]
        [NeedSave]
        public string OwnerBIN { get; set; }

        [DictionaryGridColumn(Name = "Таможенный пост", Width = 80)]
        [NeedSave]
        public string CustomsPost { get; set; }

        [DictionaryGridColumn(Name = "В реестре", Width = 60)]
        [NeedSave]
        public bool IsReestr { get; set; }

        public override bool EqualsID(object obj)
        {
            // Identity is ID only, so rows with identical document data but different IDs are
            // separate records.
            return obj is sprSVHRec rec && rec.ID == ID;
        }

        /// <summary>
        /// Выбор типа склада из справочника «Места нахождения товаров» (56) или таможенного поста (14): его код.
        /// </summary>
        public override void Assign(object source)
        {
            // Only the chosen record's code is kept. DoPropertyChanged is called for that one
            // property because the auto-property setter raises nothing itself.
            if (source is sprWhereMerchRec type)
            {
                Type = type.Code;
                DoPropertyChanged(nameof(Type));
            }
            else if (source is sprCustomsRec post)
            {
                CustomsPost = post.Code;
                DoPropertyChanged(nameof(CustomsPost));
            }
            else
            {
                // Any other source goes to the base Assign unchanged.
                base.Assign(source);
            }
        }
    }
}
