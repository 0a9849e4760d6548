using System.Linq;

namespace BrokerDataClasses
{
    public partial class GB
    {
        /// <summary>
        /// Ошибка в графе B (значок у графы на странице): у записи разбивка по датам не сходится с её
        /// суммой по ДТ (GBItem.SumDetailValid); с неё страница графы B начинает показ.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool GBError
        {
            get { return List.Any(i => !i.SumDetailValid); }
        }
    }
}
