/*
 * Edits a G2 record through an embedded eDcl editor, in a variant that also shows contractor
 * controls and an optional top panel tied to the owning GTD. Setting DataSource runs a callback
 * that binds CheckG14 to the GTD's G2from14 flag, then decides whether GridTop is shown and
 * whether eDcl stays editable, and only then hands the record to eDcl. Click handlers pick the
 * record from dictionary 20, choose a branch from dictionary 21, or open the g2 instruction. On
 * unload, an export GTD gets this data copied into its g9 and g14 where those are still clear.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using Broker.CommonControls;
using BaseDict;
using Sector.Core;
using System.Windows.Input;

using DevExpress.Xpf.Editors;
using System.Windows.Data;


namespace Broker.GTD
{
    using GTD = BrokerDataClasses.GTD;

    /// <summary>
    /// Interaction logic for eG2_ex.xaml
    /// </summary>
    public partial class eG2_ex : UserControl
    {

        /// <summary>
        /// Returns the eRNN element inside the eITN1 part of the eDcl editor as the entry field for
        /// callers.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return eDcl.eITN1.eRNN;
            }
        }
        
               
        /// <summary>
        /// After the XAML is built, the two contractor indicators and their two labels inside eDcl
        /// are switched to visible. This is the constructor's only addition over eG2.
        /// </summary>
        public eG2_ex()
        {
            InitializeComponent();

            this.eDcl.cbContractorIndicator.Visibility = System.Windows.Visibility.Visible;
            this.eDcl.cbContractorIndicator2.Visibility = System.Windows.Visibility.Visible;

            this.eDcl.lblContractor.Visibility = System.Windows.Visibility.Visible;
            this.eDcl.lblContractor2.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Registers DataSourceProperty once for the type, before any instance exists, because the
        /// static field has no initializer.
        /// </summary>
        static eG2_ex()
        {
            PropertyMetadata p = new PropertyMetadata(DataSourceChnaged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G2), typeof(eG2_ex), p);
        }
        /// <summary>
        /// Null and non-G2 values throw. For a G2 whose MainObject is a GTD, CheckG14's EditValue
        /// is bound two-way to that GTD's G2from14, so the editor and the flag stay in step.
        /// </summary>
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eG2.DataSource не может быть null.");
            if (e.NewValue is G2)
            {
                eG2_ex cont = sender as eG2_ex;
                G2 SetValue = e.NewValue as G2;


                GTD gtd = SetValue.MainObject as GTD;

                if (gtd != null)
                    cont.CheckG14.SetBinding(BaseEdit.EditValueProperty, new Binding("G2from14") { Source = gtd, Mode = BindingMode.TwoWay });

                // Reset to enabled on every assignment, so a disabled state left by an earlier
                // record does not carry over to a record without a GTD or with G2from14 false.
                cont.eDcl.IsEnabled = true;

                // GridTop appears only for a GTD while IsTransitionPeriodDateDT_5_12_0 is true,
                // and in that case a true G2from14 also locks eDcl. For example, a GTD with
                // G2from14 true and the flag set gives a visible GridTop and a disabled eDcl. The
                // same GTD with the flag false gives a collapsed GridTop and an editable eDcl.
                if (gtd != null && AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT_5_12_0)
                {
                    cont.GridTop.Visibility = System.Windows.Visibility.Visible;

                    if (gtd.G2from14) cont.eDcl.IsEnabled = false;
                }
                else
                {
                    cont.GridTop.Visibility = System.Windows.Visibility.Collapsed;
                }


                cont.eDcl.DataSource = SetValue;
            }
            else
            {
                throw new Exception("eG2.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        public static readonly DependencyProperty DataSourceProperty;
        public G2 DataSource
        {
            get { return (G2)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        
        /// <summary>
        /// Steps back from this control's layer through the LayerManager that Tag must hold.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            LayerManager lm = (Tag as LayerManager);
            lm.BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// The branch description, its identifiers and its address fields are blanked only after
        /// Exec on dictionary 20 returns true.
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
        /// Needs DataSource to match a sprParticipantsVEDRec in dictionary 20. That record's ID
        /// picks the dictionary 21 list, and Exec runs on BranchDescription only when the list is
        /// not empty. Otherwise a warning box is shown.
        /// </summary>
        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.Spr.sprParticipantsVEDRec rec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
            if (rec != null)
            {
                BrokerDataClasses.Spr.sprFilials filDic = (BrokerDataClasses.Spr.sprFilials)AppData.Dictionarys.GetDictionary(21, 570, rec.ID);// Справочник филиалов
                if (filDic.List.Count > 0)
                {

                    filDic.Exec(DataSource.BranchDescription, null);
                }
                else
                {
                    MessageBox.Show("Филиалы не найдены!","Внимание!",MessageBoxButton.OK,MessageBoxImage.Asterisk);
                }
            }
            else
            {
                MessageBox.Show("В справочнике не найден участник ВЭД!","Внимание!",MessageBoxButton.OK,MessageBoxImage.Asterisk);
            }
        }
       
        private void eAddressObosob_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// On Enter with an element focused, the sender's binding is refreshed first and focus then
        /// moves to the next element.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Works like the unload copy in eG2, but only when the GTD's Regime.Direction is Экспорт.
        /// Any other direction, or a MainObject that is not a GTD, leaves g9 and g14 untouched, and
        /// each is filled only while IsClear.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataSource.MainObject is GTD)
            {
                GTD gtd = DataSource.MainObject as GTD;
                if (gtd.Regime.Direction == Direction.Экспорт)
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

        /// <summary>
        /// Passes the current DataSource with the key g2 to Helper.OpenInstruction.
        /// </summary>
        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(this.DataSource, "g2");
        }
    } 
}
