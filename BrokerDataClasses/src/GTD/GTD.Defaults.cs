using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Коды преференций графы 36 по умолчанию (сборы, пошлина, акциз, НДС): "ОО" - без льгот.
        /// </summary>
        public const string DefaultPreferencyCode = "ОО";

        /// <summary>
        /// Заголовок вкладки основного листа ДТ: "ДТ" и номер документа, если он есть.
        /// </summary>
        [XmlIgnore]
        public string HeaderName
        {
            get { return string.IsNullOrEmpty(NumID) ? "ДТ" : "ДТ " + NumID; }
        }

        /// <summary>
        /// ID, с которым документ записан в своём файле (XML файла несёт ID документа).
        /// </summary>
        [XmlIgnore]
        public Guid _IdDocGuid
        {
            get { return ID; }
        }

        /// <summary>
        /// Заполняет новую ДТ значениями по умолчанию: дата создания и расчёта, один пустой товар
        /// (у ДТ всегда есть первый товар), коды документов графы 40 по умолчанию.
        /// </summary>
        public void LoadDefaultsGTD()
        {
            CreateDate = DateTime.Now;
            if (DateCalculate == DateTime.MinValue)
                DateCalculate = DateTime.Today;
            if (Goodys.Count == 0)
            {
                var goody = new GTDGoody(this) { ID = Guid.NewGuid(), Key = GetNextGoodsKey() };
                Goodys.Add(goody);
            }
            ApplyG40DocCodeDefaults();
        }

        /// <summary>
        /// После загрузки ДТ из файла: у товаров ДТ с процедурой ИМ 70 без кодов преференций
        /// графы 36 встают коды по умолчанию.
        /// </summary>
        public void SetIm70PreferencyAfterFileLoad()
        {
            if (Regime.Direction != BrokerDataClasses.Direction.Import || Regime.RegimeCode != "70")
                return;
            foreach (GTDGoody goody in Goodys.Concat(ListGoodys))
            {
                if (string.IsNullOrEmpty(goody.g36.Tax.Code) && string.IsNullOrEmpty(goody.g36.Duty.Code)
                    && string.IsNullOrEmpty(goody.g36.Excise.Code) && string.IsNullOrEmpty(goody.g36.NDS.Code))
                    goody.SetDefaultPreferency();
            }
        }

        /// <summary>
        /// Добавляет товарам документ графы 44 из справочника участников ВЭД: 08034/08035 -
        /// документы СЭЗ (1) и (2) участника (вкладка «УЭО»), 11002 - договор с таможенным представителем. Пустой
        /// список товаров ничего не добавляет.
        /// </summary>
        public void AddDocsFromParticipantsVED(List<GTDGoody> goodys, sprParticipantsVEDRec participant, string documentCode)
        {
            if (goodys == null || participant == null)
                return;
            bool contract = documentCode == "11002";
            bool second = documentCode == "08035";
            foreach (GTDGoody goody in goodys)
            {
                var doc = new G44_Data(goody)
                {
                    DocumentCode = documentCode,
                    DocumentName = contract ? participant.ContractName : second ? participant.DocName35 : participant.DocName34,
                    DocumentNum = contract ? participant.ContractNumber : second ? participant.DocNumber35 : participant.DocNumber34,
                    DocumentDate = contract ? participant.ContractDate : second ? participant.DocDate35 : participant.DocDate34
                };
                doc.G44_AutoFill(true);
                goody.g44.List.Add(doc);
                goody.g44.ReCalcStringValue();
            }
        }
    }
}
