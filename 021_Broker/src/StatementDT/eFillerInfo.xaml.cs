/*
 * Provides a WPF editor for a FillerInfo object, which is passed in through the DataSource
 * dependency property. Each time the property changes, the callback checks the new value and
 * attaches the form to it. The grid gets the object as its DataContext, and the identity-card and
 * contacts sub-controls get their own two-way bindings to the matching sub-objects. The click
 * handlers act on whatever DataSource currently holds, so DataSource must be assigned before they
 * run. They open date-dependent dictionaries, return to the previous layer, or copy the filler
 * into the sprDeclarantG54 dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using BrokerDataClasses;
using Broker.Properties;
using Broker.CommonControls;
using System.Windows.Data;
using Broker.Spr;
using Utils = CommonControl.Utils;
using BrokerDataClasses.StatementDT;
using Sector.Core;
using BrokerDataClasses.Spr;

namespace Broker.StatementDT
{
    public partial class eFillerInfo : UserControl
    {
        /// <summary>
        /// Backing field for DataSource; it is registered in the static constructor together with
        /// the DataSourceChanged callback.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        static eFillerInfo()
        {
            var propmetadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(FillerInfo), typeof(eFillerInfo), propmetadata);
        }

        public eFillerInfo()
        {
            InitializeComponent();
            // The five date editors use DateTime.MinValue as their empty value instead of null.
            eExecutionDate2.NullValue = DateTime.MinValue;
            eCustomsRepresCertificateDate.NullValue = DateTime.MinValue;
            eContractRepresDeclDate.NullValue = DateTime.MinValue;
            eAuthoritesDocumentDate.NullValue = DateTime.MinValue;
            eAuthoritesDocumentComplationAuthorityDate.NullValue = DateTime.MinValue;
            eFillerIdentityCard.ShowCountryCode();
        }

        /// <summary>
        /// Typed wrapper over the dependency property; the getter returns null until a FillerInfo
        /// has been assigned.
        /// </summary>
        public FillerInfo DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as FillerInfo;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Assigning null throws out of SetValue; the unassigned default of null never reaches
            // this callback because it is not a change.
            if (e.NewValue == null)
                throw new Exception("FillerInfo.DataSource не может быть null.");

            eFillerInfo ei = sender as eFillerInfo;
            if (e.NewValue is FillerInfo)
            {
                var a = (FillerInfo)e.NewValue;
                // Controls in conatinerGrid that bind through DataContext now resolve against the
                // new FillerInfo.
                ei.conatinerGrid.DataContext = a;

                // The identity-card control and the contacts control are bound to their
                // sub-objects explicitly, so they follow FillerIdentityCard and Contacts rather
                // than the whole object.
                ei.eFillerIdentityCard.SetBinding(Broker.CommonControls.eIdentityCard.DataSourceProperty, new Binding("FillerIdentityCard") { Source = a, Mode = BindingMode.TwoWay });
                ei.EContacts.SetBinding(FrameworkElement.DataContextProperty, new Binding("Contacts") { Source = a, Mode = BindingMode.TwoWay });

            }
            else
                throw new Exception("FillerInfo.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Pressing Enter moves focus to the next element in tab order, so the form can be filled
        /// from the keyboard.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Tag must hold the LayerManager; it receives this control's Z-index to leave this layer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }
        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(DataSource, "g54");
        }

        private void linkCustomsRepresCertificateCode_Click(object sender, RoutedEventArgs e)
        {
            // The mode is written onto DataSource before Exec receives DataSource; the three link
            // handlers differ only in this mode value.
            DataSource.FillerInfoAssignDocCodeMode = FillerInfoAssignDocCodeMode.CustomsRepresCertificateCode;
            // The dictionary is requested for the date returned by GTDService for this document.
            var DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            AppData.Dictionarys.GetDictionary(EDictionary.SprFillInfDocFillKinds, DocDate).Exec(DataSource, null);
        }

        private void linkContractRepresDeclCode_Click(object sender, RoutedEventArgs e)
        {
            DataSource.FillerInfoAssignDocCodeMode = FillerInfoAssignDocCodeMode.ContractRepresDeclCode;
            var DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            AppData.Dictionarys.GetDictionary(EDictionary.SprFillInfDocFillKinds, DocDate).Exec(DataSource, null);
        }

        private void linkAuthoritesDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            DataSource.FillerInfoAssignDocCodeMode = FillerInfoAssignDocCodeMode.AuthoritesDocumentCode;
            var DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            AppData.Dictionarys.GetDictionary(EDictionary.SprFillInfDocFillKinds, DocDate).Exec(DataSource, null);
        }

        private void DeclarantSprSelect_HLClick(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(EDictionary.sprDeclarantG54).Exec(DataSource, null);
        }

        private void bAddDeclarantToSpr_Click(object sender, RoutedEventArgs e)
        {
            // The candidate record holds only the name parts and post when Find runs, so
            // duplicates are judged before contacts and the identity card are copied.
            var sprG54 = (sprDeclarantG54)AppData.Dictionarys.GetDictionary(EDictionary.sprDeclarantG54);
            var record = new sprDeclarantG54Rec();
            record.Name = DataSource.FillerName;
            record.SecondName = DataSource.FillerMiddleName;
            record.SurName = DataSource.FillerSurname;
            record.Post = DataSource.FillerPost;
            if (sprG54.Find(record))
            {
                // On a duplicate the user is told, and nothing is added or saved.
                MessageBox.Show("В справонике уже есть такой декларант");
                return;
            }
            // Empty Contacts and FillerIdentityCard are created with a null argument so that
            // Assign has a target to copy into.
            if (record.Contacts == null)
                record.Contacts = new ContactsClass(null);
            record.Contacts.Assign(DataSource.Contacts);
            if (record.FillerIdentityCard == null)
                record.FillerIdentityCard = new IdentityCard(null);

            record.FillerIdentityCard.Assign(DataSource.FillerIdentityCard);

            // The record goes into both OriginalList and List before Save is called.
            sprG54.OriginalList.Add(record);
            sprG54.List.Add(record);
            record.Save();
        }
    }
}
