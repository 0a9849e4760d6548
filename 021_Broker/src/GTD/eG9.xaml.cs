/*
 * Binds a G9 value to a WPF user control in the same way as eG8i. A static change callback refuses
 * null and hands the value to the nested eDcl control. Click handlers open numbered dictionaries
 * from AppData.Dictionarys against DataSource or its BranchDescription. Each DataSource change
 * also records the control in the static field fThis, which the static IsOrganization handler uses
 * to reach an instance. DataSource has no default value and must be set before any handler runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG9.xaml
    /// </summary>
    public partial class eG9 : UserControl
    {
        public UIElement DefaultElement { get { return eDcl.eITN1.eRNN; } }

        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Shared by all eG9 instances. It holds whichever control last had its DataSource changed,
        /// so when several instances exist, the static handler reaches only that one.
        /// </summary>
        static eG9 fThis;
        public eG9()
        {
            InitializeComponent();
        }

        static eG9()
        {
            PropertyMetadata md = new PropertyMetadata(DataSourceChnaged);
            // The metadata supplies no default value, so the DataSource getter returns null until
            // a value has been set.
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.G9), typeof(eG9), md);
        }

        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {            
            if (e.NewValue == null)
            {
                throw new Exception("eG9.DataSource не может быть null.");
            }
            // Assigned on every non-null change, before the value is forwarded to eDcl.
            fThis = (eG9)sender;

            if (e.NewValue is BrokerDataClasses.G9)
            {
                eG9 sndr = (eG9)sender;
                BrokerDataClasses.G9 data = (BrokerDataClasses.G9)e.NewValue;
                sndr.eDcl.DataSource = data;               
                return;
            }

            throw new Exception("eG9.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }

        private static void data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to IsOrganization triggers a redraw. The instance redrawn is fThis,
            // not the object that raised the event.
            if (e.PropertyName == "IsOrganization")
            {
                fThis.Redraw();
            }
        }

        public BrokerDataClasses.G9 DataSource
        {
            get
            {
                return (BrokerDataClasses.G9)this.GetValue(DataSourceProperty);
            }
            set
            {
                this.SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Tag must hold a LayerManager. The control's Canvas Z index tells the manager which layer
        /// to move back.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        /// <summary>
        /// The radio button, the expand and collapse events of expander1, and the IsOrganization
        /// handler all share this one Redraw call.
        /// </summary>
        private void rbOrg_Checked(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        private void Redraw()
        {
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            // Exec returns true when a record was picked from dictionary 20, and only then are the
            // branch fields reset to empty strings. Without this, they would keep the values
            // entered before the new selection.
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
            // of another type, is reported as a missing participant.
            BrokerDataClasses.Spr.sprParticipantsVEDRec rec = BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
            if (rec != null)
            {
                // The found record's ID is passed as an argument to dictionary 21, so only that
                // participant's branches are listed. An empty list gets a warning instead of an
                // empty picker.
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
        /// Opens the same dictionary 28 picker as lKategory_Click, but fills BranchDescription
        /// instead of DataSource.
        /// </summary>
        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(28).Exec(DataSource.BranchDescription, null);
        }

        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(29).Exec(DataSource.BranchDescription, null);
        }
    }
}
