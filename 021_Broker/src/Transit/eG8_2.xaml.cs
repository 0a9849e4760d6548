/*
 * A WPF user control that edits a transit G8 object supplied through the DataSource dependency
 * property. Assigning DataSource passes the object to the embedded eDcl editor. When the parent
 * TD's regime direction is ZeroDeclaration, it also shows the two MPO editors and binds them to
 * the G8. The click handlers open numbered dictionaries against DataSource or its
 * BranchDescription and dereference DataSource, so it must be set before the user clicks. The back
 * button asks the LayerManager held in Tag to return from this control's layer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Broker.Transit
{
    /// <summary>
    /// Логика взаимодействия для eG8_2.xaml
    /// </summary>
    public partial class eG8_2 : UserControl
    {
        public UIElement DefaultElement => eDcl.eITN1.eRNN;

        public static readonly DependencyProperty DataSourceProperty;
        static eG8_2()
        {
            // The callback runs on each change of DataSource and does all the wiring of eDcl to
            // the new value.
            PropertyMetadata P = new PropertyMetadata(new PropertyChangedCallback(DataSourceChnaged));
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.Transit.G8), typeof(eG8_2), P);
        }
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null is rejected with an exception, so DataSource cannot be cleared once set.
            if (e.NewValue == null ) throw new Exception("eG8_2.DataSource не может быть null.");
            if (e.NewValue is BrokerDataClasses.Transit.G8)
            {
                eG8_2 eEx = (eG8_2)sender;
                BrokerDataClasses.Transit.G8 d = ((BrokerDataClasses.Transit.G8)e.NewValue);
                eEx.eDcl.DataSource = d;
                // The cast assumes MainObject is a TD; any other type makes this line throw
                // InvalidCastException.
                if (((BrokerDataClasses.Transit.TD)d.MainObject).Regime.Direction == BrokerDataClasses.Direction.ZeroDeclaration)
                {
                    eEx.eDcl.tbMPO1.Visibility = Visibility.Visible;
                    eEx.eDcl.eMPO1.Visibility = Visibility.Visible;
                    eEx.eDcl.tbMPO2.Visibility = Visibility.Visible;
                    eEx.eDcl.eMPO2.Visibility = Visibility.Visible;
                    Binding bind = new Binding("MPO");
                    bind.Source = d;
                    bind.Mode = BindingMode.TwoWay;
                    eEx.eDcl.eMPO1.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, bind); 
                    // A separate Binding is built for the second editor, though it has the same
                    // path, source and mode. Both editors therefore read and write the same MPO
                    // property of d.
                    bind = new Binding("MPO");
                    bind.Source = d;
                    bind.Mode = BindingMode.TwoWay;
                    eEx.eDcl.eMPO2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, bind);
                }
            }
            else throw new Exception("eG8_2.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }
        public BrokerDataClasses.Transit.G8 DataSource
        {
            get { return (BrokerDataClasses.Transit.G8)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public eG8_2()
        {
            InitializeComponent();
                // These contractor controls exist only after InitializeComponent has built eDcl,
                // which is why this code follows that call.
                this.eDcl.cbContractorIndicator.Visibility = Visibility.Visible;
                this.eDcl.cbContractorIndicator2.Visibility = Visibility.Visible;
                this.eDcl.lblContractor.Visibility = Visibility.Visible;
                this.eDcl.lblContractor2.Visibility = Visibility.Visible;

            eDcl.IsTD = true;
        }

        /// <summary>
        /// Tag must hold a LayerManager, or the as-cast yields null and the call throws. BackLayer
        /// receives this control's current Z index.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            // The branch fields are cleared only when Exec on dictionary 20 returns true. Every
            // cleared field is set to an empty string rather than null.
            if(BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(DataSource, null))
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
            // The as-cast gives null for a missing record or one of another type, and both cases
            // lead to the "participant not found" message.
            BrokerDataClasses.Spr.sprParticipantsVEDRec rec = BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
            
            if (rec != null)
            {
                // Dictionary 21 is requested with 570 and the participant's ID as arguments. Its
                // list is checked so that an empty branch list shows a message instead of opening
                // the dictionary.
                BrokerDataClasses.Spr.sprFilials dict = ((BrokerDataClasses.Spr.sprFilials)BrokerDataClasses.AppData.Dictionarys.GetDictionary(21, 570, new object[] { rec.ID }));
                if (dict.List.Count > 0)
                {
                    dict.Exec(DataSource.BranchDescription, null);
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
        /// This uses the same dictionary 28 as lKategory_Click, but applies the choice to
        /// BranchDescription instead of DataSource itself.
        /// </summary>
        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(28).Exec(DataSource.BranchDescription, null);
        }

        /// <summary>
        /// This uses the same dictionary 29 as lKato_Click, but fills BranchDescription.
        /// </summary>
        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(29).Exec(DataSource.BranchDescription, null);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataSource.MainObject is BrokerDataClasses.Transit.TD td)
            {
                var direction = td.Regime.Direction;
            }
        }
    }
}
