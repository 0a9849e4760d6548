using System;
using System.IO;
using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        private string fTempFileSave;

        /// <summary>
        /// Временный файл документа: BuildXmlProperties пишет в него XML документа (свой файл у каждого документа).
        /// </summary>
        [XmlIgnore]
        public string TempFileSave
        {
            get { return fTempFileSave ?? (fTempFileSave = Path.Combine(Path.GetTempPath(), "gtd-" + Guid.NewGuid().ToString("N") + ".xml")); }
        }
    }
}
