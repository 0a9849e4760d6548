using System;
using System.Xml.Serialization;
using BrokerDataClasses.Service;

namespace BrokerDataClasses
{
    public partial class G36
    {
        /// <summary>
        /// Дата документа, которому принадлежит графа (через товар): на неё берётся справочник льгот.
        /// </summary>
        [XmlIgnore]
        public DateTime FDate
        {
            get { return GTDService.GetDocumentDate(this); }
        }
    }
}
