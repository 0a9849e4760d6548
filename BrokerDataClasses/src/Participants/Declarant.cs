using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Участник документа (декларант, отправитель, получатель, перевозчик...): организация или
    /// физическое лицо, его номера, адрес, документ личности и обособленное подразделение.
    /// Смена IsOrganization сообщается через PropertyChanged.
    /// </summary>
    public class Declarant : SaveObject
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
    }
}
