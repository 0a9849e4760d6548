using System;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Товар ДТ; MainObject - документ.
    /// </summary>
    public partial class GTDGoody : SaveObject
    {
        public GTDGoody()
        {
            SetBoxesOwner();
        }

        public GTDGoody(SaveObject gtd) : this()
        {
            MainObject = gtd;
            SetProcedureDefaults(Direction.Import, null);
            SetNewGoodyTaxDefault();
        }

        /// <summary>
        /// Ключ товара в документе.
        /// </summary>
        public int Key { get; set; }

        /// <summary>
        /// Графа 46: статистическая стоимость.
        /// </summary>
        public decimal g46 { get; set; }

        /// <summary>
        /// Ставка НДС, выбранная расчётом платежей.
        /// </summary>
        public decimal SelectedNDS { get; set; }

        public CalcProcentGTD CalcProcentGTD { get; set; }

        /// <summary>
        /// Коды графы 24 (первый подраздел), при которых метод графы 43 проверяется: 80, 81, 82.
        /// </summary>
        public static readonly string[] _g24Codes = { "080", "081", "082" };

        public Guid ID { get; set; }

        public int GoodyNum { get; set; }

        /// <summary>
        /// Списочный товар; его итоговый товар - TotalGoodyNum, номер в списке - ElGoodyNum.
        /// </summary>
        public bool IsListGoodys { get; set; }

        /// <summary>
        /// Итоговый товар по списку.
        /// </summary>
        public bool IsTotalGoody { get; set; }

        public int TotalGoodyNum { get; set; }

        public int ElGoodyNum { get; set; }

        /// <summary>
        /// Выбранные меры нетарифного регулирования через ";".
        /// </summary>
        public string RestrictionSign_lorlavio { get; set; } = string.Empty;

        /// <summary>
        /// Способ расчёта сбора (1 - по ставке справочника).
        /// </summary>
        public int SelectedSborMethod { get; set; }

        /// <summary>
        /// Ставка пошлины, выбранная расчётом платежей.
        /// </summary>
        public RateInfo SelectedDuty { get; set; }

        public G31 g31 { get; set; } = new G31();

        public string g33 { get; set; }

        public CodeInfo g34 { get; set; } = new CodeInfo();

        public decimal g35 { get; set; }

        public G36 g36 { get; set; } = new G36();

        public G37 g37 { get; set; } = new G37();

        public decimal g38 { get; set; }

        public G39 g39 { get; set; } = new G39();

        public G40 g40 { get; set; } = new G40();

        public G41 g41 { get; set; } = new G41();

        public G42 g42 { get; set; } = new G42();

        public G43 g43 { get; set; } = new G43();

        public G44 g44 { get; set; } = new G44();

        public decimal g45 { get; set; }

        public G47 g47 { get; set; } = new G47();

        private bool fIs_g45_clear;

        /// <summary>
        /// Графа 45 очищена (в редакторе зачёркнута); установка признака очищает графу 45.
        /// </summary>
        public bool Is_g45_clear
        {
            get { return fIs_g45_clear; }
            set
            {
                fIs_g45_clear = value;
                if (value) g45 = decimal.Zero;
                DoPropertyChanged(nameof(Is_g45_clear));
            }
        }

        /// <summary>
        /// Импорт в процедуре 70, 90, 93 или 94: графа 45 не заполняется.
        /// </summary>
        public bool IsIMP70_90_93_94_ClearG45()
        {
            return MainObject is GTD gtd && gtd.Regime.Direction == Direction.Import
                && new[] { "70", "90", "93", "94" }.Contains(gtd.Regime.RegimeCode);
        }

        /// <summary>
        /// К коду ТН ВЭД применяется пониженная ставка пошлины (ВТО) - по ставке, выбранной расчётом.
        /// </summary>
        public bool IsSupportVTO()
        {
            return SelectedDuty != null && SelectedDuty.IsVTO;
        }
    }
}
