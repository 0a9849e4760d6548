/*
 * Holds one record of the foreign-persons dictionary, saved to the ForeignPersons table under an
 * auto-increment key. Each [NeedSave] property is a saved column, and the DictionaryGridColumn
 * ones also appear in the list grid. BIN and RNN have no storage of their own; they read and write
 * through the owned ITN object, so the saved columns and ITN always agree. Assign fills the record
 * from a Declarant and passes any other source to the base copy.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Иностранные лица». БИН и РНН хранятся в ITN.
    /// </summary>
    [SaveClass(AutoIncKey = true, TableName = "ForeignPersons", IsHistoryTable = false)]
    public class sprForeignPersonsRec : BaseDictionaryRecord
    {
        [NeedSave]
        public int ID { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string Name { get; set; }

        [DictionaryGridColumn(Name = "Краткое наименование", Width = 150)]
        [NeedSave]
        public string KrName { get; set; }

        [NeedSave]
        public int NameLang { get; set; }

        /// <summary>
        /// Get-only and created with the record, so BIN and RNN always forward to this one
        /// instance, and Assign updates it through ITN.Assign instead of replacing it.
        /// </summary>
        public ITN ITN { get; } = new ITN();

        [DictionaryGridColumn(Name = "БИН", Width = 100)]
        [NeedSave]
        public string BIN
        {
            get { return ITN.BIN; }
            set { ITN.BIN = value; }
        }

        [NeedSave]
        public string RNN
        {
            get { return ITN.RNN; }
            set { ITN.RNN = value; }
        }

        [NeedSave]
        public string OKPO { get; set; }

        [NeedSave]
        public bool IsFiz { get; set; }

        [NeedSave]
        public bool IsRussian { get; set; }

        public Address Address { get; } = new Address();

        /// <summary>
        /// Запись из участника документа (наименование, краткое наименование, вид лица, номера,
        /// адрес); прочее - по одноимённым колонкам.
        /// </summary>
        public override void Assign(object source)
        {
            Declarant declarant = source as Declarant;
            // A source that is not a Declarant goes to the base copy unchanged, and so does null,
            // since the as-cast yields null.
            if (declarant == null)
            {
                base.Assign(source);
                return;
            }
            Name = declarant.OrganizationName;
            KrName = declarant.ShortName;
            // IsFiz is the inverse of IsOrganization, so a declarant that is not an organization
            // becomes a natural-person record.
            IsFiz = !declarant.IsOrganization;
            OKPO = declarant.OKPO;
            ITN.Assign(declarant.ITN);
            Address.Assign(declarant.Address);
        }

        public override bool EqualsID(object obj)
        {
            // Identity is ID alone, so records with equal ID match even when their names or
            // numbers differ.
            return obj is sprForeignPersonsRec rec && rec.ID == ID;
        }
    }
}
