using System;
using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Товарная партия книжки МДП: её товары и итоги по ним. Итоги (Sum*) считаются по товарам;
    /// при любом изменении списка товаров или товара сообщается об изменении всех итогов.
    /// </summary>
    public partial class ShipmentInfo : SaveObject
    {
        private decimal fTotalPlacesQuantity;

        /// <summary>
        /// Для XmlSerializer: партия без товаров.
        /// </summary>
        public ShipmentInfo()
        {
            Goods.ListChanged += Goods_ListChanged;
        }

        /// <summary>
        /// Новая партия документа: с одним пустым товаром.
        /// </summary>
        public ShipmentInfo(MDP mdp)
            : this()
        {
            MainObject = mdp;
            Goods.Add(new MDPGoods(mdp));
        }

        public BindingList<MDPGoods> Goods { get; } = new BindingList<MDPGoods>();

        /// <summary>
        /// Общее количество грузовых мест партии (вводится в партии).
        /// </summary>
        public decimal TotalPlacesQuantity
        {
            get { return fTotalPlacesQuantity; }
            set { fTotalPlacesQuantity = value; DoPropertyChanged(nameof(TotalPlacesQuantity)); }
        }

        public decimal SumNetWeight
        {
            get { return Goods.Sum(g => g.NetWeight); }
        }

        public decimal SumGrossWeight
        {
            get { return Goods.Sum(g => g.GrossWeight); }
        }

        public decimal SumPlacesQuantity
        {
            get { return Goods.Sum(g => g.PlacesQuantity); }
        }

        /// <summary>
        /// Фактурная стоимость всех товаров без учёта валюты.
        /// </summary>
        public decimal SumInvoicedCost
        {
            get { return Goods.Sum(g => g.InvoicedCost); }
        }

        private void Goods_ListChanged(object sender, ListChangedEventArgs e)
        {
            DoPropertyChanged(nameof(SumNetWeight));
            DoPropertyChanged(nameof(SumGrossWeight));
            DoPropertyChanged(nameof(SumPlacesQuantity));
            DoPropertyChanged(nameof(SumInvoicedCost));
        }
    }
}
