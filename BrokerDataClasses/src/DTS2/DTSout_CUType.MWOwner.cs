using System;

namespace BrokerDataClasses.DTS2
{
    public partial class DTSout_CUType
    {
        /// <summary>
        /// ID декларации, к которой относится документ.
        /// </summary>
        [Sector.Core.NeedSave]
        public Guid OwnerID { get; set; }

        /// <summary>
        /// Курсы валют документа.
        /// </summary>
        public CurrencyList CurrencyList { get; set; } = new CurrencyList();

        /// <summary>
        /// Декларация, из которой форма дополняется данными.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public GTD DT { get; set; }
    }
}
