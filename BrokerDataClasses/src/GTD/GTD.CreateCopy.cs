using System;
using System.Xml.Serialization;

namespace BrokerDataClasses
{
    /// <summary>
    /// Сведения ДТ, которые сбрасываются в ее копии (главное окно, создание копии и удаление).
    /// </summary>
    public partial class GTD
    {
        /// <summary>
        /// Вид документа в таблице документов (2 — ДТ).
        /// </summary>
        [XmlIgnore]
        [Sector.Core.NeedSave]
        public int DocTypeID
        {
            get { return fDocTypeID; }
            set { fDocTypeID = value; }
        }

        /// <summary>
        /// Версия документа в облаке (0 — еще не выгружался).
        /// </summary>
        public int DocumentCloudVersion { get; set; }

        /// <summary>
        /// Дата отчета.
        /// </summary>
        public DateTime ReportDate { get; set; }

        /// <summary>
        /// Признак условного выпуска ДТ.
        /// </summary>
        public int DTuslovnijvipusk { get; set; }

        /// <summary>
        /// Признак отчета по КДТ.
        /// </summary>
        public int KDTReport { get; set; }
    }
}
