using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31 принадлежит товару (MainObject); поля редактора графы (eG31).
    /// </summary>
    public partial class G31 : SaveObject
    {
        /// <summary>Указания по коду ТН ВЭД (показываются рядом с описанием товара).</summary>
        public string TnvedInstructions { get; set; }

        public G31GoodyKindMode GoodyKindMode { get; set; }

        /// <summary>
        /// Пункты выбора вида товара: имена значений G31GoodyKindMode по порядку значений.
        /// </summary>
        public List<string> GoodyKindModeValues()
        {
            return new List<string>
            {
                nameof(G31GoodyKindMode.None),
                nameof(G31GoodyKindMode.УЧ),
                nameof(G31GoodyKindMode.TI),
                nameof(G31GoodyKindMode.Avto),
            };
        }

        /// <summary>Количество товара (графа 31, подраздел количества).</summary>
        public decimal KolGoods { get; set; }

        /// <summary>Месторождение (нефть, газ).</summary>
        public string OilField { get; set; }

        public string CodeTnved { get; set; }

        /// <summary>Электроэнергия: принято - количество и единица (код, наименование).</summary>
        public decimal ElectricalEnergyQuantityReceived { get; set; }

        public string QualifierCodeReceived { get; set; }

        public string QualifierCodeNameReceived { get; set; }

        /// <summary>Электроэнергия: отдано - количество и единица (код, наименование).</summary>
        public decimal ElectricalEnergyQuantityGiven { get; set; }

        public string QualifierCodeGiven { get; set; }

        public string QualifierCodeNameGiven { get; set; }

        /// <summary>Единица измерения товара, перемещаемого трубопроводом (R2).</summary>
        public Unit PipelineGoodUnit_r2 { get; set; } = new Unit();
    }
}
