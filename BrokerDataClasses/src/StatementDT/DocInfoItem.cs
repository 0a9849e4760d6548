/*
 * Describes one document row of a statement's document list. Its fields are plain auto-properties,
 * so setting them raises no DoPropertyChanged call. IsEmpty decides whether DocInfo.ClearEmpty
 * removes the row.
 */
using System;
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Документ заявления: код, признак, наименование, номер, дата, регистрационный номер, сроки
    /// действия; товары - все (AllGoodys) или перечисленные номера (ListGoodyNums).
    /// </summary>
    public class DocInfoItem : SaveObject
    {
        public DocInfoItem()
        {
        }

        /// <summary>
        /// Only a BrokerSaveObject can be passed as the owner here.
        /// </summary>
        public DocInfoItem(BrokerSaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string DocCode { get; set; }

        public string DocSign { get; set; }

        public string DocName { get; set; }

        public string DocNumber { get; set; }

        public DateTime? DocDate { get; set; }

        public string RegNumber { get; set; }

        public DateTime? SignDate { get; set; }

        public DateTime? DocumentBeginActionsDate { get; set; }

        public DateTime? DocumentEndActionsDate { get; set; }

        public bool AllGoodys { get; set; }

        public BindingList<GoodyNumInfo> ListGoodyNums { get; set; } = new BindingList<GoodyNumInfo>();

        /// <summary>
        /// Whitespace-only strings count as empty. SignDate, both action dates, AllGoodys and
        /// ListGoodyNums are not checked, so a row with only an action date set still counts as
        /// empty.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(DocCode) && string.IsNullOrWhiteSpace(DocSign) && string.IsNullOrWhiteSpace(DocName)
                && string.IsNullOrWhiteSpace(DocNumber) && DocDate == null && string.IsNullOrWhiteSpace(RegNumber);
        }
    }
}
