/*
 * Binds a G8 value to a WPF user control and drives dictionary lookups on it. Setting DataSource
 * runs a static change callback that refuses null and passes the value on to the nested eDcl
 * control. The click handlers then open numbered dictionaries from AppData.Dictionarys against
 * DataSource or its BranchDescription. DataSource has no default value, so it must be set before
 * any handler runs. On unload, the value is handed to g9 and g14 of the owning GTD when those are
 * clear.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG8i.xaml
    /// </summary>
    public partial class eG8i : UserControl
    {
        /// <summary>
        /// Registered in the static constructor; its change callback is the only route by which a
        /// new value reaches eDcl.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Hands callers the eRNN element nested inside eDcl's eITN1 part.
        /// </summary>
        public UIElement DefaultElement { get { return eDcl.eITN1.eRNN; } }

        public eG8i()
        {
            InitializeComponent();
        }

        static eG8i()
        {
            // WPF calls the callback only when the stored value actually changes, so assigning the
            // same G8 object twice does not forward it to eDcl again.
            PropertyMetadata md = new PropertyMetadata(DataSourceChnaged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.G8), typeof(eG8i), md);
        }

        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null is refused with an exception, so a caller that sets DataSource to null gets the
            // exception out of SetValue.
            if (e.NewValue == null)
            {
                throw new Exception("eG8i.DataSource не может быть null.");
            }

            if (e.NewValue is BrokerDataClasses.G8)
            {
                eG8i sndr = (eG8i)sender;
                BrokerDataClasses.G8 data = (BrokerDataClasses.G8)e.NewValue;
                sndr.eDcl.DataSource = data;
                return;
            }
            throw new Exception("eG8i.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }

        public BrokerDataClasses.G8 DataSource
        {
            get { return (BrokerDataClasses.G8)this.GetValue(DataSourceProperty); }
            set { this.SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Tag must hold a LayerManager. The control's Canvas Z index tells the manager which layer
        /// to move back.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            // Exec returns true when a record was picked from dictionary 20, and only then are the
            // branch fields emptied. Without this, the branch would keep the values entered before
            // the new selection.
            if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(DataSource, null))
            {
                DataSource.BranchDescription.BIN = "";
                DataSource.BranchDescription.KPP = "";
                DataSource.BranchDescription.OrganizationName = "";
                DataSource.BranchDescription.ITN.RNN = "";
                DataSource.BranchDescription.Address.City = "";
                DataSource.BranchDescription.Address.Country.Code = "";
                DataSource.BranchDescription.Address.Country.Name = "";
                DataSource.BranchDescription.Address.PostalCode = "";
                DataSource.BranchDescription.Address.Region = "";
                DataSource.BranchDescription.Address.StreetHouse = "";
            } 
        }

        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            // Finds the dictionary 20 record that matches DataSource. A null result, or a record
            // of another type, counts as no match and is reported with a warning.
            BrokerDataClasses.Spr.sprParticipantsVEDRec rec = BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
            if (rec != null)
            {
                // Dictionary 21 is requested with the found record's ID as an argument, so the
                // branch list depends on the selected participant. An empty list gets a warning
                // instead of an empty picker.
                BrokerDataClasses.Spr.sprFilials fil = (BrokerDataClasses.Spr.sprFilials)BrokerDataClasses.AppData.Dictionarys.GetDictionary(21, 570, new object[] { rec.ID });
                if (fil.List.Count > 0)
                {
                    fil.Exec(DataSource.BranchDescription, null);
                }
                else
                {
                    MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }    
        }

        private void lKato_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(29).Exec(DataSource, null);
        }

        private void lKategory_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(28).Exec(DataSource, null);
        }

        /// <summary>
        /// Opens the same dictionary 28 picker as lKategory_Click, but applies it to
        /// BranchDescription rather than to DataSource itself.
        /// </summary>
        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(28).Exec(DataSource.BranchDescription, null);
        }

        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(29).Exec(DataSource.BranchDescription, null);
        }

        /// <summary>
        /// Runs when the control leaves the tree, so DataSource must be set by then. g9 and g14 are
        /// given this data only while IsClear, so entries already made there are not overwritten.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataSource.MainObject is BrokerDataClasses.GTD)
            {
                BrokerDataClasses.GTD gtd = (BrokerDataClasses.GTD)DataSource.MainObject;
                if (gtd.g9.IsClear)
                {
                    gtd.g9.Assign(DataSource);
                }
                if (gtd.g14.IsClear)
                {
                    gtd.g14.Assign(DataSource);
                }
            }
        }
    }
}
