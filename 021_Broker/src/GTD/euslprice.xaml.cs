/*
 * Shows the service prices and pricing groups of a PriceInformaion object together in one list.
 * Setting DataSource subscribes to both lists' ListChanged events, so each later change rebuilds
 * the whole list through FillList. Double-clicking a price entry or clicking a group link opens a
 * modal PriceInformationWindow for the same object. A warning line appears when AppData reports
 * the price information as not actual.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BrokerDataClasses;
using BrokerDataClasses.Service;
using DevExpress.Xpf.Editors;
using System.Windows.Documents;

namespace Broker.GTD
{
    public partial class eUslPrice : UserControl
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        static eUslPrice()
        {
            var metaData = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.PriceInformaion), typeof(eUslPrice), metaData);
        }

        public BrokerDataClasses.PriceInformaion DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as BrokerDataClasses.PriceInformaion;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Rejects null with an exception. Handlers are attached to the new value's two lists, and
        /// FillList runs once right away.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eUslPrice.DataSource не может быть null.");

            eUslPrice ctl = (eUslPrice)sender;

            PriceInformaion price = (PriceInformaion)e.NewValue;

            price.UslPriceList.ListChanged += new ListChangedEventHandler(ctl.UslPriceList_ListChanged);
            price.Groups.ListChanged += new ListChangedEventHandler(ctl.Groups_ListChanged);
            
            ctl.FillList();

            // While the warning is shown, the list gets a bottom margin of 20 to leave room for
            // it; otherwise the margin goes back to zero.
            if (!AppData.ActualPriceInformation)
            {
                ctl.tbPriceWarning.Visibility = Visibility.Visible;
                ctl.lbUslPrice.Margin = new Thickness(0, 0, 0, 20);
            }
            else
            {               
                ctl.tbPriceWarning.Visibility = Visibility.Hidden;
                ctl.lbUslPrice.Margin = new Thickness(0);
            }
        }

        void Groups_ListChanged(object sender, ListChangedEventArgs e)
        {
            FillList();
        }

        void UslPriceList_ListChanged(object sender, ListChangedEventArgs e)
        {
            FillList();
        }

        public eUslPrice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds from scratch. Each price becomes a ListBoxEditItem showing its ToString text,
        /// and each group becomes a TextBlock holding a hyperlink whose Tag carries the group
        /// record. For example, 2 prices and 1 group give 3 items and USLControl is visible; with
        /// no items it is collapsed.
        /// </summary>
        private void FillList()
        {
            lbUslPrice.Items.Clear();


            foreach (BrokerDataClasses.UslPrice item in DataSource.UslPriceList)
            {
                ListBoxEditItem lbi = new ListBoxEditItem();
                lbi.MouseDoubleClick += new MouseButtonEventHandler(item_MouseDoubleClick);
                lbi.Content = item.ToString();
                lbUslPrice.Items.Add(lbi);
            }

            foreach (BrokerDataClasses.Spr.sprPricingGroupsRec item in DataSource.Groups)
            {
                ListBoxEditItem lbi = new ListBoxEditItem();

                Hyperlink hlink = new Hyperlink();
                hlink.Inlines.Add(item.Name);
                hlink.Tag = item;
                hlink.Click +=new RoutedEventHandler(hlink_Click);

                TextBlock tb = new TextBlock();
                tb.Inlines.Add(hlink);

                lbUslPrice.Items.Add(tb);
            }

            if (lbUslPrice.Items.Count == 0)
                USLControl.Visibility = System.Windows.Visibility.Collapsed;
            else
                USLControl.Visibility = System.Windows.Visibility.Visible;
        }

        void item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens the window with -1 in place of a group ID; the clicked price itself is not
            // passed.
            PriceInformationWindow w = new PriceInformationWindow(DataSource, -1);

            w.ShowDialog();
        }

        void hlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hlink = (Hyperlink)sender;

            // Reads the group record back from the Tag set in FillList and passes its ID to the
            // window.
            BrokerDataClasses.Spr.sprPricingGroupsRec rec = ((BrokerDataClasses.Spr.sprPricingGroupsRec)hlink.Tag);

            PriceInformationWindow w = new PriceInformationWindow(DataSource, rec.ID);

            w.ShowDialog();
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
        }
    }
}
