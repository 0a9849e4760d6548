/*
 * Branch record of a foreign trade participant, stored in Filials with a counter key. OrgID ties
 * each branch to its owner, and sprFilials uses it to filter its list by the ID passed in its
 * parameters. BIN and RNN are saved as flat columns but live inside the ITN object, and the
 * address is exposed as text through Addr.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Филиал участника ВЭД (OrgID - ID участника). БИН и РНН хранятся в ITN.
    /// </summary>
    [SaveClass(AutoIncKey = true, TableName = "Filials", IsHistoryTable = false)]
    public class sprFilialRec : BaseDictionaryRecord
    {
        [NeedSave]
        public int ID { get; set; }

        /// <summary>
        /// sprFilials keeps only records whose OrgID equals the first parameter when that parameter
        /// is an int. Without one, every branch stays in the list.
        /// </summary>
        [NeedSave]
        public int OrgID { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        [NeedSave]
        public int NameLang { get; set; }

        /// <summary>
        /// Created once and get-only. BIN and RNN read and write through it, so the record keeps no
        /// separate values for them.
        /// </summary>
        public ITN ITN { get; } = new ITN();

        /// <summary>
        /// Delegates to ITN, so setting BIN changes ITN.BIN and the reverse.
        /// </summary>
        [DictionaryGridColumn(Name = "БИН", Width = 100)]
        [NeedSave]
        public string BIN
        {
            get { return ITN.BIN; }
            set { ITN.BIN = value; }
        }

        [DictionaryGridColumn(Name = "РНН", Width = 100)]
        [NeedSave]
        public string RNN
        {
            get { return ITN.RNN; }
            set { ITN.RNN = value; }
        }

        [NeedSave]
        public string RuINN { get; set; }

        [NeedSave]
        public string KPP { get; set; }

        [NeedSave]
        public bool IsFiz { get; set; }

        [NeedSave]
        public bool IsSvidet { get; set; }

        [NeedSave]
        public bool IsRussian { get; set; }

        /// <summary>
        /// Carries no NeedSave attribute; AddressText builds its one-line text from
        /// Addr.StringValue.
        /// </summary>
        public Address Addr { get; } = new Address();

        /// <summary>Адрес филиала одной строкой (список филиалов участника).</summary>
        public string AddressText
        {
            get { return Addr.StringValue; }
        }

        /// <summary>ОГРН и КПП российского филиала.</summary>
        [NeedSave]
        public string RuOGRN { get; set; }

        [NeedSave]
        public string RuKPP { get; set; }

        /// <summary>
        /// The same branch only when the other object is a sprFilialRec with an equal ID.
        /// </summary>
        public override bool EqualsID(object obj)
        {
            return obj is sprFilialRec rec && rec.ID == ID;
        }
    }
}
