/*
 * Edits the rows of a G48 in a grid. Setting DataSource binds the grid to the row list, seeding an
 * empty list with one G48Item and focusing the last row. Add appends a row, focuses it and puts
 * the keyboard cursor in the payment code field. Back closes this layer through the LayerManager
 * in Tag. Unloading tidies the rows and recalculates the box text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;

namespace Broker.GTD
{
    /// <summary>
    /// Графа 48 (отсрочка платежей): строки графы; незаполненные строки удаляются при закрытии, текст графы пересчитывается.
    /// </summary>
    public partial class eG48 : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G48), typeof(eG48),
            new PropertyMetadata(DataSourceChanged));

        public eG48()
        {
            InitializeComponent();
        }

        public G48 DataSource
        {
            get { return (G48)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            eG48 control = (eG48)sender;
            G48 data = e.NewValue as G48;
            if (data == null)
            {
                // Null is refused because every handler below uses DataSource without a check.
                throw new Exception("eG48.DataSource не может быть null.");
            }
            if (data.List.Count == 0)
            {
                // The seeded row keeps the last-row index below at 0 instead of -1 for an empty
                // list.
                data.List.Add(new G48Item(data.MainObject));
            }
            control.grid.ItemsSource = data.List;
            control.view.FocusedRow = data.List[data.List.Count - 1];
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            G48Item item = new G48Item(DataSource.MainObject);
            DataSource.List.Add(item);
            view.FocusedRow = item;
            ePaymentCode.Focus();
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only a focused G48Item is removed; with no focused row the click does nothing.
            if (view.FocusedRow is G48Item item)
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
            // ClearEmpty runs first, so ReCalcStringValue works on the list with the empty rows
            // already gone.
            DataSource.ClearEmpty();
            DataSource.ReCalcStringValue();
        }
    }
}
