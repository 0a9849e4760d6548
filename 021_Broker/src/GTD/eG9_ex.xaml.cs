/*
 * Edits a G9 object through the DataSource dependency property, and does its setup inside the
 * static change callback. The callback rejects null and unsupported values. When the owner is a
 * GTD, it binds the checkbox to G9from14 and decides whether the top grid shows and whether the
 * nested eDcl editor is enabled. It then hands the same G9 to eDcl. The link handlers open
 * dictionaries from AppData.Dictionarys against either DataSource itself or its BranchDescription.
 * After a successful pick in dictionary 20, one handler blanks the branch fields. A static field
 * keeps the last control whose DataSource changed, so static handlers can reach an instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrokerDataClasses;
using System.Collections.Generic;

namespace Broker.GTD
{
    public partial class eG9_ex : UserControl
    {
        /// <summary>
        /// Setting this property runs DataSourceChnaged, which does all the wiring for the new
        /// value.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Static, so all instances share it, and it ends up pointing at whichever control last
        /// received a DataSource; data_PropertyChanged redraws only that control.
        /// </summary>
        private static eG9_ex fThis = null;
        public eG9_ex()
        {
            this.InitializeComponent();
        }
        static eG9_ex()
        {
            // Registration happens in the static constructor, so the property exists before any
            // instance is created or bound.
            PropertyMetadata md = new PropertyMetadata(DataSourceChnaged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.G9), typeof(eG9_ex), md);
        }
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null is rejected first, so clearing the binding throws instead of leaving the
            // control half-wired.
            if (e.NewValue == null)
                throw new Exception("eG9_ex.DataSource не может быть null.");
            // Assigned before the type check, so even a value of an unsupported type updates fThis
            // before the exception below.
            fThis = (eG9_ex)sender;
            if (e.NewValue is BrokerDataClasses.G9)
            {
                eG9_ex ctrl = (eG9_ex)sender;
                BrokerDataClasses.G9 data = (BrokerDataClasses.G9)e.NewValue;
                // If MainObject is not a GTD, gtd is null: the checkbox gets no binding and the
                // top grid is hidden.
                var gtd = data.MainObject as BrokerDataClasses.GTD;
                // устанавливаем связь чекбокса с реквизитом
                if (gtd != null)
                    ctrl.CheckG14.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty,
                        new System.Windows.Data.Binding("G9from14") { Source = gtd, Mode = BindingMode.TwoWay });
                // Re-enabled on every change, so a disable from a previous source does not carry
                // over to the new one.
                ctrl.eDcl.IsEnabled = true;
                // если действуют поля 5.12% и есть реквизит G14, включим чекбокс
                // период действия поля
                if (gtd != null && AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT_5_12_0)
                {
                    // Example: transition flag true and G9from14 true gives a visible grid and a
                    // disabled eDcl; flag false gives a hidden grid and an enabled eDcl. Hidden
                    // still reserves the grid's layout space.
                    ctrl.GridTop.Visibility = Visibility.Visible;
                    if (gtd.G9from14)
                        ctrl.eDcl.IsEnabled = false;
                }
                else ctrl.GridTop.Visibility = Visibility.Hidden;
                // Done last, after the enabled state is settled for this source.
                ctrl.eDcl.DataSource = data;
            }
            else
                throw new Exception("eG9_ex.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }
        private static void data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the IsOrganization property triggers a redraw, and the redraw goes to the
            // control held in fThis.
            if (e.PropertyName == "IsOrganization")
                fThis.Redraw();
        }
        /// <summary>
        /// The setter goes through SetValue, so a direct assignment also runs the change callback.
        /// </summary>
        public BrokerDataClasses.G9 DataSource
        {
            get
            {
                return (BrokerDataClasses.G9)GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Tag must hold the LayerManager, and this layer is identified to it by its Z index on the
        /// Grid.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Grid.GetZIndex(this));
        }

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
            var dic = BrokerDataClasses.AppData.Dictionarys.GetDictionary(20);
            // The branch fields are cleared only when Exec returns true; on false the record is
            // left as it was.
            var mode = dic.Exec(DataSource, null);
            if (mode)
            {
                // Очищаем все свойства таких подразделений отправителя-получателя, как офис, филиал и прочее, страну для начала
                Declarant DataSource_d = (BrokerDataClasses.Declarant)DataSource;
                // Every object along these paths must be non-null, otherwise the assignment throws
                // NullReferenceException partway and leaves some fields already cleared.
                DataSource_d.BranchDescription.BIN = "";
                DataSource_d.BranchDescription.KPP = "";
                DataSource_d.BranchDescription.OrganizationName = "";
                DataSource_d.BranchDescription.ITN.RNN = "";
                DataSource_d.BranchDescription.Address.City = "";
                DataSource_d.BranchDescription.Address.Country.Code = "";
                DataSource_d.BranchDescription.Address.Country.Name = "";
                DataSource_d.BranchDescription.Address.PostalCode = "";
                DataSource_d.BranchDescription.Address.Region = "";
                DataSource_d.BranchDescription.Address.StreetHouse = "";
            }
        }

        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            // Looks up the dictionary 20 record matching DataSource; it is null when there is no
            // match or the record has another type, and the else branch then reports that.
            var o = BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
            if (o != null)
            {
                var br = (BrokerDataClasses.Spr.sprParticipantsVEDRec)o;
                // The second dictionary is loaded with the participant's ID as a filter, so it
                // holds only that participant's branches; Exec writes into BranchDescription only
                // when that list is non-empty.
                var filials = (BrokerDataClasses.Spr.sprFilials)BrokerDataClasses.AppData.Dictionarys.GetDictionary(21, 570, br.ID);
                if (filials.List.Count > 0)
                    filials.Exec(DataSource.BranchDescription, null);
                else MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
                MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void lKato_Click(object sender, RoutedEventArgs e)
        {
            // Dictionaries 29 and 28 are each applied here to DataSource and in the handlers below
            // to its BranchDescription.
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(29).Exec(DataSource, null);
        }

        private void lKategory_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(28).Exec(DataSource, null);
        }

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
            // Opens the instruction keyed "g9" for this data object.
            Helper.OpenInstruction(DataSource, "g9");
        }

        #region Validate
        /// <summary>
        /// Focus target for validation, reached through the nested eDcl editor.
        /// </summary>
        public System.Windows.UIElement DefaultElement { get { return this.eDcl.eITN1.eRNN; } }
        #endregion

    }
}
