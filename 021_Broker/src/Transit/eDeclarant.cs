/*
 * Edits a Declarant in a WPF user control: organization or individual, name, address, contacts,
 * identity card, ITN and a branch description. Assigning DataSource runs the static change
 * callback. It checks the value's type, moves the PropertyChanged subscription from the old object
 * to the new one, sets the radio buttons and binds the editors two-way to the object and its
 * nested parts. Later IsOrganization changes come back through data_PropertyChanged, which may ask
 * before clearing data and then calls Redraw. Link and button handlers open numbered dictionaries
 * from AppData.Dictionarys with DataSource or its BranchDescription.
 */
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using Sector.Core;
using DevExpress.Xpf.Editors;

namespace Broker.Transit
{
	/// <summary>
    /// Interaction logic for eDeclarant.xaml
	/// </summary>
	public partial class eDeclarant : UserControl
    {

        /// <summary>
        /// Идентификатор для свойства, "привязанного" к данным
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// конструктор
        /// </summary>
        public eDeclarant()
        {
            InitializeComponent();

            // MaxCapacity is read here, before any DataSource is assigned, so it takes its else
            // branch: 120 when IsTransitionPeriodDateDT2 is true, otherwise 50. Nothing in this
            // class sets these limits again once DataSource arrives.
            this.eKrName.MaxLength = MaxCapacity;
            this.eNameOb.MaxLength = MaxCapacity;

            // These settings apply regardless of the data: the first ITN editor hides its RNN
            // field and the address editor's index field is disabled.
            eITN1.eRNN.Visibility = Visibility.Collapsed;
            eAddress.eIndex.IsEnabled = false;

        }

        /// <summary>
        /// Статический конструктор класса eDeclarant
        /// </summary>
        static eDeclarant()
        {
            // WPF calls this callback after a new DataSource value is stored, not when an equal
            // value is set again.
            PropertyMetadata md = new PropertyMetadata(DataSourceChanged);

            // Register the "DataSource" property
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.Declarant), typeof(eDeclarant), md);

        }

        private static eDeclarant fThis;

        /// <summary>
        /// Обработчик события при изменении значения свойства, "привязанного" к данным
        /// </summary>
        /// <param name="sender">Объект, который инициировал событие</param>
        /// <param name="e">Параметр, описывающий аргументы события</param>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // fThis is one static field shared by every eDeclarant; it records the instance that
            // last received a DataSource. The handlers below act on the instance whose data
            // raised the event.
            fThis = sender as eDeclarant;
            if (e.NewValue == null)
            {
                // Null is refused with an exception, so DataSource cannot be cleared once set, and
                // the handlers below rely on it being non-null.
                throw new Exception("eDeclarant.DataSource не может быть null.");
            }

            if (e.NewValue is Declarant)
            {
                eDeclarant item = sender as eDeclarant;
                Declarant source = e.NewValue as Declarant;
                // Unhooking the old object first keeps a replaced Declarant from still driving
                // this control's radio buttons and Redraw.
                if (e.OldValue is Declarant)
                    (e.OldValue as Declarant).PropertyChanged -= new PropertyChangedEventHandler(item.data_PropertyChanged);
                // The radio buttons are set before the new object is subscribed, so any
                // IsOrganization write these setters cause does not reach data_PropertyChanged.
                item.rbOrg.IsChecked = source.IsOrganization;
                item.rbFiz.IsChecked = !source.IsOrganization;
                item.Redraw();
                source.PropertyChanged += new PropertyChangedEventHandler(item.data_PropertyChanged);
                

                // Each binding names its Source explicitly, so the control does not depend on
                // DataContext, and running this callback again replaces the earlier bindings on
                // the same properties.
                Binding bind = new Binding("ContractorIndicator") { Source = source, Mode = BindingMode.TwoWay };
                item.chkContractorIndicator.SetBinding(ToggleButton.IsCheckedProperty, bind);


                bind = new Binding("OrganizationName") { Source = source, Mode = BindingMode.TwoWay };
                item.eOrganizationName.SetBinding(TextEdit.EditValueProperty, bind);
                bind = new Binding("ShortName") { Source = source, Mode = BindingMode.TwoWay };
                item.eKrName.SetBinding(TextEdit.EditValueProperty, bind);
                bind = new Binding("NameLang") { Source = source, Mode = BindingMode.TwoWay };
                item.eLang.SetBinding(TextEdit.EditValueProperty, bind);


                bind = new Binding("Address") { Source = source, Mode = BindingMode.TwoWay };
                item.eAddress.SetBinding(CommonControls.eAddress.DataSourceProperty, bind);

                // The Source is the Address object as it is at this moment, not a path from
                // source. If Declarant.Address is later replaced, eContacts keeps editing the old
                // address's Contacts.
                item.eContacts.SetBinding(CommonControls.Contacts.DataContextProperty, new Binding() 
                                            { Source = source.Address, 
                                                Path = new PropertyPath("Contacts"),
                                                Mode = BindingMode.TwoWay,
                                            });

                
                bind = new Binding("IdentityCard") { Source = source, Mode = BindingMode.TwoWay };
                item.eIdentityCard.SetBinding(CommonControls.eIdentityCard.DataSourceProperty, bind);

                // Both ITN objects get a fill type and a back-reference before binding. The branch
                // ITN gets Декларант_Предст_ФЛ_ЮЛ, and its ParentObject is the declarant itself,
                // not BranchDescription.
                source.ITN.ParentFillType = FillDecl.Декларант_ФЛ_ЮЛ;
                source.ITN.ParentObject = source;
                bind = new Binding("ITN") { Source = source, Mode = BindingMode.TwoWay };
                item.eITN1.SetBinding(CommonControls.eITN.DataSourceProperty, bind);


                bind = new Binding("OrganizationName") { Source = source.BranchDescription, Mode = BindingMode.TwoWay };
                item.eNameOb.SetBinding(TextEdit.EditValueProperty, bind);


                bind = new Binding("Address") { Source = source.BranchDescription, Mode = BindingMode.TwoWay };
                item.eAddressObosob.SetBinding(CommonControls.eAddress.DataSourceProperty, bind);

                source.BranchDescription.ITN.ParentFillType = FillDecl.Декларант_Предст_ФЛ_ЮЛ;
                source.BranchDescription.ITN.ParentObject = source;
                bind = new Binding("ITN") { Source = source.BranchDescription, Mode = BindingMode.TwoWay };
                item.eITN2.SetBinding(CommonControls.eITN.DataSourceProperty, bind);


            }
            else
            {
                // Registration types the property as Declarant, so WPF's own type check on
                // SetValue normally rejects other values before this point.
                throw new Exception("Declarant.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        /// <summary>
        /// Основной источник для данных контрола
        /// </summary>
        [Description("Основной источник данных"), Category("Data"),]
        public BrokerDataClasses.Declarant DataSource
        {
            get
            {
                return this.GetValue(DataSourceProperty) as BrokerDataClasses.Declarant;
            }
            set
            {
                this.SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Gives the maximum text length for the short-name and branch-name editors: 120 during the
        /// transition period, otherwise 50. The TD507 flag decides when the declarant's MainObject
        /// is a transit TD; the DT2 flag decides in all other cases, including a null DataSource.
        /// </summary>
        public int MaxCapacity
        {
            get
            {
                if (DataSource != null && DataSource.MainObject is BrokerDataClasses.Transit.TD)
                {
                    if (AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateTD507)
                        return 120;
                    else
                        return 50;
                }
                else
                {
                    if (AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
                        return 120;
                    else
                        return 50;
                }

            }
        }

        /// <summary>
        /// Returns true with no prompt when nothing would be lost; otherwise the user's answer
        /// decides.
        /// </summary>
        private static bool CanChangeType(Declarant data)
        {
            bool result = true;
            if (HasInternalData(data))
            {
                result = isUserAcceptDelete(data);
            }
            return result;
        }

        /// <summary>
        /// Called after IsOrganization has already changed, so it tests by the new value. Becoming
        /// an organization checks IdentityCard; becoming an individual checks BranchDescription.
        /// </summary>
        private static bool HasInternalData(Declarant data)
        {
            bool result = data.IsOrganization;
            if (result == true)
                return !data.IdentityCard.IsEmpty();
            else
                return !data.BranchDescription.IsEmpty();
        }


        private static bool isUserAcceptDelete(Declarant data)
        {
            bool isOrg = data.IsOrganization;
            string message = "";
            if (isOrg)
            {
                message = "Вы действительно хотите удалить паспортные данные?";
            }
            else
            {
                message = "Вы действительно хотите удалить данные по филиалам?";
            }

            // Only Yes counts as consent. No keeps the data, and the caller then flips the radio
            // buttons back.
            return (MessageBox.Show(message, "Внимание Гр.2", MessageBoxButton.YesNo) == MessageBoxResult.Yes);

        }

        /// <summary>
        /// Matches HasInternalData: the part cleared is chosen from the already changed
        /// IsOrganization value, so it is the part the prompt asked about.
        /// </summary>
        private static void DeleteInternalData(Declarant data)
        {
            bool isOrg = data.IsOrganization;
            if (isOrg)
            {
                data.IdentityCard.Clear();
            }
            else
            {
                data.BranchDescription.Clear();
            }
        }

        /// <summary>
        /// Subscribed to the current Declarant's PropertyChanged and reacts only to IsOrganization.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            eDeclarant fThis = this;
            if (e.PropertyName == "IsOrganization")
            {
                if (CanChangeType(fThis.DataSource))
                {
                    DeleteInternalData(fThis.DataSource);
                    // Unsubscribing around the radio-button updates keeps any IsOrganization write
                    // they cause from re-entering this method. A new delegate removes the old one
                    // because delegates with the same target and method compare equal.
                    fThis.DataSource.PropertyChanged -= new PropertyChangedEventHandler(data_PropertyChanged);
                    fThis.rbOrg.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFiz.IsChecked = !fThis.DataSource.IsOrganization;
                    fThis.DataSource.PropertyChanged += new PropertyChangedEventHandler(data_PropertyChanged);
                    fThis.Redraw();
                }
                else
                {
                    // On refusal nothing is cleared; both buttons are inverted with the handler
                    // detached for the same reason as above.
                    fThis.DataSource.PropertyChanged -= new PropertyChangedEventHandler(data_PropertyChanged);
                    fThis.rbOrg.IsChecked = !fThis.rbOrg.IsChecked;
                    fThis.rbFiz.IsChecked = !fThis.rbFiz.IsChecked;
                    fThis.DataSource.PropertyChanged += new PropertyChangedEventHandler(data_PropertyChanged);
                }
            }
        }

        private void rbOrg_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate button counts as individual. If
            // the value changes and Declarant raises PropertyChanged, data_PropertyChanged runs
            // before the Redraw below.
            DataSource.IsOrganization = rbOrg.IsChecked == true;
            Redraw();
        }

        /// <summary>
        /// Tag must hold a LayerManager; this control's z-index is passed to BackLayer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void Redraw()
        {
            eDeclarant fThis = this;

            // Redraw only ever expands the branch expander when branch data exists and never
            // collapses it, so an expansion the user made is kept.
            if (!fThis.DataSource.BranchDescription.IsEmpty())
                    fThis.expander1.IsExpanded = true;
            
            // The identity-card editor is visible only for individuals.
            if (fThis.DataSource.IsOrganization)
            {
                fThis.eIdentityCard.Visibility = Visibility.Collapsed;
            }
            else
            {
                fThis.eIdentityCard.Visibility = Visibility.Visible;
            }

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
            // The branch fields are reset only when Exec returns true, so a declarant just picked
            // from dictionary 20 starts with an empty branch description.
            if (AppData.Dictionarys.GetDictionary(20).Exec(DataSource))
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
            // Dictionary 21 is loaded with the ID of the dictionary-20 record that matches
            // DataSource. Without such a record, or with an empty list, only a message is shown.
            var rec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;
            if (rec != null)
            {
                var dict = AppData.Dictionarys.GetDictionary(21, 570, rec.ID) as BrokerDataClasses.Spr.sprFilials;
                if (dict.List.Count > 0)
                    dict.Exec(DataSource.BranchDescription);
                else
                    MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
               MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }


        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter passes the sender to Utils.RefreshBinding and then moves focus to the next
            // element, as Tab would.
            if (e.Key == Key.Return)
                if (Keyboard.FocusedElement != null)
                {
                    Utils.RefreshBinding(sender);

                    (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
        }


        private void lKato_Click(object sender, RoutedEventArgs e)
        {
            // Dictionaries 29 and 28 receive the declarant as their target with a null second
            // argument. The lBr handlers below pass BranchDescription instead.
            AppData.Dictionarys.GetDictionary(29).Exec((DataSource)as object, null);
        }

        private void lKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(28).Exec((DataSource)as object, null);
        }

        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(28).Exec((DataSource.BranchDescription) as object, null);
        }

        private void OpenSprav()
        {

            // The dictionary-20 record matching the current declarant, possibly null, is passed to
            // Exec together with the declarant.
            object data = DataSource;

            var rec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(data) as sprParticipantsVEDRec;
            AppData.Dictionarys.GetDictionary(20).Exec(DataSource, rec);
        }

        private void linkBIN_Click(object sender, RoutedEventArgs e)
        {
            // The subscription is removed while the dictionary runs, so IsOrganization changes
            // made meanwhile skip the prompt and radio-button updates in data_PropertyChanged.
            DataSource.PropertyChanged -= new PropertyChangedEventHandler(data_PropertyChanged);
            OpenSprav();
            DataSource.PropertyChanged += new PropertyChangedEventHandler(data_PropertyChanged);
        }

        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(29).Exec((DataSource.BranchDescription) as object, null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

            private void ButtonLang_Click(object sender, RoutedEventArgs e)
        {
            // Dictionary 26 is opened here with no target, while linkLang_Click below passes
            // DataSource.
            AppData.Dictionarys.GetDictionary(26).Exec(null);
        }

            private void eBIN1_PreviewTextInput(object sender, TextCompositionEventArgs e)
            {
                // Only the last character of the composed text is tested; a non-digit there
                // cancels the input, so typing "7" passes and "x" is dropped.
                if (e.Text.Length > 0 && !char.IsDigit(e.Text, e.Text.Length - 1))
                    e.Handled = true;
            }


        private void linkLang_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(26).Exec(DataSource);
        }
    }
}
