namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графы ТД, которые правят редакторы граф (Broker.Transit.eG*); MainObject каждой - декларация.
    /// </summary>
    public partial class TD
    {
        public TD()
        {
            g2 = new G2 { MainObject = this };
            g8 = new G8 { MainObject = this };
            g18 = new G18 { MainObject = this };
            g21 = new G18 { MainObject = this };
            g50 = new G50 { MainObject = this };
            g52List = new G52List { MainObject = this };
            g53 = new G53 { MainObject = this };
            g55 = new G55 { MainObject = this };
            g50_r2 = new G50_r2 { MainObject = this };
            g9 = new G9 { MainObject = this };
            g14 = new G14 { MainObject = this };
            g18_r2 = new G18_r2 { MainObject = this };
            g20 = new G20 { MainObject = this };
            g51_r2 = new G51 { MainObject = this };
            g52_r2 = new G52_r2 { MainObject = this };
            g53_r2 = new G53_r2 { MainObject = this };
            g55_r2 = new G55_r2 { MainObject = this };
        }

        /// <summary>Номер решения (формата), по которому заполняется ТД.</summary>
        public int Resolution { get; set; }

        /// <summary>Дата, на которую считаются платежи и берутся справочники.</summary>
        public System.DateTime DateCalculate { get; set; }

        /// <summary>Графа 2: отправитель.</summary>
        public G2 g2 { get; set; }

        /// <summary>Графа 8: получатель.</summary>
        public G8 g8 { get; set; }

        /// <summary>Графа 18: транспорт при отправлении.</summary>
        public G18 g18 { get; set; }

        /// <summary>Графа 21: транспорт на границе.</summary>
        public G18 g21 { get; set; }

        /// <summary>Графа 50: принципал.</summary>
        public G50 g50 { get; set; }

        /// <summary>Графа 9 по решению 2: таможенный представитель.</summary>
        public G9 g9 { get; set; }

        /// <summary>Графа 14 по решению 2: декларант.</summary>
        public G14 g14 { get; set; }

        /// <summary>Графа 18 по решению 2: транспортные средства.</summary>
        public G18_r2 g18_r2 { get; set; }

        /// <summary>Графа 20 по решению 2: средства идентификации.</summary>
        public G20 g20 { get; set; }

        /// <summary>Графа 51 по решению 2: лицо, заполнившее ТД.</summary>
        public G51 g51_r2 { get; set; }

        /// <summary>Графа 52 по решению 2: обеспечение.</summary>
        public G52_r2 g52_r2 { get; set; }

        /// <summary>Графа 53 по решению 2: таможня назначения.</summary>
        public G53_r2 g53_r2 { get; set; }

        /// <summary>Графа 55 по решению 2: перегрузки.</summary>
        public G55_r2 g55_r2 { get; set; }

        /// <summary>Графа 50 по решению 2: перевозчики.</summary>
        public G50_r2 g50_r2 { get; set; }

        /// <summary>Графа 52: гарантии.</summary>
        public G52List g52List { get; set; }

        /// <summary>Графа 53: таможня назначения.</summary>
        public G53 g53 { get; set; }

        /// <summary>Графа 55: перегрузки.</summary>
        public G55 g55 { get; set; }
    }
}
