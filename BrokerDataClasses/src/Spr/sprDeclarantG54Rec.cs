/*
 * Declarant record for box 54, stored in DeclarantG54 with a counter key. The name parts, post and
 * IIN are saved and shown in the grid; the identity card and Contacts carry no NeedSave attribute.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Декларант для графы 54: ФИО, должность, ИИН и документ, удостоверяющий личность.
    /// </summary>
    [SaveClass(AutoIncKey = true, TableName = "DeclarantG54", IsHistoryTable = false)]
    public partial class sprDeclarantG54Rec : BaseDictionaryRecord
    {
        /// <summary>
        /// Counter key. EqualsID compares by it, while sprDeclarantG54.Find matches by name parts
        /// and post instead.
        /// </summary>
        [NeedSave]
        public int ID { get; set; }

        [DictionaryGridColumn(Name = "Фамилия", Width = 150, Sort = GridColumnSort.Ascending, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string SurName { get; set; }

        [DictionaryGridColumn(Name = "Имя", Width = 120)]
        [NeedSave]
        public string Name { get; set; }

        [DictionaryGridColumn(Name = "Отчество", Width = 120)]
        [NeedSave]
        public string SecondName { get; set; }

        [DictionaryGridColumn(Name = "Должность", Width = 150)]
        [NeedSave]
        public string Post { get; set; }

        [DictionaryGridColumn(Name = "ИИН", Width = 100)]
        [NeedSave]
        public string IIN { get; set; }

        /// <summary>
        /// Carries no NeedSave attribute and has no grid column.
        /// </summary>
        public IdentityCard FillerIdentityCard { get; set; }

        /// <summary>
        /// The same record only when the other object is a sprDeclarantG54Rec with an equal ID.
        /// </summary>
        public override bool EqualsID(object obj)
        {
            return obj is sprDeclarantG54Rec rec && rec.ID == ID;
        }
    }
}
