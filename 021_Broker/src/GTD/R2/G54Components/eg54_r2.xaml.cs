/*
 * Edits the filler-person block of a declaration as a WPF user control, in a G50 or G54 form. The
 * constructor picks the object to bind from whichever GTD, G54 or KTS2 value it receives. It then
 * binds identity-card and contact sub-editors to that object and shows or hides expanders
 * according to the G5X value. Hyperlink and button handlers open numbered reference dictionaries,
 * copy the entered filler into the declarant dictionary, or write a chosen customs representative
 * back to the owning GTD. Once loaded, the control scrolls its nearest enclosing ScrollViewer to
 * the end on each resize.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using BrokerDataClasses.Service;
using BrokerDataClasses;
using BaseDict;
using Sector;
using System.Windows.Documents;
using BrokerDataClasses.KTS;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KDT;
using BrokerDataClasses.Spr;
using Broker.CommonControls;
using ClosedXML.Excel;

namespace Broker.GTD.R2.G54Components
{
    using KDT = BrokerDataClasses.KDT.KDT;
    using KDTKTS = BrokerDataClasses.KDTKTS.KDTKTS;

    public partial class eG54_R2 : UserControl
    {
        private object _dataSource = null;
        private G5X _type;
        /// <summary>
        /// True when built from a KDT or KDTKTS object; EG54_OnLoaded uses it to choose the date
        /// caption and the visibility of one panel.
        /// </summary>
        private bool isKdtKts = false;
        /// <summary>
        /// Leaves the grid's DataContext unset, so DataSource and the handlers that read it depend
        /// on SetDS, which only the other constructor calls.
        /// </summary>
        public eG54_R2()
        {
            InitializeComponent();
        }
        public eG54_R2(object dataSource, G5X type)
        {
            // Computed before InitializeComponent and kept for later, since it is read only when
            // the Loaded event fires.
            isKdtKts = dataSource is KDTKTS || dataSource is KDT;
            InitializeComponent();
            SetDS(dataSource, type);
        }
        /// <summary>
        /// Throws InvalidCastException if the DataContext is not a G54 (a KTS2 filler person is one).
        /// </summary>
        public G54 DataSource
        {
            get { return (G54)(conatinerGrid.DataContext); }
        }
        /// <summary>
        /// Chooses the DataContext: a GTD supplies its g50_g54 member, a G54 is used as is, and a
        /// KTS2 supplies its KTSFillerPerson. For any other type the DataContext keeps its previous
        /// value. Each binding below reads DataSource, so it sees the object just chosen.
        /// </summary>
        private void SetDS(object dataSource, G5X type)
        {
            _dataSource = dataSource;
            _type = type;


            if (dataSource is BrokerDataClasses.GTD)
                conatinerGrid.DataContext = ((BrokerDataClasses.GTD)dataSource).g50_g54;

            if (dataSource is G54)
                conatinerGrid.DataContext = dataSource;

            if (dataSource is KTS2)
                conatinerGrid.DataContext = ((KTS2)dataSource).KTSFillerPerson;

            // Two-way bindings let edits in the identity-card and contacts sub-editors flow back
            // into the bound object's FillerIdentityCard and Contacts.
            Binding binding = new Binding("FillerIdentityCard");
            binding.Source = DataSource;
            binding.Mode = BindingMode.TwoWay;
            this.eFillerIdentityCard.SetBinding(eIdentityCard.DataSourceProperty, binding);

            this.EContacts.SetBinding(FrameworkElement.DataContextProperty, new Binding("Contacts") { Source = DataSource, Mode = BindingMode.TwoWay });

            // For G50 the driver, declarer and carrier editors are bound and two expanders are
            // hidden; for G54 four other expanders are hidden and those editors stay unbound. Any
            // other G5X value changes neither the title nor any visibility.
            switch (type)
            {
                case G5X.G50:
                    Title.Text = "50. Принципал";
                    expander2.Visibility = Visibility.Collapsed;
                    expander3.Header = "Ф.И.О. лица, заполнившего ТД";
                    expander4.Header = "Документы о полномочиях";
                    expander5.Visibility = Visibility.Collapsed;

                    binding = new Binding("DriverIdentityCard");
                    binding.Source = DataSource;
                    binding.Mode = BindingMode.TwoWay;
                    this.eDriverIdentityCard.SetBinding(eIdentityCard.DataSourceProperty, binding);

                    binding = new Binding("Declarer");
                    binding.Source = DataSource;
                    binding.Mode = BindingMode.TwoWay;
                    this.eDeclarer.SetBinding(eDeclarant.DataSourceProperty, binding);

                    binding = new Binding("Carrier");
                    binding.Source = DataSource;
                    binding.Mode = BindingMode.TwoWay;
                    this.eCarrier.SetBinding(eDeclarant.DataSourceProperty, binding);
                    break;
                case G5X.G54:
                    Title.Text = "54. Сведения о лице, заполнившем декларацию";
                    expander1.Visibility = Visibility.Collapsed;
                    expander6.Visibility = Visibility.Collapsed;
                    expander7.Visibility = Visibility.Collapsed;
                    expander8.Visibility = Visibility.Collapsed;
                    break;
            }
            // These date editors treat DateTime.MinValue as their null value.
            eExecutionDate.NullValue = DateTime.MinValue;
            eExecutionDate2.NullValue = DateTime.MinValue;
            eCustomsRepresCertificateDate.NullValue = DateTime.MinValue;
            eContractRepresDeclDate.NullValue = DateTime.MinValue;
            eAuthoritesDocumentDate.NullValue = DateTime.MinValue;
            eAuthoritesDocumentComplationAuthorityDate.NullValue = DateTime.MinValue;
        }
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the next element, as Tab would.
            if (e.Key == Key.Enter)
            {
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Expects Tag to hold a LayerManager and passes this control's own Z-index to its
        /// BackLayer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Dictionary 1 is requested for the document date that GTDService derives from the
            // bound object; focus then returns to the driver registration country box.
            DateTime date = GTDService.GetDocumentDate(DataSource);

            AppData.Dictionarys.GetDictionary(1, date).Exec(DataSource.DriverRegCountryCode, null);
            System.Windows.Input.FocusManager.SetFocusedElement(
                System.Windows.Input.FocusManager.GetFocusScope(this),
                eDriverRegCountryCode);
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(DataSource, "g54");
        }

        private void Hyperlink_OpensprVED_OnClick(object sender, RoutedEventArgs e)
        {
            // The participant found before the dialog opens is passed to Exec as the current
            // choice. It is looked up again afterwards because the BIN can change while the
            // dictionary is open.
            var participant = ((sprParticipantsVED)AppData.Dictionarys.GetDictionary(20)).GetParticipantByBIN(DataSource.CustomsRepresCertificateITN.BIN);

            var spr = AppData.Dictionarys.GetDictionary(20) as sprParticipantsVED;
            if (spr != null)
            {
                spr.EndRussian();
                spr.Exec(this.DataSource, participant);

                participant = ((sprParticipantsVED)AppData.Dictionarys.GetDictionary(20)).GetParticipantByBIN(DataSource.CustomsRepresCertificateITN.BIN);

                var gtd = DataSource.MainObject as BrokerDataClasses.GTD;
                // Customs delegates are reloaded and the participant's ID selected only when the
                // bound object's MainObject is a GTD and the BIN matches a participant.
                if (gtd != null && participant != null)
                {
                    gtd.ReloadCustomsDelegates();
                    gtd.CustomsDelegateID = participant.ID;
                }
            }
        }

        private void EG54_OnLoaded(object sender, RoutedEventArgs e)
        {
            ExecutiondateTextBlock.Text = this.isKdtKts ? "Дата составления КДТ" : "Дата составления ДТ";
            StackPanel_Seclabel_DTinKDT.Visibility = this.isKdtKts ? Visibility.Visible : Visibility.Hidden;

            // Removing the handler before adding it keeps a single subscription when Loaded fires
            // more than once.
            this.SizeChanged -= eG54_SizeChanged;
            this.SizeChanged += eG54_SizeChanged;
        }

        void eG54_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var element = sender as FrameworkElement;
            var scroll = GetScrollViewer(element);
            if (scroll != null)
            {
                scroll.ScrollToEnd();
            }
        }

        /// <summary>
        /// Starts with the element itself and follows the logical Parent chain, not the visual
        /// tree. It returns the first ScrollViewer found, or null on reaching the root.
        /// </summary>
        ScrollViewer GetScrollViewer(FrameworkElement element)
        {
            while (element != null)
            {
                if (element is ScrollViewer) return (ScrollViewer)element;
                element = element.Parent as FrameworkElement;
            }
            return null;
        }

        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            if (this.DataSource != null)
            {
                // Stores the application's current protected label code as the previous one on the
                // bound object.
                this.DataSource.PrevProtectedLabelCode = AppData.Properties.ProtectedLabelProperty.ProtectedLabelCode;
            }
        }

        private void DeclarantSprSelect_HLClick(object sender, RoutedEventArgs e)
        {
            var dict = AppData.Dictionarys.GetDictionary(60);

            // Dictionary 60 receives the bound object as its target.
            dict.Exec(this.DataSource, null);
        }

        /// <summary>
        /// Copies the filler's name parts, post and IIN into a new declarant record and stops with
        /// a message if Find reports an equal one. Contacts and identity card are created when
        /// missing and filled through Assign. The record then goes into both OriginalList and List
        /// before Save is called.
        /// </summary>
        private void bAddDeclarantToSpr_Click(object sender, RoutedEventArgs e)
        {
            var dict = AppData.Dictionarys.GetDictionary(60) as sprDeclarantG54;
            var newItem = new sprDeclarantG54Rec();
            newItem.Name = this.DataSource.FillerName;
            newItem.SecondName = this.DataSource.FillerMiddleName;
            newItem.SurName = this.DataSource.FillerSurname;
            newItem.Post = this.DataSource.FillerPost;
            newItem.IIN = this.DataSource.IIN;
            if (dict.Find(newItem))
            {
                MessageBox.Show("В справонике уже есть такой декларант");
                return;
            }
            if (newItem.Contacts == null)
                newItem.Contacts = new ContactsClass(null);
            newItem.Contacts.Assign(DataSource.Contacts);

            if (newItem.FillerIdentityCard == null)
                newItem.FillerIdentityCard = new IdentityCard(null);

            newItem.FillerIdentityCard.Assign(DataSource.FillerIdentityCard);

            dict.OriginalList.Add(newItem);
            dict.List.Add(newItem);
            newItem.Save();
        }
    }
}
