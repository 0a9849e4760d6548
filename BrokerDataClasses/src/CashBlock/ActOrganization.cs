using System.Linq;
using System.Xml.Serialization;
using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses.CashBlock
{
    /// <summary>
    /// Сторона акта: поставщик, покупатель, грузоотправитель или грузополучатель. Каждая
    /// заполняет свои поля; реквизиты берут из справочника участников ВЭД.
    /// </summary>
    public class ActOrganization : SaveObject
    {
        [NeedSave]
        public string OrganizationName { get; set; }

        [NeedSave]
        public string BIN { get; set; }

        [NeedSave]
        public string RNN { get; set; }

        [NeedSave]
        public string INN { get; set; }

        [NeedSave]
        public string KBe { get; set; }

        [NeedSave]
        public string Address { get; set; }

        /// <summary>
        /// Представитель стороны и его должность.
        /// </summary>
        [NeedSave]
        public string AgentName { get; set; }

        [NeedSave]
        public string AgentPost { get; set; }

        [NeedSave]
        public string Chief { get; set; }

        [NeedSave]
        public string Accountant { get; set; }

        [NeedSave]
        public string FIOIspolnitel { get; set; }

        [NeedSave]
        public string PositionIspolnitel { get; set; }

        [NeedSave]
        public string PositionBuyer { get; set; }

        public ActBankAccount TengeAccount { get; set; } = new ActBankAccount();

        public ActBankAccount CurrencyAccount { get; set; } = new ActBankAccount();

        /// <summary>
        /// Сторона одной строкой для печати: «наименование, БИН, адрес» без пустых частей.
        /// </summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = JoinFilled(OrganizationName, string.IsNullOrEmpty(BIN) ? INN : BIN, Address);
        }

        /// <summary>
        /// Участник ВЭД из справочника даёт наименование, БИН (он же ИНН), РНН и адрес.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprParticipantsVEDRec participant)
            {
                OrganizationName = participant.Name;
                BIN = participant.BIN;
                INN = participant.BIN;
                RNN = participant.RNN;
                Address = JoinFilled(participant.Address.PostalCode, participant.Address.Region,
                    participant.Address.City, participant.Address.StreetHouse);
            }
            else
            {
                base.Assign(source);
            }
            ReCalcStringValue();
            DoPropertyChanged(string.Empty);
        }

        internal static string JoinFilled(params string[] parts)
        {
            return string.Join(", ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }
    }
}
