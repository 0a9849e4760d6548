using System.ComponentModel;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Графы ДТС-1, которые правят её страницы (основной лист DtsMain1/DTSMain1Legacy, добавочный dts3).
    /// </summary>
    public partial class DTS1
    {
        private G44 fG4;
        private G44 fG6;

        private BindingList<GoodyCost> fGoodys;

        /// <summary>Товары ДТС (каждый принадлежит ДТС и загружен: по её курсу считается графа 11а).</summary>
        public BindingList<GoodyCost> Goodys
        {
            get { return fGoodys ?? (Goodys = new BindingList<GoodyCost>()); }
            set
            {
                if (fGoodys != null)
                    fGoodys.ListChanged -= Goodys_ListChanged;
                fGoodys = value;
                if (fGoodys != null)
                {
                    foreach (GoodyCost goody in fGoodys)
                    {
                        goody.MainObject = this;
                        goody.IsLoaded = true;
                    }
                    fGoodys.ListChanged += Goodys_ListChanged;
                }
            }
        }

        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                fGoodys[e.NewIndex].MainObject = this;
                fGoodys[e.NewIndex].IsLoaded = true;
            }
        }

        /// <summary>Графа А: отметки таможни.</summary>
        public DTSMarks Marks { get; set; } = new DTSMarks();

        /// <summary>Графы 1, 2а, 2б: декларант, продавец, покупатель.</summary>
        public DTSParticipant G1 { get; set; } = new DTSParticipant();

        public DTSParticipant G2a { get; set; } = new DTSParticipant();

        public DTSParticipant G2b { get; set; } = new DTSParticipant();

        /// <summary>Графа 3: условия поставки.</summary>
        public GoodsItemDeliveryTerms G3 { get; set; } = new GoodsItemDeliveryTerms();

        /// <summary>Графы 4 и 6: счёт и иные документы (как графа 44; графа 5 - G5).</summary>
        public G44 G4 { get { return fG4 ?? (G4 = new G44()); } set { fG4 = Own(value); } }

        public G44 G6 { get { return fG6 ?? (G6 = new G44()); } set { fG6 = Own(value); } }

        /// <summary>Графы 7-9: ответы "да/нет" и их пояснения.</summary>
        public bool G7a { get; set; }

        public bool G7b { get; set; }

        public bool G7v { get; set; }

        public string G7v_str { get; set; }

        public bool G8a { get; set; }

        public bool G8b { get; set; }

        public string G8b_str { get; set; }

        public bool G9a { get; set; }

        public string G9a_str { get; set; }

        public bool G9b { get; set; }

        public string G9b_str { get; set; }

        public bool G9v { get; set; }

        /// <summary>Графа 10а: число добавочных листов; 10б: лицо, заполнившее ДТС (как графа 54).</summary>
        public string G10a { get; set; }

        public G54 G10b { get; set; } = new G54();

        /// <summary>Графа 11: валюта и курс пересчёта; валюта договора.</summary>
        public string g11CurrencyCode { get; set; }

        public decimal g11CurrencyRate { get; set; }

        public string CurrencyContractCode { get; set; }

        /// <summary>Курс валюты договора: по нему графа 11а товаров пересчитывается в национальную валюту.</summary>
        public decimal CurrencyContractRate { get; set; }

        /// <summary>Курс доллара США (графа 25б товаров по данным XML).</summary>
        public decimal USDRate { get; set; }

        /// <summary>Форма ДТС (1 - ДТС-1), метод определения таможенной стоимости, национальная валюта.</summary>
        public int FormDTS { get; set; } = 1;

        public string CustomsCostMethodCode { get; set; }

        public string NationalCurrencyCode { get; set; }

        /// <summary>Валюты (и курсы) граф 11б, 13а-23.</summary>
        public DTSCurrencyRate CurrG11b { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG13a { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG13b { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG14a { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG14b { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG14v { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG14g { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG15 { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG16 { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG17 { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG18 { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG19 { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG21 { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG22 { get; set; } = new DTSCurrencyRate();

        public DTSCurrencyRate CurrG23 { get; set; } = new DTSCurrencyRate();

        /// <summary>
        /// Дополнительные сведения граф 7-9 для электронной копии: пояснение графы 7в (вид 1), когда
        /// графа 7в отмечена и пояснение есть (отметка графы 7б не требуется).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Collections.Generic.List<DTSAdditionalInformation> AdditionalInformation
        {
            get
            {
                var list = new System.Collections.Generic.List<DTSAdditionalInformation>();
                if (G7v && !string.IsNullOrWhiteSpace(G7v_str))
                    list.Add(new DTSAdditionalInformation { KindCode = 1, Description = G7v_str });
                return list;
            }
        }

        /// <summary>Место прибытия (графа 17) и его текст для графы 18.</summary>
        public string MestoPribitia { get; set; }

        public string MestoPribitia18 { get; set; }

        /// <summary>Дополнительные сведения по товарам.</summary>
        public AdditionalData AdditionalData { get; set; } = new AdditionalData();

        private G44 Own(G44 box)
        {
            if (box != null)
                box.MainObject = this;
            return box;
        }
    }
}
