/*
 * Holds one document participant, either an organization or an individual, with its number,
 * address, identity document and branch. The constructor creates those four sub-objects and hands
 * each a reference to this participant. Assign fills the participant from another participant or
 * from a directory record. Sub-objects are filled through their own Assign and never replaced, so
 * the instances made in the constructor stay in place.
 */
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Участник документа (декларант, отправитель, получатель, перевозчик...): организация или
    /// физическое лицо, его номера, адрес, документ личности и обособленное подразделение.
    /// Смена IsOrganization сообщается через PropertyChanged.
    /// </summary>
    public partial class Declarant : SaveObject
    {
        private bool fIsOrganization = true;

        public Declarant()
        {
            ITN = new ITN { ParentObject = this };
            Address = new Address(this);
            IdentityCard = new IdentityCard { MainObject = this };
            BranchDescription = new BranchDescription { MainObject = this };
        }

        public string OrganizationName { get; set; }

        public string ShortName { get; set; }

        public bool IsOrganization
        {
            get { return fIsOrganization; }
            set
            {
                // The guard stops PropertyChanged from firing when the value is the same, for
                // example when Assign copies an unchanged flag.
                if (fIsOrganization != value)
                {
                    fIsOrganization = value;
                    DoPropertyChanged(nameof(IsOrganization));
                }
            }
        }

        public string BIN { get; set; }

        public string OKPO { get; set; }

        /// <summary>Код языка наименования (ISO 639-1).</summary>
        public string NameLang { get; set; }

        public int ContractorIndicatorInt { get; set; }

        /// <summary>Вкладка страны, на которой участник редактировался.</summary>
        public int Tab { get; set; }

        public ITN ITN { get; set; }

        public Address Address { get; set; }

        public IdentityCard IdentityCard { get; set; }

        public BranchDescription BranchDescription { get; set; }
    
        /// <summary>
        /// Заполняет участника из другого участника или из записи справочника участников ВЭД
        /// или иностранных лиц (наименование, краткое наименование, вид лица, номера, адрес,
        /// документ личности).
        /// </summary>
        public override void Assign(object source)
        {
            switch (source)
            {
                // Tab and BranchDescription are not copied, so they keep this participant's
                // values.
                case Declarant declarant:
                    OrganizationName = declarant.OrganizationName;
                    ShortName = declarant.ShortName;
                    IsOrganization = declarant.IsOrganization;
                    BIN = declarant.BIN;
                    OKPO = declarant.OKPO;
                    NameLang = declarant.NameLang;
                    ContractorIndicatorInt = declarant.ContractorIndicatorInt;
                    ITN.Assign(declarant.ITN);
                    Address.Assign(declarant.Address);
                    IdentityCard.Assign(declarant.IdentityCard);
                    break;
                // Only this record type carries an identity document. A foreign-persons record
                // leaves the current IdentityCard as it is.
                case Spr.sprParticipantsVEDRec rec:
                    AssignRecord(rec.Name, rec.KrName, rec.IsFiz, rec.OKPO, rec.ITN, rec.Address);
                    IdentityCard.Assign(rec.IdentityCard);
                    break;
                case Spr.sprForeignPersonsRec rec:
                    AssignRecord(rec.Name, rec.KrName, rec.IsFiz, rec.OKPO, rec.ITN, rec.Address);
                    break;
                // KATO and category records fill only the ITN; the rest of the participant is left
                // unchanged.
                case Spr.sprKatoRec _:
                case Spr.sprKategoriiRec _:
                    ITN.Assign(source);
                    break;
                default:
                    base.Assign(source);
                    break;
            }
        }

        /// <summary>
        /// Shared by both record types. BIN, NameLang and ContractorIndicatorInt are not touched.
        /// </summary>
        private void AssignRecord(string name, string shortName, bool isFiz, string okpo, ITN itn, Address address)
        {
            OrganizationName = name;
            ShortName = shortName;
            // Records store an individual flag, so it is negated: IsFiz true gives IsOrganization
            // false.
            IsOrganization = !isFiz;
            OKPO = okpo;
            ITN.Assign(itn);
            Address.Assign(address);
        }
}
}
