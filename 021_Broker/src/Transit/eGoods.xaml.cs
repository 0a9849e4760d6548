/*
 * A WPF user control that edits one goods entry. Setting DataSource to a TDGoody runs
 * DataSourceChanged, which binds each editor to that goody or its sub-objects, chooses enabled or
 * disabled styles by the regime direction, and subscribes to change events on the main TD object.
 * Later changes to the TD Autocalc flag, or to the global TDVisible34And37 setting, restyle the
 * affected editors through SetAutocalc and Refresh34_37. Focus, Enter and F2 handlers open nested
 * layers (eG31, eG40, eG44) through the shared LayerManager, or dictionary windows looked up by
 * the document date. The part-number combo is refilled on an idle dispatcher pass, with its change
 * handler detached while its values are reset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using RepoLibrary;
using CommonControl;
using BrokerDataClasses.Transit;
using Broker.Report;
using Broker.SprDlg;

namespace Broker.Transit
{
	/// <summary>
	/// Interaction logic for eGoods.xaml
	/// </summary>
	public partial class eGoods : UserControl
	{
		/// <summary>
		/// Registered in the static constructor with DataSourceChanged as its callback, so
		/// assigning a new TDGoody rebuilds all the bindings below.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty;
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// A null value throws, so once the control is bound it can never be cleared.
			if (e.NewValue == null)
				throw new Exception("eGoods.DataSource не может быть null.");

			if (e.NewValue is TDGoody)
			{
				eGoods egg = (eGoods)sender;
				TDGoody TD = e.NewValue as TDGoody;

				BrokerDataClasses.Transit.TD TDD = TD.MainObject as BrokerDataClasses.Transit.TD;

				PrintTemplate report = BrokerDataClasses.AppData.Report.GetTemplate(TemplateType.TransitTD);

				// Removing the handler before adding it keeps a single subscription when the same
				// TD is assigned again, so td_PropertyChanged does not run twice for one change.
				TDD.PropertyChanged -= new PropertyChangedEventHandler(egg.td_PropertyChanged);
				TDD.PropertyChanged += new PropertyChangedEventHandler(egg.td_PropertyChanged);

				// Hidden rather than Collapsed keeps the layout space reserved, so the surrounding
				// elements do not shift when switching between modes.
				if (TDD.IsMDP())
				{
					egg.txtPartNumTitle.Visibility = Visibility.Visible;
					egg.Mdp_partnum.Visibility = Visibility.Visible;
				}
				else
				{
					egg.txtPartNumTitle.Visibility = Visibility.Hidden;
					egg.Mdp_partnum.Visibility = Visibility.Hidden;
				}

				//1
				Binding g31Binding = new Binding("StringValue");
				g31Binding.Source = TD.g31;
				g31Binding.Mode = BindingMode.TwoWay;

				// The HLTextBox editors g31, g40 and g44 each get the TransitTD print template, a
				// component name and appended text; g31 and g44 share ADDED_TEXT, while g40 has
				// its own.
				egg.g31.PrintTemplate = report;
				egg.g31.ComponentName = "IG31";
				egg.g31.AddedText = ADDED_TEXT;

				egg.g31.SetBinding(HLTextBox.TextProperty, g31Binding);
				//2

				Binding g32Binding = new Binding("GoodyNum");
				g32Binding.Source = TD;
				// OneWay: the goods number is shown, but nothing typed into g32 is written back.
				g32Binding.Mode = BindingMode.OneWay;
				egg.g32.SetBinding(TextEdit.EditValueProperty, g32Binding);

				//3

				if (TDD.Regime.Direction == Direction.export)
				{
					// For export the field only gets a disabled style; the TwoWay binding below is
					// still applied.
					egg.g33_1.Style = (Style)egg.FindResource("GTDTextEditDisable");
				}

				Binding g33Binding = new Binding("g33_1");
				g33Binding.Source = TD;
				g33Binding.Mode = BindingMode.TwoWay;
				egg.g33_1.SetBinding(TextEdit.EditValueProperty, g33Binding);

				Binding cb33Binding = new Binding("RestrictionSign_sum");
				cb33Binding.Source = TD;
				cb33Binding.Mode = BindingMode.OneWay;
				egg.CB_g33_2_2.SetBinding(TextEdit.EditValueProperty, cb33Binding);


				//5
				Binding g34Binding = new Binding("G34Code");
				g34Binding.Source = TD;
				g34Binding.Mode = BindingMode.TwoWay;
				egg.g34.SetBinding(TextEdit.EditValueProperty, g34Binding);

				// The actual work is deferred to an idle dispatcher pass, so the part combo is
				// filled after this callback and the remaining bindings have finished.
				egg.RebindMdpNumPart();
				//6

				Binding g35Binding = new Binding("g35");
				g35Binding.Source = TD;
				g35Binding.Mode = BindingMode.TwoWay;
				egg.g35.SetBinding(NumericEdit.EditValueProperty, g35Binding);

				//7
				Binding g37_1Binding = new Binding("G37_1");
				g37_1Binding.Source = TD.g37;
				g37_1Binding.Mode = BindingMode.TwoWay;
				egg.g37_1.SetBinding(TextEdit.EditValueProperty, g37_1Binding);

				Binding g37_2Binding = new Binding("G37_2");
				g37_2Binding.Source = TD.g37;
				g37_2Binding.Mode = BindingMode.TwoWay;
				egg.g37_2.SetBinding(TextEdit.EditValueProperty, g37_2Binding);

				Binding g37_3Binding = new Binding("G37_3");
				g37_3Binding.Source = TD.g37;
				g37_3Binding.Mode = BindingMode.TwoWay;
				egg.g37_3.SetBinding(TextEdit.EditValueProperty, g37_3Binding);

				Binding g40Binding = new Binding("StringValue");
				g40Binding.Source = TD.g40;
				g40Binding.Mode = BindingMode.OneWay;

				egg.g40.PrintTemplate = report;
				egg.g40.ComponentName = "IG40";
				egg.g40.AddedText = "СМ. ДОПОЛНЕНИЕ";

				egg.g40.SetBinding(HLTextBox.TextProperty, g40Binding);


				// g41_2 is bound to TD.g41.CountValue only outside export; for export it only gets
				// the disabled style.
				if (TDD.Regime.Direction == Direction.export)
				{
					egg.g41_2.Style = (Style)egg.FindResource("NumericEditDisable");
				}
				else
				{
					Binding g41_1Binding = new Binding("CountValue");
					g41_1Binding.Source = TD.g41;
					g41_1Binding.Mode = BindingMode.TwoWay;
					egg.g41_2.SetBinding(NumericEdit.EditValueProperty, g41_1Binding);
				}

				// Export disables both g42 editors and sets a fixed format on g42_2. The currency
				// code g42_1 is bound only for other directions, while the g42_2 amount binding
				// applies in every case.
				if (TDD.Regime.Direction == Direction.export)
				{
					egg.g42_1.Style = (Style)egg.FindResource("GTDTextEditDisable");
					egg.g42_2.Style = (Style)egg.FindResource("NumericEditDisable");

					egg.g42_2.FormatValue = "000";
				}
				else
				{
					Binding g42_1Binding = new Binding("Code");
					g42_1Binding.Source = TD.g42.Currency;
					g42_1Binding.Mode = BindingMode.TwoWay;
					egg.g42_1.SetBinding(TextEdit.EditValueProperty, g42_1Binding);
				}
				Binding g42_2Binding = new Binding("Count");
				g42_2Binding.Source = TD.g42;
				g42_2Binding.Mode = BindingMode.TwoWay;
				egg.g42_2.SetBinding(NumericEdit.EditValueProperty, g42_2Binding);

				Binding g44Binding = new Binding("StringValue");
				g44Binding.Source = TD.g44;
				g44Binding.Mode = BindingMode.TwoWay;

				egg.g44.PrintTemplate = report;
				egg.g44.ComponentName = "IG44R1";
				egg.g44.AddedText = ADDED_TEXT;

				egg.g44.SetBinding(HLTextBox.TextProperty, g44Binding);

				// g44di binds to the same TD.g41.Name object that linkDI_Click passes to the
				// Packing dictionary.
				Binding g44diBinding = new Binding("Code");
				g44diBinding.Source = TD.g41.Name;
				g44diBinding.Mode = BindingMode.TwoWay;
				egg.g44di.SetBinding(TextEdit.EditValueProperty, g44diBinding);

				// SetAutocalc decides g42_1's style again from the Autocalc flag and the
				// direction. Refresh34_37 then applies the visibility setting to g34 and
				// g37_1..g37_3 and raises change notifications for their values.
				egg.SetAutocalc(TDD.Autocalc);
				egg.Refresh34_37();
			}
		}

		void td_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the Autocalc property on the current DataSource's TD is handled; all other
			// property names are ignored.
			if (e.PropertyName == "Autocalc" && DataSource != null)
			{
				if (DataSource.MainObject is TD)
				{
					TD td = (TD)DataSource.MainObject;
					SetAutocalc(td.Autocalc);
				}
			}
		}

		static eGoods()
		{

			// A static constructor runs before any instance exists, so DataSourceProperty is
			// registered before XAML or code can set DataSource.
			PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);

			DataSourceProperty = DependencyProperty.Register("DataSource", typeof(TDGoody), typeof(eGoods), metadata);
		}
		const string ADDED_TEXT = " см. доп. №00 на 00 л.";
		const string templateMain = "ТД основной лист";
		/// <summary>
		/// Enter acts as the in-form tab key in Control_KeyDown.
		/// </summary>
		const Key KeyInnerTab = Key.Return;

		/// <summary>
		/// The public field and the property share one storage slot. The focus and Open_* methods
		/// read fLayerManager directly, so it must be set before the user focuses the canvas or
		/// opens a nested editor.
		/// </summary>
		public LayerManager fLayerManager;
		public LayerManager LayerManager
		{
			get
			{
				return fLayerManager;
			}
			set
			{
				fLayerManager = value;
			}
		}

		#region Инициализация

		public eGoods()
		{
			this.InitializeComponent();

			// Each instance subscribes to the application-wide TDProperty object, so changing
			// TDVisible34And37 restyles every bound eGoods.
			AppData.Properties.TDProperty.PropertyChanged += new PropertyChangedEventHandler(TDProperty_PropertyChanged);
		}

		void TDProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The DataSource check matters because Refresh34_37 uses DataSource without checking
			// it for null.
			if (e.PropertyName == "TDVisible34And37" && DataSource != null)
			{
				Refresh34_37();
			}
		}

		private void Refresh34_37()
		{
			// When the setting is off, g34 and g37_1..g37_3 take the disabled style. link34_Click
			// and linkG37_Click check the same flag before opening their dictionaries.
			if (AppData.Properties.TDProperty.TDVisible34And37 == false)
			{
				object cellStyleObj = this.FindResource("GTDTextEditDisable");
				if (cellStyleObj != null)
				{
					if (cellStyleObj is Style)
					{
						g34.Style = (Style)cellStyleObj;
						g37_1.Style = (Style)cellStyleObj;
						g37_2.Style = (Style)cellStyleObj;
						g37_3.Style = (Style)cellStyleObj;
					}
				}
			}
			else
			{
				object cellStyleObj = this.FindResource("GTDTextEdit");
				if (cellStyleObj != null)
				{
					if (cellStyleObj is Style)
					{
						g34.Style = (Style)cellStyleObj;
						g37_1.Style = (Style)cellStyleObj;
						g37_2.Style = (Style)cellStyleObj;
						g37_3.Style = (Style)cellStyleObj;
					}
				}
			}
			// Raising change notifications on the bound values makes the restyled editors read
			// them again.
			this.DataSource.g37.DoPropertyChanged("G37_1");
			this.DataSource.g37.DoPropertyChanged("G37_2");
			this.DataSource.g37.DoPropertyChanged("G37_3");
			this.DataSource.DoPropertyChanged("G34Code");

		}

		private void SetAutocalc(Boolean enabled)
		{
			Style disableStyle = this.FindResource("GTDTextEditDisable") as Style;
			Style enableStyle = this.FindResource("GTDTextEdit") as Style;

			// With Autocalc on, g42_1 is always disabled and its dictionary link is turned off.
			// With Autocalc off, g42_1 stays disabled only for an export regime, and the link is
			// enabled again for both directions.
			if (enabled)
			{
				g42_1.Style = disableStyle;
				link42.IsEnabled = false;
			}
			else
			{
				TD td = this.DataSource != null ? this.DataSource.MainObject as TD : null;
				g42_1.Style = (td != null && td.Regime.Direction == Direction.export) ? disableStyle : enableStyle;
				link42.IsEnabled = true;
			}
		}

		#endregion

		#region DataSource

		public TDGoody DataSource
		{
			// The 'as' cast returns null while the property is unset, and the event handlers check
			// for that before use.
			get { return this.GetValue(DataSourceProperty) as TDGoody; }
			set { this.SetValue(DataSourceProperty, value); }
		}
		#endregion

		#region Events
		private void Canvas_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// A true DoBack on the LayerManager stops any layer from opening. Otherwise the name
			// of the focused element picks the nested editor, so focusing g31, g40 or g44 opens
			// its layer without pressing F2.
			if (fLayerManager.DoBack == false)
			{
				FrameworkElement feold = (FrameworkElement)Keyboard.FocusedElement;
				
				if (feold.Name == "g31")
				{
					Open_G31();
				}
				else if (feold.Name == "g40")
				{
					Open_G40();
				}
				else if (feold.Name == "g44")
				{
					Open_G44();
				}
			}
		}

		private void Control_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{

			// Selecting all text on focus lets typing replace the whole value.
			if (e.Source is TextEdit)
			{
				(e.Source as TextEdit).SelectAll();
			}
			else if (e.Source is NumericEdit)
			{
				(e.Source as NumericEdit).SelectAll();
			}
		}

		private void Control_KeyDown(object sender, KeyEventArgs e)
		{
			
			// Enter calls Utils.RefreshBinding on the editor before moving focus to the next
			// element, and Handled keeps the key from reaching the editor. F2 opens the helper for
			// the sending editor.
			if (e.Key == KeyInnerTab)
			{
				Utils.RefreshBinding(sender);
				((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
			else if (e.Key == Key.F2)
			{
				OpenGraf(sender);
			}			
		}

		private void OpenGraf(object sender)
		{
			// Each editor maps to one helper. g33_1 and g42_1 reuse their click handlers with null
			// arguments, which neither handler reads. Any other sender does nothing.
			if (sender == this.g31)
			{
				Open_G31();
				return;
			}

			if (sender == this.g33_1)
			{
				this.Hyperlink_Click(null, null);
				return;
			}

			if (sender == this.g40)
			{
				Open_G40();
				return;
			}

			if (sender == this.g42_1)
			{
				this.linkG42_Click(null, null);
				return;
			}

			if (sender == this.g44)
			{
				Open_G44();
				return;
			}
		}

 

		#endregion

		#region Работа с графами

		#region открыть граф
		int DeltaX
		{
			get { return 10; }
		}

		int DeltaY
		{
			get { return 10; }
		}

		private void Open_G31()
		{
			LayerManager lm = this.fLayerManager;
			// The type check stops a second eG31 from being stacked while one is the active layer;
			// if a different layer type is active, a new eG31 is still added.
			if (lm.ActiveLayer.GetType() != typeof(eG31))
			{
				eG31 eg = new eG31();
				Binding b = new Binding("g31");
				b.Source = this.DataSource;
				b.Mode = BindingMode.TwoWay;
				eg.SetBinding(eG31.DataSourceProperty, b);
				// The layer position is the control's Canvas offset plus canvas31's offset inside
				// it; for example, Left 100 plus 20 places the layer at x 120.
				lm.AddLayer((int)Canvas.GetLeft(this)+(int)Canvas.GetLeft(canvas31), (int)Canvas.GetTop(this)+(int)Canvas.GetTop(canvas31), eg, g31);
				FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg), eg.DefaultElement);
			}
		}

		private void Hyperlink_Click_7(object sender, RoutedEventArgs e)
		{
			Open_G31();
		}
		private async void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			// The TNVED dictionary is fetched for the document date that GTDService returns for
			// this goody.
			DateTime date = GTDService.GetDocumentDate(this.DataSource);
			BaseDict.BaseDictionary spr = AppData.Dictionarys.GetDictionary(DictionaryType.TNVED, date);

			BaseDict.BaseDictWindow window = spr.NewWindow();
			(window as dlgTnvedTree).MinLength = 6;
			(window as dlgTnvedTree).CodeToSelect = this.g33_1.Text;
			bool editMode = await spr.ExecWindowed(DataSource, window, false);

			// Focus moves to g35 only when ExecWindowed returns true.
			if (editMode)
			{
				FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), g35);
			}
		}

		private void Open_G40()
		{
			LayerManager lm = this.fLayerManager;
			if (lm.ActiveLayer.GetType() != typeof(eG40))
			{
				eG40 eg = new eG40();
				Binding b = new Binding("g40");
				b.Source = this.DataSource;
				b.Mode = BindingMode.TwoWay;
				eg.SetBinding(eG40.DataSourceProperty, b);
				// Unlike g31 and g44, the x position is measured back from the control's right
				// edge: Left + Width − 567. For example, Left 0 and Width 900 give x 333.
				lm.AddLayer((int)Canvas.GetLeft(this) + (int)this.Width - 567, (int)Canvas.GetTop(this) + (int)Canvas.GetTop(this.canvas40), eg, g40);
				FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg), eg.DefaultElement);
			}
		}
		private void Hyperlink_Click_6(object sender, RoutedEventArgs e)
		{
			Open_G40();
		}
				
		private void linkG42_Click(object sender, RoutedEventArgs e)
		{
			DateTime date = GTDService.GetDocumentDate(this.DataSource);
			BaseDict.BaseDictionary spr = AppData.Dictionarys.GetDictionary(DictionaryType.Currency, date);
			// Exec receives the currency object TD.g42.Currency itself, the same object g42_1
			// binds to.
			spr.Exec(DataSource.g42.Currency, (object)null);
		}

		private void Open_G44()
		{
			LayerManager lm = this.fLayerManager;
			if (lm.ActiveLayer.GetType() != typeof(eG44))
			{
				eG44 eg = new eG44();
				Binding b = new Binding("g44");
				b.Source = this.DataSource;
				b.Mode = BindingMode.TwoWay;
				eg.SetBinding(eG44.DataSourceProperty, b);
				lm.AddLayer((int)Canvas.GetLeft(this) + (int)Canvas.GetLeft(this.canvasp4), (int)Canvas.GetTop(this) + (int)Canvas.GetTop(this.canvasp4), eg, this.g44);
				FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg), eg.DefaultElement);
			}
		}

		private void Hyperlink_Click_5(object sender, RoutedEventArgs e)
		{
			Open_G44();
		}
		#endregion


		private void g41_2_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (e.Source is TextEdit)
			{
				(e.Source as TextEdit).SelectAll();
			}
		}
		
		private void link34_Click(object sender, RoutedEventArgs e)
		{
			// Does nothing while TDVisible34And37 is off, which matches the disabled style
			// Refresh34_37 applies.
			if (AppData.Properties.TDProperty.TDVisible34And37)
			{
				DateTime date = GTDService.GetDocumentDate(this.DataSource);
				BaseDict.BaseDictionary spr = AppData.Dictionarys.GetDictionary(DictionaryType.CountryCouds, date);
				spr.Exec(DataSource.g34, (object)null);
				
			}
		}

		private void linkG37_Click(object sender, RoutedEventArgs e)
		{
			if (AppData.Properties.TDProperty.TDVisible34And37)
			{
				DateTime date = GTDService.GetDocumentDate(this.DataSource);
				BaseDict.BaseDictionary spr = AppData.Dictionarys.GetDictionary(DictionaryType.DeliveryType, date);
				spr.Exec(DataSource.g37, (object)null);
			}
		}

		private void linkDI_Click(object sender, RoutedEventArgs e)
		{
			// Unlike link34_Click and linkG37_Click, no setting gates this Packing dictionary.
			DateTime date = GTDService.GetDocumentDate(this.DataSource);
			BaseDict.BaseDictionary spr = AppData.Dictionarys.GetDictionary(DictionaryType.Packing, date);
			spr.Exec(DataSource.g41.Name, (object)null);
		}
		#endregion

		private void Classificator_Click(object sender, RoutedEventArgs e)
		{
			OpenClassificator();
		}

		public void OpenClassificator()
		{
			// Regime.Feature must be filled in before the restriction-sign selector opens; a null
			// or empty value shows a stop message and returns.
			if (string.IsNullOrEmpty(((BrokerDataClasses.Transit.TD)this.DataSource.MainObject).Regime.Feature))
			{
				MessageBox.Show("Не заполенн режим ТД.", "ошибка", MessageBoxButton.OK, MessageBoxImage.Stop);
				return;
			}
			RestrictionSignSelector_transit rse			 = new RestrictionSignSelector_transit(DataSource);
			// ShowDialog is modal, so this method returns only after the selector closes.
			rse.ShowDialog();
		}

		private void Mdp_partnum_PopupOpening(object sender, OpenPopupEventArgs e)
		{
			FillComboMdpParts();
		}

		private void FillComboMdpParts()
		{
			// The list holds the existing part numbers as ints, followed by one trailing string
			// entry, and Mdp_partnum_EditValueChanged tells them apart by type. For example, parts
			// 1 and 2 give [1, 2, text].
			TD tdd = (TD)this.DataSource.MainObject;

			List<object> items = new List<object>();
			foreach (int num in tdd.MdpNumParts)
				items.Add(num);
			items.Add("Добавить новую партию");

			this.Mdp_partnum.ItemsSource = items;
		}

		private void RebindMdpNumPart()
		{
			// Runs at ApplicationIdle, after the pending binding and event work. The change
			// handler is detached while ItemsSource, EditValue, Text and SelectedItem are cleared
			// and refilled, so those assignments do not re-enter Mdp_partnum_EditValueChanged and
			// loop.
			Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() => {

				this.Mdp_partnum.EditValueChanged -= this.Mdp_partnum_EditValueChanged;

				this.Mdp_partnum.ItemsSource = null;
				this.Mdp_partnum.EditValue = null;
				this.Mdp_partnum.Text = null;
				this.Mdp_partnum.SelectedItem = null;

				FillComboMdpParts();

				// The selection is restored from DataSource.MDP_PartNumber, the value the change
				// handler writes.
				this.Mdp_partnum.SelectedItem = this.DataSource.MDP_PartNumber;
				this.Mdp_partnum.EditValue = this.DataSource.MDP_PartNumber;
				this.Mdp_partnum.Text = this.DataSource.MDP_PartNumber.ToString();

				this.Mdp_partnum.EditValueChanged += this.Mdp_partnum_EditValueChanged;
			}));

			
			

		}

		private void Mdp_partnum_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			// Picking the trailing text entry either adds a part or, when IsAllowAddMdpNumPart
			// refuses, shows a warning naming part MdpNumParts.Count (with 3 parts it names part
			// 3). In both cases RebindMdpNumPart resets the combo to the stored MDP_PartNumber, so
			// the text entry never stays selected.
			if (this.Mdp_partnum.SelectedItem is string && ((string)this.Mdp_partnum.SelectedItem == "Добавить новую партию"))
			{
				TD tdd = (TD)this.DataSource.MainObject;

				if (!tdd.IsAllowAddMdpNumPart())
				{
					MessageBox.Show(string.Format("Для добавления новой партии, задействуйте партию №{0}", tdd.MdpNumParts.Count), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
					
				}
				else
				{
					this.DataSource.MDP_PartNumber = tdd.GetNextMdpNumPart();
				}

				RebindMdpNumPart();
			}
			else
			{
				// Any other selection is cast to int, so it must be one of the numbers
				// FillComboMdpParts added.
				this.DataSource.MDP_PartNumber = (int)this.Mdp_partnum.SelectedItem;
				RebindMdpNumPart();
			}

			
			
		}

		private void Mdp_partnum_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{

		}
	}
}
