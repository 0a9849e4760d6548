using System.Xml.Serialization;
using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses.CashBlock
{
    /// <summary>
    /// Банковский счёт стороны акта: ИИК, БИК и банк (банк выбирают из справочника банков).
    /// </summary>
    public class ActBankAccount : SaveObject
    {
        [NeedSave]
        public string Account { get; set; }

        [NeedSave]
        public string BIK { get; set; }

        [NeedSave]
        public string BankName { get; set; }

        /// <summary>
        /// Счёт одной строкой для печати: «ИИК, БИК, банк» без пустых частей.
        /// </summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = ActOrganization.JoinFilled(Account, BIK, BankName);
        }

        /// <summary>
        /// Банк из справочника банков даёт БИК и наименование; счёт остаётся.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprBankRec bank)
            {
                BIK = bank.BIK;
                BankName = bank.Name;
            }
            else
            {
                base.Assign(source);
            }
            ReCalcStringValue();
            DoPropertyChanged(string.Empty);
        }
    }
}
