using System;
using System.Collections.Generic;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Декларация на товары (ДТ).
    /// </summary>
    public partial class GTD : BrokerSaveObject
    {
        public GTD()
        {
            TableCosts = new TableCosts { MainObject = this };
            Regime.MainObject = this;
            gB.MainObject = this;
            // Новая ДТ сразу с первым товаром; у читаемой из XML товары - те, что в XML.
            if (GetType() == typeof(GTD) && !DocumentXml.IsReading)
                Goodys.Add(new GTDGoody(this));
        }

        public GTD(object data, object owner)
            : this()
        {
        }

        /// <summary>
        /// Номер декларации.
        /// </summary>
        [NeedSave]
        public string NumID { get; set; }

        /// <summary>
        /// Идёт заполнение документа (загрузка); пересчёты при смене значений не выполняются.
        /// </summary>
        public bool IsDataLoading { get; set; }

        /// <summary>
        /// Курсы валют подгружаются при смене значений документа.
        /// </summary>
        public bool IsLoadCurrencyList { get; set; } = true;

        public G2 g2 { get; set; } = new G2();

        public G8 g8 { get; set; } = new G8();

        public G9 g9 { get; set; } = new G9();

        public G14 g14 { get; set; } = new G14();

        public G30_2 g30_2 { get; set; } = new G30_2();

        [NeedSave]
        public Guid ID { get; set; }

        /// <summary>
        /// Вид декларации (Resolutions / DeclarationScope), по которому выбираются справочники.
        /// </summary>
        public int Resolution { get; set; }

        public GA gA { get; set; } = new GA();

        public Regime Regime { get; set; } = new Regime();

        /// <summary>
        /// Товары ДТ (для списков - итоговые товары).
        /// </summary>
        public GoodysList<GTDGoody> Goodys
        {
            get { return fGoodys ?? (Goodys = new GoodysList<GTDGoody>()); }
            set { fGoodys = NumberedOnChange(fGoodys, value); }
        }

        /// <summary>
        /// Списочные товары.
        /// </summary>
        public GoodysList<GTDGoody> ListGoodys
        {
            get { return fListGoodys ?? (ListGoodys = new GoodysList<GTDGoody>()); }
            set { fListGoodys = NumberedOnChange(fListGoodys, value); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int GoodyCount
        {
            get { return Goodys.Count; }
            set { DoPropertyChanged(nameof(GoodyCount)); }
        }

        /// <summary>
        /// ДТ подаётся со списками товаров.
        /// </summary>
        public bool IsListGoodys { get; set; }

        public bool AutoCalcGB { get; set; } = true;

        private bool fAutoCalcG47 = true;

        /// <summary>
        /// Авторасчёт графы 47. Его включение пересчитывает графу 47 товаров (кроме итоговых товаров списков);
        /// выключение открывает графу 47 для ручной правки. Смена сообщается странице графы 47.
        /// </summary>
        public bool AutoCalcG47
        {
            get { return fAutoCalcG47; }
            set
            {
                if (fAutoCalcG47 == value)
                    return;
                fAutoCalcG47 = value;
                if (value)
                    GTDGoody.CalcG47Lines(Goodys.Concat(ListGoodys));
                DoPropertyChanged(nameof(AutoCalcG47));
                DoPropertyChanged(nameof(AutoCalcG47Binding));
            }
        }

        /// <summary>
        /// Авторасчёт графы 47 для флажка страницы графы 47 (то же, что AutoCalcG47).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool AutoCalcG47Binding
        {
            get { return AutoCalcG47; }
            set { AutoCalcG47 = value; }
        }

        /// <summary>
        /// Применяются пониженные ставки пошлин (ВТО).
        /// </summary>
        public bool VTO_sign { get; set; }

        /// <summary>
        /// Формируется электронная копия для бухгалтерии.
        /// </summary>
        public bool El_IsMakingBuhReportElCopy { get; set; }

        /// <summary>
        /// Дата расчёта платежей.
        /// </summary>
        public DateTime DateCalculate { get; set; }

        private string fg7;

        /// <summary>
        /// Графа 7 (вид перемещения); её смена у загруженной ДТ с авторасчётом пересчитывает графу 47 товаров (ВДТ - НДС по графе 40).
        /// </summary>
        public string g7
        {
            get { return fg7; }
            set
            {
                if (fg7 == value)
                    return;
                fg7 = value;
                if (IsLoaded && AutoCalcG47)
                {
                    foreach (GTDGoody goody in Goodys)
                        goody.CalcG47Lines(true);
                }
            }
        }

        public CodeInfo g15 { get; set; } = new CodeInfo();

        public G20 g20 { get; set; } = new G20();

        public G22 g22 { get; set; } = new G22();

        public G24 g24 { get; set; } = new G24();

        public G54 g50_g54 { get; set; } = new G54();

        public CurrencyList CurrencyList { get; set; } = new CurrencyList();

        public TableCosts TableCosts { get; set; }
    }
}
