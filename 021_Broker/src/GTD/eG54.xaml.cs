/*
 * Edits the filler section of a declaration in WPF, and for G50 the principal section. The
 * constructor notes whether the source is a KDTKTS or KDT document, and SetDS chooses the object
 * to edit from the source's type. SetDS binds the child editors two-way to that object and shows,
 * hides or relabels expanders by section. The DataSource property casts the grid's DataContext to
 * G54, and the handlers read and write through it. The handlers open lookup dictionaries, save the
 * filler to the declarant dictionary and keep the enclosing scroll viewer at its end when the size
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BaseDict;
using BrokerDataClasses;
using CommonControl;
using DevExpress.Xpf.Editors;
using Sector.Core;
using Helper = Broker.Helper;

namespace Broker.GTD
{
	/// <summary>
	/// Interaction logic for eG54.xaml
	/// </summary>
	public partial class eG54 
	{
		private object _dataSource;
		private G5X _type;
		private bool isKdtKts;
        public eG54()
        {
			InitializeComponent();
		}
		public eG54(object dataSource, G5X type)
		{
			// Set before InitializeComponent and read only in EG54_OnLoaded. The parameterless
			// constructor leaves it false and never calls SetDS, so DataContext stays unset.
			isKdtKts = dataSource is BrokerDataClasses.KDTKTS.KDTKTS || dataSource is BrokerDataClasses.KDT.KDT;
			InitializeComponent();
		    SetDS(dataSource, type);

        }

		public G54 DataSource
		{
			// A direct cast, so a null DataContext gives null here.
			get { return (BrokerDataClasses.G54) conatinerGrid.DataContext; }
		}
        private void SetDS(object dataSource, G5X type)
        {
            _dataSource = dataSource;
            _type = type;
            // The three type checks are separate ifs. A source that matches none of them leaves
            // DataContext as it was.
            if (dataSource is BrokerDataClasses.GTD)
                conatinerGrid.DataContext = (dataSource as BrokerDataClasses.GTD).g50_g54;
            if (dataSource is G54)
                conatinerGrid.DataContext = dataSource;
	        if (dataSource is BrokerDataClasses.KTS.KTS2)
		        conatinerGrid.DataContext = (dataSource as BrokerDataClasses.KTS.KTS2).KTSFillerPerson;

            // Each Binding's Source is the object DataSource returns at this moment. These editors
            // stay bound to it even if DataContext is changed later.
            eFillerIdentityCard.SetBinding(Broker.CommonControls.eIdentityCard.DataSourceProperty, new Binding("FillerIdentityCard") { Source = DataSource, Mode = BindingMode.TwoWay });
            EContacts.SetBinding(DataContextProperty, new Binding("Contacts") { Source = DataSource, Mode = BindingMode.TwoWay } );
	        // G50 shows driver, declarer and carrier editors and hides expanders 2 and 5. G54
	        // hides expanders 1, 6, 7 and 8. Any other value leaves every expander visible and the
	        // title as set in XAML.
	        switch (type)
	        {
		        case G5X.G50:
			        Title.Text = "50. Принципал";
			        expander2.Visibility = Visibility.Collapsed;
			        expander3.Header = "Ф.И.О. лица, заполнившего ТД";
			        expander4.Header = "Документы о полномочиях";
			        expander5.Visibility = Visibility.Collapsed;

			        eDriverIdentityCard.SetBinding(Broker.CommonControls.eIdentityCard.DataSourceProperty,
				        new Binding("DriverIdentityCard") {Source = DataSource, Mode = BindingMode.TwoWay});
			        eDeclarer.SetBinding(Broker.CommonControls.eDeclarant.DataSourceProperty,
				        new Binding("Declarer") {Source = DataSource, Mode = BindingMode.TwoWay});
			        eCarrier.SetBinding(Broker.CommonControls.eDeclarant.DataSourceProperty,
				        new Binding("Carrier") {Source = DataSource, Mode = BindingMode.TwoWay});
			        break;
		        case G5X.G54:
			        Title.Text = "54. Сведения о лице, заполнившем декларацию";
			        expander1.Visibility = Visibility.Collapsed;
			        expander6.Visibility = Visibility.Collapsed;
			        expander7.Visibility = Visibility.Collapsed;
			        expander8.Visibility = Visibility.Collapsed;
			        break;
	        }

            // DevExpress editors use NullValue in place of null, so a cleared date in these fields
            // reads as DateTime.MinValue.
            eExecutionDate.NullValue = DateTime.MinValue;
            eExecutionDate2.NullValue = DateTime.MinValue;
            eCustomsRepresCertificateDate.NullValue = DateTime.MinValue;
            eContractRepresDeclDate.NullValue = DateTime.MinValue;
            eAuthoritesDocumentDate.NullValue = DateTime.MinValue;
            eAuthoritesDocumentComplationAuthorityDate.NullValue = DateTime.MinValue;
        }

		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			// Enter works like Tab and moves focus to the next focusable element.
			if (e.Key == Key.Return)
			{
				UIElement f = (UIElement)Keyboard.FocusedElement;
				f.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		/// <summary>
		/// The Tag must hold a LayerManager, which is handed this panel's Z index to step back one
		/// layer.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Dictionary 1 is opened for the document's date, on the driver's registration country
            // code. Focus then returns to that editor.
            DateTime docdate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            AppData.Dictionarys.GetDictionary(1, docdate).Exec(DataSource.DriverRegCountryCode, null);
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eDriverRegCountryCode);
        }

		private void bInstruction_Click(object sender, RoutedEventArgs e)
		{
			Helper.OpenInstruction(DataSource, "g54");
		}

		private void Hyperlink_OpensprVED_OnClick(object sender, RoutedEventArgs e)
		{
			// The participant matching the representative's BIN is looked up before the dialog and
			// passed as the current record. After Exec the lookup is repeated, since the dialog
			// may have changed the entries. The GTD's delegates are reloaded and its
			// CustomsDelegateID is set only when MainObject is a GTD and a match exists.
			var newRec = (AppData.Dictionarys.GetDictionary(BrokerDataClasses.Spr.DictionaryNames.sprParticipantsVED) as BrokerDataClasses.Spr.sprParticipantsVED)?.GetParticipantByBIN(DataSource.CustomsRepresCertificateITN.BIN);
			var dict = AppData.Dictionarys.GetDictionary(BrokerDataClasses.Spr.DictionaryNames.sprParticipantsVED) as BrokerDataClasses.Spr.sprParticipantsVED;
			if (dict != null)
			{
				dict.EndRussian();
				dict.Exec(DataSource, newRec);
				newRec = (AppData.Dictionarys.GetDictionary(BrokerDataClasses.Spr.DictionaryNames.sprParticipantsVED) as BrokerDataClasses.Spr.sprParticipantsVED)?.GetParticipantByBIN(DataSource.CustomsRepresCertificateITN.BIN);
				var gtd = DataSource.MainObject as BrokerDataClasses.GTD;
				if (gtd != null && newRec != null)
				{
					gtd.ReloadCustomsDelegates();
					gtd.CustomsDelegateID = newRec.ID;
				}
			}
		}

		private void  EG54_OnLoaded(object sender, RoutedEventArgs e)
		{

			ExecutiondateTextBlock.Text = isKdtKts ? "Дата составления КДТ" : "Дата составления ДТ";
			StackPanel_Seclabel_DTinKDT.Visibility = isKdtKts ? Visibility.Visible : Visibility.Hidden;

            // Loaded can fire more than once. Removing the handler before adding it keeps it
            // attached exactly once.
            SizeChanged -= eG54_SizeChanged;
            SizeChanged += eG54_SizeChanged;
        }

        private void eG54_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            var myScroll = GetScrollViewer(element);
            if (myScroll != null)
                myScroll.ScrollToEnd();
        }

	    

        /// <summary>
        /// Follows the logical Parent chain upward and returns the nearest ScrollViewer, or null at
        /// the root.
        /// </summary>
        private ScrollViewer GetScrollViewer(FrameworkElement element)
        {
            while (element != null)
            {
                if (element is ScrollViewer)
                    return (ScrollViewer)element;
                element = element.Parent as FrameworkElement;
            }
            return null;
        }

        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            // Copies the application's current protected label code into PrevProtectedLabelCode.
            if (DataSource != null)
                DataSource.PrevProtectedLabelCode = AppData.Properties.ProtectedLabelProperty.ProtectedLabelCode;
        }

		private void DeclarantSprSelect_HLClick(object sender, RoutedEventArgs e)
		{
			AppData.Dictionarys.GetDictionary(BrokerDataClasses.Spr.DictionaryNames.sprDeclarantG54).Exec(DataSource, null);
		}

		private void bAddDeclarantToSpr_Click(object sender, RoutedEventArgs e)
		{
			// Builds a candidate record from the filler's name and post. A match found by Find
			// only triggers a message.
			BrokerDataClasses.Spr.sprDeclarantG54 dict = (BrokerDataClasses.Spr.sprDeclarantG54)AppData.Dictionarys.GetDictionary(BrokerDataClasses.Spr.DictionaryNames.sprDeclarantG54);
			BrokerDataClasses.Spr.sprDeclarantG54Rec rec = new BrokerDataClasses.Spr.sprDeclarantG54Rec();
            rec.Name=DataSource.FillerName;
            rec.SecondName = DataSource.FillerMiddleName;
            rec.SurName = DataSource.FillerSurname;
            rec.Post = DataSource.FillerPost;
			if (dict.Find(rec))
				MessageBox.Show("В справонике уже есть такой декларант");
			else
			{
                // A new record's Contacts and FillerIdentityCard may be null, so they are created
                // before the form's values are copied into them with Assign.
                if (rec.Contacts == null)
                    rec.Contacts = new BrokerDataClasses.ContactsClass(null);
                rec.Contacts.Assign(DataSource.Contacts);
				if (rec.FillerIdentityCard == null)
					rec.FillerIdentityCard = new BrokerDataClasses.IdentityCard(null);
                rec.FillerIdentityCard.Assign(DataSource.FillerIdentityCard);
                // The record goes into both OriginalList and List before Save, so it appears in
                // the dictionary without a reload.
                dict.OriginalList.Add(rec);
                dict.List.Add(rec);
				rec.Save();
			}
		}
    }
}
