using System;
using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        private GoodysList<PGCGoody> fGoodys;
        private GoodysList<PGCGoody> fListGoodys;
        private G29 fg29;
        private TableCosts fTableCosts;
        private GB fgB;

        /// <summary>
        /// Графа А: таможенный орган, дата и номер.
        /// </summary>
        public GA gA { get; set; } = new GA();

        /// <summary>
        /// Графа 18: транспортное средство при отправлении (прибытии).
        /// </summary>
        public Transit.G18 g18 { get; set; } = new Transit.G18();

        /// <summary>
        /// Графа 21: активное транспортное средство на границе.
        /// </summary>
        public Transit.G18 g21 { get; set; } = new Transit.G18();

        /// <summary>
        /// Графа 29: таможенный орган на границе.
        /// </summary>
        public G29 g29
        {
            get { return fg29 ?? (fg29 = new G29(this)); }
            set { fg29 = value; }
        }

        /// <summary>
        /// Графа B: подробности подсчёта; её владелец - расчёт (флажок авторасчёта страницы графы B, плательщик новой строки).
        /// </summary>
        public GB gB
        {
            get { return fgB ?? (gB = new GBPGC()); }
            set
            {
                fgB = value;
                if (value != null)
                    value.MainObject = this;
            }
        }

        /// <summary>
        /// Графа C главной страницы: текст её поля g18, вводимый вручную.
        /// </summary>
        public string PGCG18 { get; set; }

        /// <summary>
        /// Графа 3, второе поле: число листов - по листу на товар, как печать (первое поле - "1").
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int DocumentCount
        {
            get { return Math.Max(Goodys.Count, 1); }
        }

        /// <summary>
        /// Графа 5: всего товаров.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int GoodyCount
        {
            get { return Goodys.Count; }
        }

        /// <summary>
        /// Графа 54: место и дата, декларант.
        /// </summary>
        public G54 g50_g54 { get; set; } = new G54();

        /// <summary>
        /// Дата расчёта платежей.
        /// </summary>
        public DateTime DateCalculate { get; set; }

        /// <summary>
        /// Таблица расходов (распределение стоимости по товарам).
        /// </summary>
        public TableCosts TableCosts
        {
            get { return fTableCosts ?? (fTableCosts = new TableCosts { MainObject = this }); }
            set { fTableCosts = value; }
        }

        /// <summary>
        /// Версия формата, в котором документ загружен.
        /// </summary>
        public int LoadedVersion { get; set; }

        /// <summary>
        /// Версия формата, в котором документ сохраняется.
        /// </summary>
        public int VerObject { get; private set; }

        public void SetVerObject(int version)
        {
            VerObject = version;
        }

        /// <summary>
        /// Товары расчёта обеспечения; номер товара - его место в списке (с 1).
        /// </summary>
        public GoodysList<PGCGoody> Goodys
        {
            get { return fGoodys ?? (Goodys = new GoodysList<PGCGoody>()); }
            set { fGoodys = Numbered(fGoodys, value); }
        }

        /// <summary>
        /// Списочные товары.
        /// </summary>
        public GoodysList<PGCGoody> ListGoodys
        {
            get { return fListGoodys ?? (ListGoodys = new GoodysList<PGCGoody>()); }
            set { fListGoodys = Numbered(fListGoodys, value); }
        }

        private GoodysList<PGCGoody> Numbered(GoodysList<PGCGoody> old, GoodysList<PGCGoody> list)
        {
            if (old != null)
                old.ListChanged -= Goodys_ListChanged;
            if (list != null)
                list.ListChanged += Goodys_ListChanged;
            return list;
        }

        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            GTD.NumberGoodys(Goodys, ListGoodys);
            DoPropertyChanged(nameof(GoodyCount));
            DoPropertyChanged(nameof(DocumentCount));
        }

        /// <summary>
        /// Расчёт обеспечения по декларации: товары и списочные товары ДТ переносятся копиями.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            GTD dt = source as GTD;
            if (dt == null)
                return;
            Goodys.Clear();
            foreach (GTDGoody goody in dt.Goodys)
                Goodys.Add(CopyGoody(goody));
            ListGoodys.Clear();
            foreach (GTDGoody goody in dt.ListGoodys)
                ListGoodys.Add(CopyGoody(goody));
        }

        private PGCGoody CopyGoody(GTDGoody goody)
        {
            PGCGoody copy = new PGCGoody(this);
            copy.Assign(goody);
            copy.MainObject = this;
            copy.G45Prev = goody.g45;
            copy.g47 = GuaranteeG47(copy, goody.g47);
            return copy;
        }

        /// <summary>
        /// Графа 45а товара переносится во все товары и списочные товары.
        /// </summary>
        public void CopyG45aToAll(string g45a)
        {
            foreach (PGCGoody goody in Goodys.Concat(ListGoodys))
                goody.G45a = g45a;
        }

        /// <summary>
        /// Удаляет списочные товары итогового товара (перед удалением самого итогового товара).
        /// </summary>
        public void DeleteListGoodys(Guid totalGoodyID)
        {
            ListGoodys.RemoveAll(s => s.TotalGoodyID == totalGoodyID);
        }
    }
}
