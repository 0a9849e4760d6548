/*
 * Edits the item list of a GoodsGroupDescription in a grid. Setting DataSource binds the grid to
 * that list and focuses its last row. The add and delete buttons change the same list in place.
 * The back button asks the LayerManager held in Tag to close the layer at this control's Z index.
 * Unloading removes rows left unfilled. Every handler reads DataSource.List directly, so they all
 * rely on DataSource having been set first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;

namespace Broker.GTD.R2.G31Components
{
    /// <summary>
    /// Описание товара графы 31.1 (вторая редакция ДТ): позиции описания (наименование, производитель, знак,
    /// марка, модель, количество). Пустые позиции удаляются при закрытии.
    /// </summary>
    public partial class eGoodsGroupDescription_r2 : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(GoodsGroupDescription), typeof(eGoodsGroupDescription_r2),
            new PropertyMetadata(DataSourceChanged));

        public eGoodsGroupDescription_r2()
        {
            InitializeComponent();
        }

        public GoodsGroupDescription DataSource
        {
            get { return (GoodsGroupDescription)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            eGoodsGroupDescription_r2 control = (eGoodsGroupDescription_r2)sender;
            GoodsGroupDescription data = e.NewValue as GoodsGroupDescription;
            // Null is refused here because the button and unload handlers dereference DataSource
            // without checking it.
            if (data == null)
            {
                throw new Exception("eGoodsGroupDescription_r2.DataSource не может быть null.");
            }
            // An empty list gets one fresh item so there is always a row to focus; without it the
            // focus line would index List[-1] and throw.
            if (data.List.Count == 0)
            {
                data.List.Add(new GoodsGroupInformation(data.MainObject));
            }
            control.grid.ItemsSource = data.List;
            control.view.FocusedRow = data.List[data.List.Count - 1];
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation item = new GoodsGroupInformation(DataSource.MainObject);
            DataSource.List.Add(item);
            view.FocusedRow = item;
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow is GoodsGroupInformation item)
            {
                DataSource.List.Remove(item);
            }
        }

        private void bBack_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A row is dropped only when name, manufacturer and trade mark are all null or
            // whitespace and quantity is exactly 0. For example, name " ", manufacturer null,
            // trade mark "" and quantity 0 is removed, but the same row with quantity 1 stays.
            // ToList copies the matches first, so removing them does not disturb the enumeration.
            foreach (GoodsGroupInformation item in DataSource.List.Where(i => string.IsNullOrWhiteSpace(i.GoodsName) && string.IsNullOrWhiteSpace(i.Manufacturer)
                && string.IsNullOrWhiteSpace(i.TradeMark) && i.Quantity == 0m).ToList())
            {
                DataSource.List.Remove(item);
            }
        }
    }
}
