/*
 * Wraps the inner eDcl editor for the G8 section and makes its contractor indicator checkboxes and
 * labels visible. Setting DataSource binds CheckG14 two-way to the owning GTD's G8from14 flag. It
 * shows GridTop only while the transition-period setting is on, and disables eDcl when G8from14 is
 * set. Only then is the G8 passed on to eDcl. The link handlers open numbered dictionaries that
 * fill either the section itself or its BranchDescription. On unload, for export declarations, the
 * empty g9 and g14 sections are filled from this section.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using Sector.Core;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG8_ex.xaml
    /// </summary>
    public partial class eG8_ex : UserControl
    {
        #region Свойства
        /// <summary>
        /// Exposes the RNN editor nested inside eDcl's ITN editor to callers of this control.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return eDcl.eITN1.eRNN;
            }
        }
        #endregion

        #region Конструкторы и деструкторы
        public eG8_ex()
        {
            InitializeComponent();

            eDcl.cbContractorIndicator.Visibility = Visibility.Visible;
            eDcl.cbContractorIndicator2.Visibility = Visibility.Visible;
            eDcl.lblContractor.Visibility = Visibility.Visible;
            eDcl.lblContractor2.Visibility = Visibility.Visible;
        }
        #endregion

        #region Реализация DataSource
        public static readonly DependencyProperty DataSourceProperty;

        static eG8_ex()
        {
            PropertyMetadata metadata = new PropertyMetadata(
                new PropertyChangedCallback(DataSourceChnaged)
            );
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G8), typeof(eG8_ex), metadata);
        }
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value and a non-G8 value both throw; the second message includes the
            // offending type's full name.
            if (e.NewValue == null)
                throw new Exception("eG8_ex.DataSource не может быть null.");
            if (e.NewValue is G8)
            {
                eG8_ex ctrl = (eG8_ex)sender;
                G8 g8 = (G8)e.NewValue;
                BrokerDataClasses.GTD gtd = g8.MainObject as BrokerDataClasses.GTD;
                if (gtd != null)
                {
                    // The CheckG14 binding is only set when MainObject is a GTD.
                    ctrl.CheckG14.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, new System.Windows.Data.Binding("G8from14") { Source = gtd, Mode = System.Windows.Data.BindingMode.TwoWay });
                }

                // Enabled is reset on each assignment, so a disabled state from an earlier source
                // does not carry over.
                ctrl.eDcl.IsEnabled = true;
                // GridTop and the enabled state are worked out once per assignment: they need a
                // GTD owner and the transition-period flag. If either is missing, the grid is
                // collapsed and eDcl stays enabled.
                if (gtd != null && AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT_5_12_0)
                {
                    ctrl.GridTop.Visibility = Visibility.Visible;
                    if (gtd.G8from14)
                        ctrl.eDcl.IsEnabled = false;
                }
                else
                    ctrl.GridTop.Visibility = Visibility.Collapsed;
                // The source is handed to eDcl last, after its visibility and enabled state are
                // settled.
                ctrl.eDcl.DataSource = g8;
            }
            else
                throw new Exception("eG8_ex.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }
        public G8 DataSource
        {
            get { return (G8)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        #endregion

        #region Обработчики
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            // Exec returns true when a record was applied. Only then is every branch field,
            // including the nested address and country, reset to an empty string.
            if (AppData.Dictionarys.GetDictionary(20).Exec(DataSource, null))
            {//Участник ВЭД --> Брокер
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
            // Finds the dictionary 20 record for the current section, whose ID then selects the
            // branch list in dictionary 21.
            BrokerDataClasses.Spr.sprParticipantsVEDRec vedr = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
            if (vedr != null)
            {
                BrokerDataClasses.Spr.sprFilials dict = (BrokerDataClasses.Spr.sprFilials)AppData.Dictionarys.GetDictionary(21, 570, vedr.ID);
                // Opens the branch picker into BranchDescription only when the participant has at
                // least one branch; otherwise a message is shown.
                if (dict.List.Count > 0)
                    dict.Exec(DataSource.BranchDescription, null);
                else
                    MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
                MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Dictionaries 29 and 28 are applied to the section itself here and in lKategory_Click.
        /// The lBr handlers apply them to BranchDescription instead.
        /// </summary>
        private void lKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(29).Exec(DataSource, null);
        }

        private void lKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(28).Exec(DataSource, null);
        }

        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(28).Exec(DataSource.BranchDescription, null);
        }

        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(29).Exec(DataSource.BranchDescription, null);
        }
        #endregion

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Acts only when the owner is a GTD with an export regime.
            if (this.DataSource.MainObject is BrokerDataClasses.GTD)
            {
                BrokerDataClasses.GTD gtd = (BrokerDataClasses.GTD)this.DataSource.MainObject;
                if (gtd.Regime.Direction == BrokerDataClasses.Direction.Export)
                {
                    // Copies this section into g9 and g14 only when they are clear, so data
                    // already entered there is not overwritten. Their contractor indicators are
                    // then switched off.
                    if (gtd.g9.IsClear)
                    {
                        gtd.g9.Assign(DataSource);
                        gtd.g9.ContractorIndicator = false;
                    }
                    if (gtd.g14.IsClear)
                    {
                        gtd.g14.Assign(DataSource);
                        gtd.g14.ContractorIndicator = false;
                    }
                }
            }
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // Opens the instruction for this section under the "g8" key.
            Helper.OpenInstruction(this.DataSource, "g8");
        }
    }
}
