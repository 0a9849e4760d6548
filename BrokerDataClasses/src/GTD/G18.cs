using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графы 18/21 ДТ: транспортные средства (основные и прицепы); MainObject - декларация.
    /// </summary>
    [XmlType("G18Box")]
    public class G18 : SaveObject
    {
        private bool fOnlyQnt;

        public G18()
        {
        }

        /// <summary>
        /// Графа 18 (21) документа mainObject.
        /// </summary>
        public G18(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public BindingList<TransportMeans> List { get; set; } = new BindingList<TransportMeans>();

        /// <summary>Способ перевозки: позиция в списке, считая с 1 ("" - не выбран).</summary>
        public string MethodTransport { get; set; }

        public string NameObject { get; set; }

        /// <summary>Код вида транспорта.</summary>
        public string TransportModeCode { get; set; }

        /// <summary>Количество транспортных средств.</summary>
        public int TransportMeansQuantiry { get; set; }

        /// <summary>
        /// Графа 21 ДТ: указывается только количество транспортных средств.
        /// </summary>
        public bool OnlyQnt
        {
            get { return fOnlyQnt; }
            set
            {
                fOnlyQnt = value;
                DoPropertyChanged(nameof(OnlyQnt));
            }
        }

        /// <summary>Код страны регистрации (первого) транспортного средства.</summary>
        [XmlIgnore]
        public string CountryCode
        {
            get { return List.FirstOrDefault()?.TransportMeansNationalityCode; }
        }

        /// <summary>
        /// Удаляет пустые транспортные средства.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (TransportMeans means in List.Where(m => m.IsEmpty).ToList())
            {
                List.Remove(means);
            }
        }

        /// <summary>
        /// Текст графы 18 (21): идентификаторы транспортных средств с кодами стран регистрации, средства -
        /// через ", "; графа 21 с одним количеством (OnlyQnt) - количество транспортных средств.
        /// </summary>
        public override void ReCalcStringValue()
        {
            StringValue = OnlyQnt ? TransportMeansQuantiry.ToString() : string.Join(", ", List.Where(m => !m.IsEmpty)
                .Select(m => string.Join(" ", new[] { m.TransportIdentifier, m.TransportMeansNationalityCode }.Where(s => !string.IsNullOrWhiteSpace(s))))
                .Where(s => s.Length > 0));
        }

        /// <summary>
        /// Копирует графу другого документа: способ перевозки и транспортные средства (своими
        /// копиями, принадлежащими документу этой графы).
        /// </summary>
        public override void Assign(object source)
        {
            if (!(source is G18 graph))
            {
                base.Assign(source);
                return;
            }
            DocumentXml.CopyTo(graph, this);
            foreach (TransportMeans means in List)
                means.MainObject = MainObject;
        }
    }
}
