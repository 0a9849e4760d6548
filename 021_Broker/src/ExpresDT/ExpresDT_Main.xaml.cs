/*
 * Edits an express customs declaration held in the DataSource dependency property. Assigning
 * DataSource runs DataSourceChanged, which binds every editor to a field of the new object or of
 * its nested parts: declarant, carrier, their addresses and identity cards, and the G54 block.
 * Radio-button handlers write the organization/individual choice back to the model. KeyUp moves
 * focus on Enter and, on F2, sends the editor to OpenGraf, which calls the same handlers as the
 * hyperlinks. Those handlers get a dictionary by numeric id from AppData.Dictionarys, some with
 * the document date, and run it against a sub-object of DataSource, so DataSource must be set
 * before any of them fire.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Printing;
using CommonControl;
using DevExpress.Xpf.Core;
using BrokerDataClasses;
using System.Windows.Media;

namespace Broker.ExpresDT
{
	public partial class ExpresDT_Main : UserControl
	{
		protected LayerManager fLayerManager;
		public LayerManager LayerManager { get { return fLayerManager; } set { fLayerManager = value; } }
		/// <summary>
		/// Optional host scroll viewer; ScrollToEnd checks it for null, so the control also works
		/// when no viewer is assigned.
		/// </summary>
		public ScrollViewer Scroll { get; set; }
		public ExpresDT_Main()
		{
			InitializeComponent();

			// Declares DateTime.MinValue as the null value of both identity-card date editors, so
			// a MinValue date in the model is treated as an empty date rather than shown as year
			// 0001.
			eDeclarantDocDate.NullValue = DateTime.MinValue;
			eCarrierDocDate.NullValue = DateTime.MinValue;

			DevExpress.Xpf.Editors.Settings.DateEditSettings settings = new DevExpress.Xpf.Editors.Settings.DateEditSettings();
			settings.NullValue = DateTime.MinValue;
		}

		/// <summary>
		/// The change callback is the only place the editors get bound, so a form is blank until
		/// this property is assigned.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.ExpresDT.ExpresDT), typeof(ExpresDT_Main), new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));
		public BrokerDataClasses.ExpresDT.ExpresDT DataSource
		{
			get { return GetValue(DataSourceProperty) as BrokerDataClasses.ExpresDT.ExpresDT; }
			set { SetValue(DataSourceProperty, value); }
		}
		/// <summary>
		/// Every binding gets an explicit Source, the instance current at this moment, instead of
		/// relying on DataContext. If the model later replaces a nested object such as
		/// Declarant.Address with a new instance, the editors stay on the old one until DataSource
		/// is assigned again. source and every nested object used below are dereferenced directly,
		/// so all must be non-null.
		/// </summary>
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ExpresDT_Main rec = (ExpresDT_Main)sender;
			BrokerDataClasses.ExpresDT.ExpresDT source = (BrokerDataClasses.ExpresDT.ExpresDT)e.NewValue;
			
			Binding binding;
			
			binding = new Binding("NumID");
			binding.Source = source;
			// The declaration number is only displayed; OneWay keeps the TextBlock from writing
			// anything back.
			binding.Mode = BindingMode.OneWay;
			rec.txtNumID.SetBinding(TextBlock.TextProperty, binding);

			binding = new Binding("CreateDate");
			binding.Source = source;
			rec.DateEdit_DTDate.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, binding);

			binding = new Binding("Ga");
			binding.Source = source;
			rec.TextEdit_GA.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

			binding = new Binding("DTEG");
			binding.Source = source;
			rec.TextEdit_DTEG.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

			binding = new Binding("Osobenost");
			binding.Source = source;
			rec.ComboBoxEdit_osobenost.SetBinding(DevExpress.Xpf.Editors.ComboBoxEdit.EditValueProperty, binding);

			binding = new Binding("DocPredshest");
			binding.Source = source;
			rec.TextEdit_docpredsh.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

			// Same pattern as the surrounding bindings, written as an object initializer.
			rec.TextEdit_procedure.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("Procedure") { Source=source });

			binding = new Binding("ObshNaklabnaya");
			binding.Source = source;
			rec.TextEdit_ObshNakladnaya.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

			binding = new Binding("TotalPageNumber");
			binding.Source = source;
			rec.ePagesNumber.SetBinding(CommonControl.NumericEdit.EditValueProperty, binding);

			// The radio buttons are set by code, not bound. Checking one can raise the Checked
			// handlers below, which re-read rbDeclarantOrganization and write the same value back.
			// Example: IsOrganization false makes rbDeclarantFiz checked, its handler reads
			// rbDeclarantOrganization as false and stores false, leaving the model unchanged.
			if (source.Declarant.IsOrganization)
			{
				rec.rbDeclarantOrganization.IsChecked = true;
				rec.rbDeclarantFiz.IsChecked = false;
			}
			else
			{
				rec.rbDeclarantOrganization.IsChecked = false;
				rec.rbDeclarantFiz.IsChecked = true;
			}

			binding = new Binding("OrganizationName");
			binding.Source = source.Declarant;
			rec.eDeclarantOrganizationName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("BIN");
			binding.Source = source.Declarant;
			rec.eDeclarantBIN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

			// Code and Name both bind to the same Country instance. The country lookup fills that
			// instance through Exec, and both editors update from it.
			binding = new Binding("Code");
			binding.Source = source.Declarant.Address.Country;
			rec.eDeclarantCountryCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

			binding = new Binding("Code");
			binding.Source = source.Declarant.IdentityCard.Country;
			// Country of the declarant's identity card, separate from the address country;
			// linkDeclarantCountry_2_Code_Click fills it.
			rec.Sender_docs_countrycode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);



			binding = new Binding("Name");
			binding.Source = source.Declarant.Address.Country;
			rec.eDeclarantCountryName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("Region");
			binding.Source = source.Declarant.Address;
			rec.eDeclarantObl.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("City");
			binding.Source = source.Declarant.Address;
			rec.eDeclarantNPunkt.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("StreetHouse");
			binding.Source = source.Declarant.Address;
			rec.eDeclarantStreetHouse.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			// The contacts editor receives the Contacts object as its DataContext. TwoWay means a
			// new DataContext set from inside that editor is written back to Address.Contacts.
			rec.EContactsDeclarant.SetBinding(FrameworkElement.DataContextProperty, new Binding("Contacts") { Source = source.Declarant.Address, Mode = BindingMode.TwoWay });

			// Pressing F2 in this combo box routes through OpenGraf to
			// linkDeclarantDocumentCode_Click.
			rec.eDeclarantDocCode.SetBinding(DevExpress.Xpf.Editors.ComboBoxEdit.EditValueProperty, new Binding("IdentityCardType") { Source = source.Declarant.IdentityCard });
			binding = new Binding("IdentityCardName");
			binding.Source = source.Declarant.IdentityCard;
			rec.eDeclarantDocName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("IdentityCardNumber");
			binding.Source = source.Declarant.IdentityCard;
			rec.eDeclarantDocNumber.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("IdentityCardSeries");
			binding.Source = source.Declarant.IdentityCard;
			rec.eDeclarantDocSeries.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("IdentityCardDate");
			binding.Source = source.Declarant.IdentityCard;
			// This editor uses the MinValue null value set in the constructor.
			rec.eDeclarantDocDate.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

			// The carrier section repeats the declarant section field for field, with its own
			// radio buttons and editors.
			if (source.Carrier.IsOrganization)
			{
				rec.rbCarrierOrganization.IsChecked = true;
				rec.rbCarrierFiz.IsChecked = false;
			}
			else
			{
				rec.rbCarrierOrganization.IsChecked = false;
				rec.rbCarrierFiz.IsChecked = true;
			}

			binding = new Binding("OrganizationName");
			binding.Source = source.Carrier;
			rec.eCarrierOrganizationName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("BIN");
			binding.Source = source.Carrier;
			rec.eCarrierBIN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

			binding = new Binding("Code");
			binding.Source = source.Carrier.Address.Country;
			rec.eCarrierCountryCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("Name");
			binding.Source = source.Carrier.Address.Country;
			rec.eCarrierCountryName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("Region");
			binding.Source = source.Carrier.Address;
			rec.eCarrierObl.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("City");
			binding.Source = source.Carrier.Address;
			rec.eCarrierNPunkt.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("StreetHouse");
			binding.Source = source.Carrier.Address;
			rec.eCarrierStreetHouse.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			rec.EContactsCarier.SetBinding(FrameworkElement.DataContextProperty, new Binding("Contacts") { Source = source.Carrier.Address, Mode = BindingMode.TwoWay });

			rec.eCarrierDocCode.SetBinding(DevExpress.Xpf.Editors.ComboBoxEdit.EditValueProperty, new Binding("IdentityCardType") { Source = source.Carrier.IdentityCard });

			binding = new Binding("Code");
			binding.Source = source.Carrier.IdentityCard.Country;
			// Country of the carrier's identity card, filled by linkCarrierCountry_2_Code.
			rec.Resiver_docs_countrycode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

			binding = new Binding("IdentityCardName");
			binding.Source = source.Carrier.IdentityCard;
			rec.eCarrierDocName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("IdentityCardNumber");
			binding.Source = source.Carrier.IdentityCard;
			rec.eCarrierDocNumber.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("IdentityCardSeries");
			binding.Source = source.Carrier.IdentityCard;
			rec.eCarrierDocSeries.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);
			binding = new Binding("IdentityCardDate");
			binding.Source = source.Carrier.IdentityCard;
			rec.eCarrierDocDate.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, binding);

			// The G54 block is bound through DataContext, not field by field. Controls inside
			// Border_g54 resolve relative paths against G54, and the filler identity-card canvas
			// gets G54.FillerIdentityCard as its context.
			rec.Border_g54.DataContext = source.G54;
			binding = new Binding("FillerIdentityCard");
			binding.Source = source.G54;
			rec.Canvas_g54_fillerIC.SetBinding(FrameworkElement.DataContextProperty, binding);
			
		}

		/// <summary>
		/// Both radio handlers of a pair derive the value from the organization button. Whichever
		/// button fires, IsOrganization becomes true exactly when the organization button is
		/// checked.
		/// </summary>
		private void rbDeclarantOrganization_Checked(object sender, RoutedEventArgs e)
		{
			DataSource.Declarant.IsOrganization = rbDeclarantOrganization.IsChecked == true;
		}

		private void rbDeclarantFiz_Checked(object sender, RoutedEventArgs e)
		{
			DataSource.Declarant.IsOrganization = rbDeclarantOrganization.IsChecked == true;

		}

		private void rbCarrierOrganization_Checked(object sender, RoutedEventArgs e)
		{
			DataSource.Carrier.IsOrganization = rbCarrierOrganization.IsChecked == true;
		}

		private void rbCarrierFiz_Checked(object sender, RoutedEventArgs e)
		{
			DataSource.Carrier.IsOrganization = rbCarrierOrganization.IsChecked == true;
		}

		/// <summary>
		/// Enter moves focus to the next element in tab order, starting from OriginalSource, which
		/// is the element that actually had focus and may lie inside an editor. The key is then
		/// marked handled and processing stops. F2 passes sender, the element that owns this
		/// handler, so OpenGraf can tell which editor asked.
		/// </summary>
		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
				((UIElement)e.OriginalSource).MoveFocus(tRequest);
				e.Handled = true;
				return;
			}
			if (e.Key == Key.F2)
			{
				OpenGraf(sender);
			}
		}
		/// <summary>
		/// Открыть справочник
		/// </summary>
		private void OpenGraf(object sender)
		{
			// Matches sender by reference against named editors. The code and name editors of a
			// country open the same lookup, and any other sender does nothing. Null arguments are
			// passed because the called handlers never read them.
			if (sender == eDeclarantCountryCode)
			{
				linkDeclarantCountryCode_Click(null, null);
				return;
			}
			if (sender == eDeclarantCountryName)
			{
				linkDeclarantCountryCode_Click(null, null);
				return;
			}
			if (sender == eDeclarantDocCode)
			{
				linkDeclarantDocumentCode_Click(null, null);
				return;
			}
			if (sender == eCarrierCountryCode)
			{
				linkCarrierCountryCode_Click(null, null);
				return;
			}
			if (sender == eCarrierCountryName)
			{
				linkCarrierCountryCode_Click(null, null);
				return;
			}
			if (sender == eCarrierDocCode)
			{
				linkCarrierDocCode_Click(null, null);
				return;
			}
		}
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{

		}
		
		private void linkDeclarantBIN_Click(object sender, RoutedEventArgs e)
		{
			// Hands the Declarant instance itself to Exec. The editors are bound to that same
			// instance, so any change Exec makes shows on the form.
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(DataSource.Declarant, null);
		}

		private void linkDeclarantCountryCode_Click(object sender, RoutedEventArgs e)
		{
			// The document date is passed to GetDictionary for this lookup. Handlers that call the
			// one-argument overload open their dictionary without a date.
			DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, DocDate).Exec(DataSource.Declarant.Address.Country, null);
		}

		private void linkDeclarantDocumentCode_Click(object sender, RoutedEventArgs e)
		{
			AppData.Dictionarys.GetDictionary(23).Exec(DataSource.Declarant.IdentityCard, null);
		}

		private void linkCarrierCountryCode_Click(object sender, RoutedEventArgs e)
		{
			DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, DocDate).Exec(DataSource.Carrier.Address.Country, null);
		}

		private void linkCarrierDocCode_Click(object sender, RoutedEventArgs e)
		{
            AppData.Dictionarys.GetDictionary(23).Exec(DataSource.Carrier.IdentityCard, null);
		}

		private void linkFillerG54DocCode_Click(object sender, RoutedEventArgs e)
		{
			DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
			// Same dictionary id as the document-code links, but opened with the document date,
			// and run against the G54 filler's identity card.
			AppData.Dictionarys.GetDictionary(23, DocDate).Exec(DataSource.G54.FillerIdentityCard, null);
		}
		
		private void linkFillerG54SvidetelCode_Click(object sender, RoutedEventArgs e)
		{
			DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
			object rec;
			// ExecAndGetRec returns the chosen record or null. A result of another type than
			// sprDocumentCodeRec is ignored without any message. The record's Code is stored as
			// text in the G54 name property.
			if ((rec = AppData.Dictionarys.GetDictionary(33, DocDate).ExecAndGetRec(null)) != null)
			{
				if (rec is BrokerDataClasses.Spr.sprDocumentCodeRec)
					DataSource.G54.CustomsRepresCertificateName = ((BrokerDataClasses.Spr.sprDocumentCodeRec)rec).Code.ToString();
			}
		}

		private void linkFillerG54Polnomochiya_Code_Click(object sender, RoutedEventArgs e)
		{
			DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
			object rec;
			// Same selection steps as the handler above, but the code goes into
			// AuthoritesDocumentName.
			if ((rec = AppData.Dictionarys.GetDictionary(33, DocDate).ExecAndGetRec(null)) != null)
			{
				if (rec is BrokerDataClasses.Spr.sprDocumentCodeRec)
					DataSource.G54.AuthoritesDocumentName = ((BrokerDataClasses.Spr.sprDocumentCodeRec)rec).Code.ToString();
			}
		}

		/// <summary>
		/// Depth-first recursive search of the visual tree. It returns true when element is parent
		/// itself or any descendant, and false if either argument is null. Example: if parent has
		/// children A and B and element lies under B, the whole subtree of A is searched first,
		/// then B's subtree finds it. Recursion depth equals the tree's depth below parent.
		/// </summary>
		public static bool IsChild(DependencyObject parent, DependencyObject element)
		{
			if (parent != null && element != null)
			{
				if (parent == element) return true;
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                    if (child == element)
						return true;
					else
					{
						var res = IsChild(child, element);
						if (res)
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Does nothing when no scroll viewer was assigned.
		/// </summary>
		private void ScrollToEnd()
		{
			if (Scroll != null)
				Scroll.ScrollToEnd();
		}

		private void linkCarrierBIN_Click(object sender, RoutedEventArgs e)
		{
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(DataSource.Carrier, null);
		}

		private void linkDeclarantCountry_2_Code_Click(object sender, RoutedEventArgs e)
		{
			DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, DocDate).Exec(DataSource.Declarant.IdentityCard.Country, null);
		}
		private void linkCarrierCountry_2_Code(object sender, RoutedEventArgs e)
		{
			DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, DocDate).Exec(DataSource.Carrier.IdentityCard.Country, null);
		}
		private void linkg54Filler_Code(object sender, RoutedEventArgs e)
		{
			DateTime DocDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, DocDate).Exec(DataSource.G54.FillerIdentityCard.Country, null);
		}

		private void Hyperlink_procedure_OnClick(object sender, RoutedEventArgs e)
		{
			// The procedure lookup runs against the whole declaration, not against a nested
			// object.
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(9).Exec(DataSource, null);
		}

		/// <summary>
		/// Выбор декларанта из справочника
		/// </summary>
		private void DeclarantSprSelect_HLClick(object sender, RoutedEventArgs e)
		{
			// Runs dictionary 60 against G54; the same id is cast to sprDeclarantG54 in the
			// handler below.
			AppData.Dictionarys.GetDictionary(60).Exec(DataSource.G54, null);
		}

		/// <summary>
		/// Добавление декларанта в справочник
		/// </summary>
		private void bAddDeclarantToSpr_Click(object sender, RoutedEventArgs e)
		{
			// The cast throws if dictionary 60 returns any other type.
			BrokerDataClasses.Spr.sprDeclarantG54 spr = (BrokerDataClasses.Spr.sprDeclarantG54)AppData.Dictionarys.GetDictionary(60);

			BrokerDataClasses.Spr.sprDeclarantG54Rec rec = new BrokerDataClasses.Spr.sprDeclarantG54Rec();
			// Only the name, middle name, surname and post are filled before Find, so a duplicate
			// is judged on those fields alone. A match shows a message and nothing is added or
			// saved.
			rec.Name = DataSource.G54.FillerName;
			rec.SecondName = DataSource.G54.FillerMiddleName;
			rec.SurName = DataSource.G54.FillerSurname;
			rec.Post = DataSource.G54.FillerPost;
			if (spr.Find(rec))
			{
				MessageBox.Show("В справочнике уже есть такой декларант");
				return;
			}
			// Contacts and identity card are created when absent, then filled via Assign from the
			// G54 values.
			if (rec.Contacts == null)
				rec.Contacts = new ContactsClass(null);
			rec.Contacts.Assign(DataSource.G54.Contacts);
			if (rec.FillerIdentityCard == null)
				rec.FillerIdentityCard = new IdentityCard(null);
			rec.FillerIdentityCard.Assign(DataSource.G54.FillerIdentityCard);

			// The record is added to both OriginalList and List before Save is called.
			spr.OriginalList.Add(rec);
			spr.List.Add(rec);

			rec.Save();
		}

		private void Hyperlink_OpensprVED_OnClick(object sender, RoutedEventArgs e)
		{
			// Finds the participant whose BIN matches G54.CustomsRepresCertificateITN. Unlike the
			// other links, this one passes the found record to Exec as its second argument.
			BrokerDataClasses.Spr.sprParticipantsVEDRec participantsVEDRec = ((BrokerDataClasses.Spr.sprParticipantsVED)(BrokerDataClasses.AppData.Dictionarys.GetDictionary(20))).GetParticipantByBIN(DataSource.G54.CustomsRepresCertificateITN.BIN);

			BrokerDataClasses.Spr.sprParticipantsVED participantsVed = (BrokerDataClasses.Spr.sprParticipantsVED)(AppData.Dictionarys.GetDictionary(20));

			if (participantsVed != null)
			{
				// EndRussian is called on the dictionary before Exec.
				participantsVed.EndRussian();
				participantsVed.Exec(DataSource.G54, participantsVEDRec);
			}

		}
	}
}
