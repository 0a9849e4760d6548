/*
 * Edits a GoodsItemDeliveryTerms2 through its first GoodsItemDeliveryTerms entry, creating that
 * entry when the list is empty. The entry becomes the DataContext that the XAML bindings use. For
 * documents whose owner chain reaches a GTD that is not a KDTKTS, it binds
 * DeclarationScope.ResolutionProperty one way from the document. The constructor subscribes to the
 * app-wide PrintProperty to keep the character casing of eDeliveryPlace current. Unload removes
 * that subscription and calls ClearEmpty on the data. Enter moves focus forward and Shift+Enter
 * moves it back, each after the sender's binding is refreshed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using System.ComponentModel;

namespace Broker.GTD
{
	public partial class eGoodsItemDeliveryTerms2 : UserControl
	{
		#region Properties
		public bool DisableResolutionLogic { get; set; }
		public static readonly DependencyProperty DataSourceProperty;
		#endregion
		
		#region Constructor
		public eGoodsItemDeliveryTerms2()
		{
			this.InitializeComponent();
			// The app-wide PrintProperty keeps a reference to this control through this handler
			// until the unsubscribe in UserControl_Unloaded.
			AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
			// Applied once here because the event fires only on later changes.
			SetCharacterCasing();
		}

		private void PrintProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change to AllowLowerCase reapplies the casing.
			if (e.PropertyName == "AllowLowerCase")
				SetCharacterCasing();
		}

		private void SetCharacterCasing()
		{
			var value = AppData.Properties.PrintProperty.GetCharacterCasing();
			eDeliveryPlace.CharacterCasing = value;
		}

		static eGoodsItemDeliveryTerms2()
		{
			PropertyMetadata md = new PropertyMetadata(DataSourceChanged);
			DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.GoodsItemDeliveryTerms2), typeof(eGoodsItemDeliveryTerms2), md);
		}
		public BrokerDataClasses.GoodsItemDeliveryTerms2 DataSource
		{
			get
			{
				return (this.GetValue(DataSourceProperty) as BrokerDataClasses.GoodsItemDeliveryTerms2);
			}
			set
			{
				SetValue(DataSourceProperty, value);
			}
		}
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
				throw new Exception("eGoodsItemDeliveryTerms2.DataSource не может быть null.");
			eGoodsItemDeliveryTerms2 ctrl = (eGoodsItemDeliveryTerms2)sender;
			if (e.NewValue is BrokerDataClasses.GoodsItemDeliveryTerms2)
			{
				BrokerDataClasses.GoodsItemDeliveryTerms2 data = (BrokerDataClasses.GoodsItemDeliveryTerms2)e.NewValue;
				// Guarantees an entry at index 0 for the line below; the cast throws
				// InvalidCastException if MainObject is not a BrokerSaveObject.
				if (data.GoodsItemDeliveryTermsList.Count == 0)
				{
					var term = new GoodsItemDeliveryTerms((BrokerSaveObject)data.MainObject);
					data.GoodsItemDeliveryTermsList.Add(term);
				}
				var data2 = data.GoodsItemDeliveryTermsList[0];
				// Only the first entry is shown and edited; any further list entries are not
				// displayed.
				ctrl.DataContext = data2;
				// If MainObject is null, both is tests are false and no binding is set; an owner
				// that is a GTD but not a KDTKTS gets the Resolution binding.
				if((data.MainObject?.MainObject is BrokerDataClasses.KDTKTS.KDTKTS) == false && (data.MainObject?.MainObject is BrokerDataClasses.GTD))
				{
					var bind = new System.Windows.Data.Binding("MainObject.MainObject.Resolution")
					{
						Source = data,
						Mode = System.Windows.Data.BindingMode.OneWay
					};
					// OneWay, so Resolution changes flow into the control and never back into the
					// document.
					System.Windows.Data.BindingOperations.SetBinding(ctrl, DeclarationScope.ResolutionProperty,
						bind);
				}
			}
			else
				throw new Exception("eGoodsItemDeliveryTerms2.DataSource не поддреживает тип данных \"" + e.NewValue.GetType().FullName + "\".");
		}
		#endregion
	
		/// <summary>
		/// Closes this layer and resets LastLayerTypeName; Tag must be the LayerManager.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Grid.GetZIndex(this));
			(Tag as LayerManager).LastLayerTypeName = "";
		}
		/// <summary>
		/// Shift+Enter refreshes the binding and moves focus back; plain Enter refreshes it and
		/// moves focus forward. Both mark the key as handled.
		/// </summary>
		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
				{
					Utils.RefreshBinding(sender);
					((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
					e.Handled = true;
					// The return is needed because the next block also matches Return and would
					// move focus forward again.
					return;
				}
			}
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
		}
		private void linkDeleveryTerms_Click(object sender, RoutedEventArgs e)
		{
			eDeliveryTermsStringCode.Focus();
			// Dictionary 25 is loaded for the document's date, and the chosen value is written
			// into the first entry.
			var date = GTDService.GetDocumentDate(DataSource);
			AppData.Dictionarys.GetDictionary(25, date).Exec(DataSource.GoodsItemDeliveryTermsList[0], null);
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
			// Throws if DataSource was never set, because the getter then returns null.
			DataSource.ClearEmpty();
		}
	}
}
