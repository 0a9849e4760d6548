/*
 * Hosts a shared declarant editor (eDcl) for a G2 block and configures it whenever the DataSource
 * dependency property is assigned. The change callback accepts only a non-null G2. It binds the
 * CheckG14 checkbox two-way to the owning GTD's G2from14 flag and decides whether the top grid is
 * shown and whether eDcl is enabled. Only then does it pass the G2 to eDcl. When the control
 * unloads, an import-direction GTD gets its still-clear g9 and g14 filled from this G2. Click
 * handlers open dictionary and branch lookups, and a key handler moves focus on Enter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;

using Sector.Core;

using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Spr;

using Broker.CommonControls.R2;
using BrokerDataClasses.Service;

namespace Broker.GTD.R2.G2Components
{
    public partial class eG2_ex_R2 : UserControl
    {

        /// <summary>
        /// Registered in the static constructor with DataSourceChnaged as its change callback, so
        /// every assignment re-runs the binding and visibility setup below.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        public UIElement DefaultElement
        {
            // Returns the eRNN element nested in eDcl.eITN2, not an element of this control
            // itself.
            get { return eDcl.eITN2.eRNN; }
        }

        public eG2_ex_R2()
        {
            InitializeComponent();
            // The contractor indicator checkboxes and their labels inside the shared eDcl editor
            // are made visible for this control.
            eDcl.cbContractorIndicatorKZ.Visibility = Visibility.Visible;
            eDcl.cbContractorIndicatorForeign.Visibility = Visibility.Visible;

			eDcl.lblContractorKZ.Visibility = Visibility.Visible;
			eDcl.lblContractorForeign.Visibility = Visibility.Visible;
		}

		static eG2_ex_R2()
		{
			var metadata = new PropertyMetadata(DataSourceChnaged);
			DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G2), typeof(eG2_ex_R2), metadata);
		}

		private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// A null value is rejected with an exception, so once set, DataSource cannot be
			// cleared through this property.
			if (e.NewValue == null)
				throw new Exception("eG2.DataSource не может быть null.");

            if (e.NewValue is G2)
            {
                var control = (eG2_ex_R2)sender;
                var g2 = (G2)e.NewValue;
                // MainObject may not be a GTD; in that case no checkbox binding is made and the
                // top grid is collapsed.
                var gtd = g2.MainObject as BrokerDataClasses.GTD;

                if (gtd != null)
                {
                    // Two-way binding, so ticking CheckG14 writes straight into the GTD's G2from14
                    // property.
                    control.CheckG14.SetBinding(CheckEdit.EditValueProperty, new Binding("G2from14") { Source = gtd, Mode = BindingMode.TwoWay });
                }

                // Reset to enabled on each assignment, so a disabled state left by a previous
                // source does not carry over.
                control.eDcl.IsEnabled = true;
                // The top grid appears only for a GTD when the transition-period flag is on. The
                // flag G2from14 is read only here at assignment time, so toggling it later does
                // not re-enable or disable eDcl through this callback.
                if (gtd != null && BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT_5_12_0)
                {
                    control.GridTop.Visibility = Visibility.Visible;
                    if (gtd.G2from14)
                    {
                        control.eDcl.IsEnabled = false;
                    }
                }
                else
                {
                    control.GridTop.Visibility = Visibility.Collapsed;
                }

                // The editor receives its data last, after its enabled state has been decided.
                control.eDcl.DataSource = g2;
            }
            else
            {
                throw new Exception("eG2.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
            }
        }
		
		public G2 DataSource
		{
			get { return (G2)GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}

        
        /// <summary>
        /// Tag is cast to LayerManager, which is told to go back from the layer at this control's
        /// ZIndex.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            // When Exec on dictionary 20 returns true, every BranchDescription field of the source
            // is then reset to an empty string.
            if (Dictionarys.GetDictionary(20).Exec(DataSource, null))
            {
                (DataSource as Declarant).BranchDescription.BIN = "";
                (DataSource as Declarant).BranchDescription.KPP = "";
                (DataSource as Declarant).BranchDescription.OrganizationName = "";
                (DataSource as Declarant).BranchDescription.ITN.RNN = "";
                (DataSource as Declarant).BranchDescription.Address.City = "";
                (DataSource as Declarant).BranchDescription.Address.Country.Code = "";
                (DataSource as Declarant).BranchDescription.Address.Country.Name = "";
                (DataSource as Declarant).BranchDescription.Address.PostalCode = "";
                (DataSource as Declarant).BranchDescription.Address.Region = "";
                (DataSource as Declarant).BranchDescription.Address.StreetHouse = "";
            }
        }

        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            //вызов филиалов
            var ved = Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;
            // Branches are looked up only when the source matches a record of dictionary 20.
            // Dictionary 21 is loaded with 570 and that record's ID, and a message is shown if it
            // is empty.
            if (ved != null)
            {
                var filials = (sprFilials)Dictionarys.GetDictionary(21, 570, ved.ID);
                if (filials.List.Count > 0)
                    filials.Exec((DataSource as Declarant).BranchDescription, null);
                else
                    MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        private void eAddressObosob_Loaded(object sender, RoutedEventArgs e)
        {

        }
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // The sender's binding is refreshed first so the typed value is pushed to the
                // source before focus moves to the next element.
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
                       
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // For an import-direction GTD, g9 and g14 are filled from this G2 only while they are
            // still clear, so values already entered there are kept.
            if (DataSource.MainObject is BrokerDataClasses.GTD)
            {
                var gtd = (BrokerDataClasses.GTD)DataSource.MainObject;
                if (gtd.Regime.Direction == Direction.Import)
                {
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

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // Opens the instruction for this data source under the key "g2".
            Helper.OpenInstruction(this.DataSource, "g2");
        }
    }
}
