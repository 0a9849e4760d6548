using System.Xml.Serialization;
using System;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class Unit
    {
        public Unit()
        {
        }

        /// <summary>
        /// Единица записи-владельца, выбираемая по справочнику на дату документа.
        /// </summary>
        public Unit(SaveObject mainObject, DateTime documentDate)
        {
            MainObject = mainObject;
            DocumentDate = documentDate;
        }

        /// <summary>Дата документа, на которую единица выбирается из справочника.</summary>
        [XmlIgnore]
        public DateTime DocumentDate { get; set; }

        /// <summary>
        /// Наименование единицы для графы: краткое, а без него полное.
        /// </summary>
        public string ShortName2
        {
            get { return string.IsNullOrEmpty(ShortName) ? Name : ShortName; }
        }
    }
}
