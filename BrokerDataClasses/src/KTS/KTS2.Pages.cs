using System.Linq;

namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        public Regime Regime { get; set; } = new Regime();

        /// <summary>
        /// Графа 1, подраздел 1: вид КТС (например "1/0000/1").
        /// </summary>
        public string G1_1 { get; set; }

        /// <summary>
        /// Графа 2: отправитель.
        /// </summary>
        public G2 KTSCUConsignor { get; set; } = new G2();

        /// <summary>
        /// Графа 8: получатель.
        /// </summary>
        public G8 KTSCUConsignee { get; set; } = new G8();

        /// <summary>
        /// Графа 14: декларант.
        /// </summary>
        public G14 KTSCUDeclarant { get; set; } = new G14();

        /// <summary>
        /// Графа 7: справочный номер.
        /// </summary>
        public string G7 { get; set; }

        /// <summary>
        /// Графа 20: условия поставки.
        /// </summary>
        public G20 DeliveryTerms { get; set; } = new G20();

        /// <summary>
        /// Графа 24: характер сделки.
        /// </summary>
        public G24 DealFeature { get; set; } = new G24();

        /// <summary>
        /// Общая таможенная стоимость после корректировки.
        /// </summary>
        public decimal TotalCustomsAmount { get; set; }

        /// <summary>
        /// Общая таможенная стоимость до корректировки (графа 12 ДТ; вводится при выпуске под обеспечение).
        /// </summary>
        public decimal PreviousTotalCustomsAmount { get; set; }

        /// <summary>
        /// Порядковый номер КТС к декларации (рядом с её номером в графе А).
        /// </summary>
        public int KTSNumber { get; set; }

        /// <summary>
        /// Графа 23: курс валюты договора (графы 22).
        /// </summary>
        public decimal ContractCurrencyRate { get; set; }

        /// <summary>
        /// Графа 3, первое поле: номер листа (основной - 1).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int G3_1
        {
            get { return 1; }
        }

        /// <summary>
        /// Графа 3, второе поле: число листов - основной КТС-1 с двумя исправленными товарами и по добавочному
        /// КТС-2 на каждые следующие три.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int TotalPages
        {
            get { return 1 + (System.Math.Max(CorrectedGoodyCount - 2, 0) + 2) / 3; }
        }

        /// <summary>
        /// Графа 5: число товаров, сведения о которых корректируются (исправленных, IsCorrected).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int CorrectedGoodyCount
        {
            get { return Goodys.Count(g => g.IsCorrected); }
        }

        /// <summary>
        /// Версия формата, в котором документ загружен.
        /// </summary>
        public int LoadedVersion { get; set; }

        /// <summary>
        /// КТС к ДТ, выпущенной под обеспечение уплаты платежей.
        /// </summary>
        public bool IsObespech { get; set; }

        /// <summary>
        /// КТС по декларации: её номер и процедура, товары и списочные товары ДТ переносятся копиями
        /// (списочный товар сохраняет ссылку на свой итоговый товар); значения ДТ - значения до
        /// корректировки.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            GTD dt = source as GTD;
            if (dt == null)
                return;
            DT = dt;
            DTNumber = new GA { TO = dt.gA.TO, Date = dt.gA.Date, Num = dt.gA.Num };
            Regime = new Regime { Direction = dt.Regime.Direction, RegimeCode = dt.Regime.RegimeCode, Feature = dt.Regime.Feature };
            PreviousTotalCustomsAmount = dt.g12;
            Goodys.Clear();
            foreach (GTDGoody goody in dt.Goodys)
                Goodys.Add(CopyGoody(goody));
            ListGoodys.Clear();
            foreach (GTDGoody goody in dt.ListGoodys)
                ListGoodys.Add(CopyGoody(goody));
        }

        private KTSGoody2 CopyGoody(GTDGoody goody)
        {
            KTSGoody2 copy = new KTSGoody2();
            copy.Assign(goody);
            copy.MainObject = this;
            copy.TotalGoodyID = goody.TotalGoodyID;
            copy.PreviousInvoicedCost = goody.g42.Count;
            copy.PreviousCustomsCost = goody.g45;
            copy.PreviousNetWeightQuantity = goody.g38;
            return copy;
        }
    }
}
