/*
 * Holds one participant record of the foreign-trade participants dictionary, saved to
 * ParticipantsVED with a key that is not auto-incremented. ITN, IdentityCard and Address are owned
 * objects created with the record. BIN, RNN, IdentityCardType and IdentityCardName have no backing
 * fields; they read and write through those objects, so the saved columns and the objects hold the
 * same values. EqualsID decides identity by certificate number, not by ID.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Участники ВЭД».
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "ParticipantsVED", IsHistoryTable = false)]
    public partial class sprParticipantsVEDRec : BaseDictionaryRecord
    {
        [NeedSave]
        public int ID { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        [NeedSave]
        public string KrName { get; set; }

        [NeedSave]
        public int NameLang { get; set; }

        /// <summary>
        /// БИН и РНН участника хранятся в ITN.
        /// </summary>
        public ITN ITN { get; } = new ITN();

        /// <summary>
        /// Second grid column; reading or writing it goes straight to ITN.BIN.
        /// </summary>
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
        public string RuINN { get; set; }

        [NeedSave]
        public string RuKPP { get; set; }

        [NeedSave]
        public string RuOGRN { get; set; }

        [NeedSave]
        public string KPP { get; set; }

        [NeedSave]
        public bool IsSvidet { get; set; }

        [NeedSave]
        public string CertificateName { get; set; }

        [NeedSave]
        public System.DateTime CertificateDate { get; set; }

        [NeedSave]
        public string ContractName { get; set; }

        [NeedSave]
        public string ContractNumber { get; set; }

        [NeedSave]
        public System.DateTime ContractDate { get; set; }

        [NeedSave]
        public bool ContractIsExportToG44 { get; set; }

        [NeedSave]
        public string TengeBankName { get; set; }

        [NeedSave]
        public string TengeBankBIN { get; set; }

        [NeedSave]
        public string TengeBankAddress { get; set; }

        [NeedSave]
        public string TengeBankBIK { get; set; }

        [NeedSave]
        public string CurrencyBankName { get; set; }

        [NeedSave]
        public string CurrencyBankBIN { get; set; }

        [NeedSave]
        public string CurrencyBankAddress { get; set; }

        [NeedSave]
        public string CurrencyBankBIK { get; set; }

        /// <summary>
        /// Get-only, so edits go into this instance in place and the IdentityCard-forwarding
        /// columns see them at once.
        /// </summary>
        public IdentityCard IdentityCard { get; } = new IdentityCard();

        /// <summary>
        /// Get-only like IdentityCard; any column that forwards to Address reads this same
        /// instance.
        /// </summary>
        public Address Address { get; } = new Address();

        // Вид документа личности хранится и в колонках записи.

        [NeedSave]
        public string IdentityCardType
        {
            get { return IdentityCard.IdentityCardType; }
            set { IdentityCard.IdentityCardType = value; }
        }

        [NeedSave]
        public string IdentityCardName
        {
            get { return IdentityCard.IdentityCardName; }
            set { IdentityCard.IdentityCardName = value; }
        }

        /// <summary>
        /// Вид документа личности по классификатору ЕАЭС.
        /// </summary>
        [NeedSave]
        public string IdentityCardTypeEEC { get; set; }

        /// <summary>
        /// Unlike IdentityCardType and IdentityCardName, the EEC pair is stored on the record
        /// itself and not in IdentityCard.
        /// </summary>
        [NeedSave]
        public string IdentityCardNameEEC { get; set; }

        [DictionaryGridColumn(Name = "Россия", Width = 60)]
        [NeedSave]
        public bool IsRussian { get; set; }

        [NeedSave]
        public string CertificateNumber { get; set; }

        public override bool EqualsID(object obj)
        {
            // Records match by CertificateNumber alone and ID is ignored; two records with null
            // certificate numbers also match, since object.Equals counts two nulls as equal.
            return obj is sprParticipantsVEDRec rec && Equals(rec.CertificateNumber, CertificateNumber);
        }
    }
}
