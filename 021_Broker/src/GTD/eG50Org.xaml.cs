/*
 * Edits a G50_OrgData record in a WPF user control: the organization or private-person party
 * together with its branch description. Assigning DataSource runs the static change callback,
 * which subscribes to the record's PropertyChanged, sets the two radio buttons and binds each
 * editor two-way to the record or to its BranchDescription. After that, radio clicks and record
 * changes both go through Redraw to show or hide the identity-card editor. Link handlers open
 * numbered lookup dictionaries from AppData that fill the record. Most handlers read DataSource
 * without a null check, so it must be assigned before the user can interact.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Documents;
using BrokerDataClasses;
using Broker.CommonControls;
using BrokerDataClasses.Spr;

namespace Broker.GTD
{
    public partial class eG50Org : UserControl
    {
        /// <summary>
        /// Returns the organization-name editor.
        /// </summary>
        public UIElement DefaultElement { get { return eOrganizationName; } }
        /// <summary>
        /// The registered metadata sends every DataSource change to DataSourceChnaged, which does
        /// all the wiring for the new record.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G50_OrgData), typeof(eG50Org), new PropertyMetadata(DataSourceChnaged));
        /// <summary>
        /// Static: it holds whichever instance last received a DataSource.
        /// </summary>
        private static eG50Org fThis;

        /// <summary>
        /// Runs for each new DataSource value and rebuilds the control's state from it. A null
        /// value or a value that is not a G50_OrgData throws, so DataSource can never be cleared
        /// through this property.
        /// </summary>
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            fThis = (eG50Org)sender;
            if (e.NewValue == null)
                throw (new Exception("eG50Org.DataSource не может быть null."));
            if (e.NewValue is G50_OrgData)
            {
                eG50Org ign = (eG50Org)sender;
                G50_OrgData data = (G50_OrgData)e.NewValue;
                // Detaches the handler from the previous record so that its later IsOrganization
                // changes no longer drive this control's radio buttons.
                if ((e.OldValue != null) && (e.OldValue is G50_OrgData))
                    ((G50_OrgData)e.OldValue).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(ign.data_PropertyChanged);
                data.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ign.data_PropertyChanged);
                // The radio state and the identity-card visibility are set from the new record
                // before any bindings are created.
                ign.rbOrg.IsChecked = data.IsOrganization;
                ign.rbFiz.IsChecked = !data.IsOrganization;
                ign.Redraw();
                Binding binding = new Binding("OrganizationName");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                ign.eOrganizationName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
                binding = new Binding("RNN");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                ign.eRNN2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
                binding = new Binding("BIN");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                ign.eBIN2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
                binding = new Binding("OKPO");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                ign.eOKPO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
                binding = new Binding("NameLang");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                ign.eLang.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                // The address and identity-card controls get the nested objects through their own
                // DataSource properties instead of a text value.
                binding = new Binding("Address");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                ign.eAddress.SetBinding(eAddress.DataSourceProperty, binding);

                binding = new Binding("IdentityCard");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                ign.eIdentityCard.SetBinding(eIdentityCard.DataSourceProperty, binding);

                binding = new Binding("Kategory");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                ign.eKategory.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
                binding = new Binding("KATO");
                binding.Source = data;
                binding.Mode = BindingMode.TwoWay;
                ign.eKato.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                // These bindings use the BranchDescription object held at this moment as their
                // Source. If the record later points to a different BranchDescription instance,
                // the branch editors stay bound to the old one until DataSource is assigned again.
                binding = new Binding("OrganizationName");
                binding.Source = data.BranchDescription;
                binding.Mode = BindingMode.TwoWay;
                ign.eNameOb.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                // Dotted paths such as ITN.Kato read through the nested ITN object of the branch
                // description.
                binding = new Binding("ITN.Kato");
                binding.Source = data.BranchDescription;
                binding.Mode = BindingMode.TwoWay;
                ign.eBrKATO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("ITN.RNN");
                binding.Source = data.BranchDescription;
                binding.Mode = BindingMode.TwoWay;
                ign.eRNN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("BIN");
                binding.Source = data.BranchDescription;
                binding.Mode = BindingMode.TwoWay;
                ign.eBIN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("OKPO");
                binding.Source = data.BranchDescription;
                binding.Mode = BindingMode.TwoWay;
                ign.eBrOKPO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("ITN.Kat");
                binding.Source = data.BranchDescription;
                binding.Mode = BindingMode.TwoWay;
                ign.eBrKategory.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("NameLang");
                binding.Source = data.BranchDescription;
                binding.Mode = BindingMode.TwoWay;
                ign.eBrLang.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

                binding = new Binding("Address");
                binding.Source = data.BranchDescription;
                binding.Mode = BindingMode.TwoWay;
                ign.eAddressObosob.SetBinding(eAddress.DataSourceProperty, binding);
            }
            else
                throw (new Exception("eG50Org.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\""));
        }

        /// <summary>
        /// CLR wrapper for the dependency property. Setting it goes through SetValue, so the change
        /// callback does the subscription and binding.
        /// </summary>
        public G50_OrgData DataSource
        {
            get { return ((G50_OrgData)GetValue(DataSourceProperty)); }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// Reacts only to IsOrganization. A change from code or from a lookup dictionary is
        /// mirrored into both radio buttons and into the identity-card visibility; other property
        /// names are ignored.
        /// </summary>
        private void data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            eG50Org fThis = this;
            if (e.PropertyName == "IsOrganization")
            {
                fThis.rbOrg.IsChecked = fThis.DataSource.IsOrganization;
                fThis.rbFiz.IsChecked = !fThis.DataSource.IsOrganization;
                fThis.Redraw();
            }
        }

        /// <summary>
        /// Only builds the XAML tree; the editors stay unbound until DataSource is assigned.
        /// </summary>
        public eG50Org()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies rbOrg's state into the record. A null IsChecked counts as false, so the record
        /// then becomes a private person.
        /// </summary>
        private void rbOrg_Checked(object sender, RoutedEventArgs e)
        {
            if (rbOrg.IsChecked == true)
                DataSource.IsOrganization = true;
            else
                DataSource.IsOrganization = false;
            Redraw();
        }

        /// <summary>
        /// Expects Tag to hold the LayerManager that owns this control and passes this control's
        /// Z-index to BackLayer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// An organization hides the identity-card editor (Collapsed, so it takes no layout space);
        /// a private person shows it.
        /// </summary>
        private void Redraw()
        {
            eG50Org fThis = this;
            if (fThis.DataSource.IsOrganization)
                fThis.eIdentityCard.Visibility = Visibility.Collapsed;
            else
                fThis.eIdentityCard.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Both expander events re-run Redraw, so the identity-card visibility is applied again
        /// whenever the expander opens or closes.
        /// </summary>
        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Opens lookup dictionary 20 on the whole record. Only when Exec returns true are the
        /// listed branch fields reset to empty strings, including the branch address and its
        /// country; other branch fields such as OKPO and KATO are left as they are.
        /// </summary>
        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.Dictionarys.GetDictionary(20).Exec(DataSource, null))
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

        /// <summary>
        /// Finds the dictionary-20 record that matches the current data. Its ID then selects the
        /// branch list, and that list is opened against BranchDescription only if it has entries.
        /// </summary>
        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            sprParticipantsVEDRec rec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;
            if (rec != null)
            {
                sprFilials dict = (sprFilials)AppData.Dictionarys.GetDictionary(21, 570, rec.ID);
                if (dict.List.Count > 0)
                {
                    dict.Exec(DataSource.BranchDescription, null);
                    // Returning here skips the "no branches" message shown below.
                    return;
                }

                MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
                MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// On Enter, pushes the sender's pending edit into its binding first and then moves
        /// keyboard focus to the next element. This lets Enter both commit a value and advance to
        /// the next field.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Dictionary 29 is opened on the main record; lBrKato_Click opens the same dictionary on
        /// the branch description.
        /// </summary>
        private void lKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(29).Exec(this.DataSource, null);
        }

        /// <summary>
        /// Dictionary 28 fills the main record; lBrKategory_Click applies the same dictionary to
        /// the branch description.
        /// </summary>
        private void lKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(28).Exec(this.DataSource, null);
        }

        /// <summary>
        /// Same lookup as lKategory_Click, but aimed at BranchDescription so only the branch fields
        /// change.
        /// </summary>
        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(28).Exec(this.DataSource.BranchDescription, null);
        }

        /// <summary>
        /// Branch counterpart of lKato_Click. It passes BranchDescription, so the main record's
        /// KATO is left untouched.
        /// </summary>
        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(29).Exec(this.DataSource.BranchDescription, null);
        }
    }
}
