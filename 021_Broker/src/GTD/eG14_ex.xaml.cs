/*
 * A WPF user control edits a G14 record. Setting DataSource hands the record to the nested eDcl
 * control and stores eDcl's current tab in the record. Link handlers open numbered dictionaries
 * from AppData to fill either the record or its BranchDescription, and the branch link first looks
 * up the participant's filials. On unload, the participant found by the record's BIN supplies
 * representative-contract name, number and date to the owning GTD's g50_g54 or a KTS2's
 * KTSFillerPerson. When no participant is found, those fields are cleared instead, and the
 * target's string value is recalculated.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Broker.CommonControls;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for EG14_ex.xaml
    /// </summary>
    public partial class eG14_ex : UserControl
    {
        /// <summary>
        /// Registered in the static constructor for type G14, with DataSourceChnaged as its change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Initial focus target: the RNN editor inside eDcl's ITN block.
        /// </summary>
        public System.Windows.UIElement DefaultElement
        {
            get { return eDcl.eITN1.eRNN; }
        }

        /// <summary>
        /// Static, so one value is shared by every instance; it holds only the last control whose
        /// DataSource changed.
        /// </summary>
        static eG14_ex fThis;

        public eG14_ex()
        {
            InitializeComponent();
        }

        static eG14_ex()
        {
            PropertyMetadata dataSourceOptions = new PropertyMetadata(DataSourceChnaged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.G14), typeof(eG14_ex), dataSourceOptions);
        }

        /// <summary>
        /// Throws on null and on any value that is not a G14. For a G14 it passes the record to
        /// eDcl and then writes eDcl's selected tab index into the record's Tab, so the record
        /// starts with the tab shown when it was bound.
        /// </summary>
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            fThis = (eG14_ex)sender;

            if (e.NewValue == null)
            {
                throw new Exception("eG14.DataSource не может быть null.");
            }

            if (e.NewValue is BrokerDataClasses.G14)
            {
                BrokerDataClasses.G14 dataSource = (BrokerDataClasses.G14)e.NewValue;
                eG14_ex thisControl = (eG14_ex)sender;
                thisControl.eDcl.DataSource = dataSource;
                dataSource.Tab = thisControl.eDcl.TabControl.SelectedIndex;
                return;
            }

            throw new Exception("eG14.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }

        public BrokerDataClasses.G14 DataSource
        {
            get
            {
                return (BrokerDataClasses.G14)GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Returns to the previous layer of the LayerManager kept in Tag, identifying this layer by
        /// its Z index; Tag must hold a LayerManager.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// Branch fields are emptied only when Exec on dictionary 20 returns true. This keeps a
        /// newly chosen participant from carrying the old branch's identifiers and address.
        /// </summary>
        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.Dictionarys.GetDictionary(20).Exec(DataSource, null))
            {
                DataSource.BranchDescription.BIN = "";
                DataSource.BranchDescription.KPP = "";
                DataSource.BranchDescription.OrganizationName = "";
                DataSource.BranchDescription.ITN.RNN = "";
                DataSource.BranchDescription.ITN.Kat = "";
                DataSource.BranchDescription.ITN.Kato = "";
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
            // The participant record for the current G14 is required, because its ID is what
            // selects the filial list.
            var participantRec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;
            if (participantRec != null)
            {
                // Dictionary 21 is requested with the participant's ID among its arguments. An
                // empty list leads to a message instead of an empty picker.
                var filials = (sprFilials)AppData.Dictionarys.GetDictionary(21, 570, new object[] { participantRec.ID });
                if (filials.List.Count > 0)
                {
                    filials.Exec(DataSource.BranchDescription, null);
                }
                else
                {
                    MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                }

            }
            else
            {
                MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// On Enter, the sender's binding is refreshed before focus moves to the next element, so
        /// the typed value reaches the record first.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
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
        /// Dictionaries 28 and 29 are used both for the record itself (lKategory, lKato) and, in
        /// these two handlers, for its BranchDescription.
        /// </summary>
        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(28).Exec(DataSource.BranchDescription, null);
        }

        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(29).Exec(DataSource.BranchDescription, null);
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // Opens the instruction for this record under the key "g14".
            Helper.OpenInstruction(DataSource, "g14");
        }

        /// <summary>
        /// The GTD case is checked first; KTS2 is tried only when MainObject is not a GTD. Nothing
        /// changes if g50_g54 or KTSFillerPerson is null. With no participant for the BIN, name and
        /// number become empty and the date becomes DateTime.MinValue.
        /// </summary>
        private void EG14_ex_OnUnloaded(object sender, RoutedEventArgs e)
        {
            var participant = ((sprParticipantsVED)AppData.Dictionarys.GetDictionary(20)).GetParticipantByBIN(DataSource.BIN);

            var gtd = DataSource.MainObject as BrokerDataClasses.GTD;

            if (gtd != null)
            {
                if (gtd.g50_g54 != null)
                {
                    if (participant != null)
                    {
                        gtd.g50_g54.ContractRepresDeclName = participant.ContractName;
                        gtd.g50_g54.ContractRepresDeclNumber = participant.ContractNumber;
                        gtd.g50_g54.ContractRepresDeclDate = participant.ContractDate;
                    }
                    else
                    {
                        gtd.g50_g54.ContractRepresDeclName = "";
                        gtd.g50_g54.ContractRepresDeclNumber = "";
                        gtd.g50_g54.ContractRepresDeclDate = DateTime.MinValue;
                    }

                    // Called after all three contract fields are set so the recalculated string
                    // reflects them together.
                    gtd.g50_g54.ReCalcStringValue();
                }
            }
            else
            {
                var kts = DataSource.MainObject as BrokerDataClasses.KTS.KTS2;
                if (kts != null && kts.KTSFillerPerson != null)
                {
                    if (participant != null)
                    {
                        kts.KTSFillerPerson.ContractRepresDeclName = participant.ContractName;
                        kts.KTSFillerPerson.ContractRepresDeclNumber = participant.ContractNumber;
                        kts.KTSFillerPerson.ContractRepresDeclDate = participant.ContractDate;
                    }
                    else
                    {
                        kts.KTSFillerPerson.ContractRepresDeclName = "";
                        kts.KTSFillerPerson.ContractRepresDeclNumber = "";
                        kts.KTSFillerPerson.ContractRepresDeclDate = DateTime.MinValue;

                    }
                    kts.KTSFillerPerson.ReCalcStringValue();
                }
            }
        }
    }
}
