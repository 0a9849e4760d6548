/*
 * Edits the currency and unit remainder fields of a G39 record, including two write-off amounts
 * that are shown only in some cases. The constructor hides both write-off editors unless the
 * transition-period DT2 setting is on. Setting DataSource then binds eight editors two-way to the
 * record's own properties. If the record's grandparent is a GTD whose Resolution is not 2, the
 * currency write-off editor is hidden as well. Currency and unit lookups use the document date
 * from GTDService and write into the record itself, opened by link, F2 or double click.
 */
namespace Broker.GTD
{
    using GTD = BrokerDataClasses.GTD;
    using Spr = BrokerDataClasses;
	using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
	using System.Windows.Input;
    using BrokerDataClasses;
    using static BrokerDataClasses.AppData;
    using BrokerDataClasses.Service;
    using CommonControl;
    using DevExpress.Xpf.Editors;
    using Sector.Core;

    /// <summary>
    /// Interaction logic for NarushenieTS.xaml
    /// </summary>
    public partial class eG39 : UserControl
	{
		/// <summary>
		/// Unlike the other editors, these bindings use the record itself as Source, not sub-items.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(Spr.G39), typeof(eG39), new PropertyMetadata(DataSourceChanged));

		public Spr.G39 DataSource
		{
			get { return (Spr.G39)GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}

		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
				throw new Exception("eG39.DataSource не может быть null.");

			eG39 root = (eG39)sender;

			if (e.NewValue is Spr.G39)
			{
				Spr.G39 DataSource = (Spr.G39)e.NewValue;

				Binding b = new Binding("CodeCurrency");
				b.Source = DataSource;
				b.Mode = BindingMode.TwoWay;
				root.eCodeCurrency.SetBinding(TextEdit.EditValueProperty, b);

				b = new Binding("NameCurrency");
				b.Source = DataSource;
				b.Mode = BindingMode.TwoWay;
				root.eNameCurrency.SetBinding(TextEdit.EditValueProperty, b);

				b = new Binding("OstCurrency");
				b.Source = DataSource;
				b.Mode = BindingMode.TwoWay;
				root.eOstCurrency.SetBinding(NumericEdit.EditValueProperty, b);

				b = new Binding("OstUnit");
				b.Source = DataSource;
				b.Mode = BindingMode.TwoWay;
				root.eOstUnit.SetBinding(NumericEdit.EditValueProperty, b);

				b = new Binding("CodeUnit");
				b.Source = DataSource;
				b.Mode = BindingMode.TwoWay;
				root.eCodeUnit.SetBinding(TextEdit.EditValueProperty, b);

				b = new Binding("NameUnit");
				b.Source = DataSource;
				b.Mode = BindingMode.TwoWay;
				root.eNameUnit.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("Rest4Writeoff");
				b.Source = DataSource;
				b.Mode = BindingMode.TwoWay;
				root.eRest4Writeoff.SetBinding(NumericEdit.EditValueProperty, b);

				b = new Binding("Rest4WriteoffCurrency");
				b.Source = DataSource;
				b.Mode = BindingMode.TwoWay;
				root.eRest4WriteoffCurrency.SetBinding(NumericEdit.EditValueProperty, b);

                // Everything below needs both MainObject levels to exist; when either is null the
                // Resolution binding and the currency adjustment are skipped.
                if (((SaveObject)DataSource).MainObject?.MainObject != null)
				{
					// One-way binding that carries the document's Resolution into the
					// DeclarationScope attached property on this control.
					Binding b1 = new Binding("MainObject.MainObject.Resolution") { Source = DataSource, Mode = BindingMode.OneWay };
					BindingOperations.SetBinding(root, DeclarationScope.ResolutionProperty, b1);

                    GTD gTD = ((SaveObject)DataSource).MainObject.MainObject as GTD;
                    // Only hides; nothing in this control shows the editor again. If the
                    // constructor already collapsed it, this step changes nothing.
                    if (gTD != null && gTD.Resolution != 2)
                    {
						root.eRest4WriteoffCurrency.Visibility = Visibility.Collapsed;
						root.lblRest4WriteoffCurrency.Visibility = Visibility.Collapsed;
						// The freed space goes to the neighbouring name editor, widened to 301.
						root.eNameCurrency.Width = 301;
					}
				}
			}
			else
				throw new Exception("eG39.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}

		public eG39()
		{
			InitializeComponent();

			// Runs before DataSource can be set, so the transition-period check comes first. The
			// DataSource step can only hide more editors.
			if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
			{
				eRest4Writeoff.Visibility = Visibility.Collapsed;
				lblRest4Writeoff.Visibility = Visibility.Collapsed;
				eNameUnit.Width = 301;

				eRest4WriteoffCurrency.Visibility = Visibility.Collapsed;
				lblRest4WriteoffCurrency.Visibility = Visibility.Collapsed;
				eNameCurrency.Width = 301;
			}
		}

		private void linkCurrency_Click(object sender, RoutedEventArgs e)
		{
			// The dictionary is loaded for the document date, so entries are those valid on that
			// date.
			DateTime DocDate = GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictionaryEnum.CURRENCY, DocDate).Exec(DataSource, null);
		}

		private void linkUnit_Click(object sender, RoutedEventArgs e)
		{
			DateTime DocDate = GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictionaryEnum.DIMENSION, DocDate).Exec(DataSource, null);
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
			(Tag as LayerManager).LastLayerTypeName = "";
		}
		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			// Enter is marked handled after focus moves, so the key does not also reach the next
			// element or its parents.
			if (e.Key == Key.Enter)
				if (Keyboard.FocusedElement != null)
				{
					Broker.Utils.RefreshBinding(sender);
					((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
					e.Handled = true;
				}

			// The two F2 checks test disjoint editor pairs, so a single key press opens at most
			// one dictionary.
			if (e.Key == Key.F2)
			{
				if (sender == this.eCodeUnit || sender == this.eNameUnit)
				{
					linkUnit_Click(null, null);
				}
			}
			if (e.Key == Key.F2)
			{
				if (sender == this.eCodeCurrency || sender == this.eNameCurrency)
				{
					linkCurrency_Click(null, null);
				}
			}
		}
		/// <summary>
		/// Same editor-to-dictionary mapping as F2 in ClassKeyUp.
		/// </summary>
		private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (sender == this.eCodeUnit || sender == this.eNameUnit)
			{
				linkUnit_Click(null, null);
			}
			if (sender == this.eCodeCurrency || sender == this.eNameCurrency)
			{
				linkCurrency_Click(null, null);
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Starts input on the currency remainder field when the control appears.
			Keyboard.Focus(this.eOstCurrency);
		}

		private void bInstruction_Click(object sender, RoutedEventArgs e)
		{
			Helper.OpenInstruction(this.DataSource, "g39");
		}

		/// <summary>
		/// Checks only the last character of each composed input: "7" passes, while "," or "-" is
		/// blocked. This means no separator or sign can be typed into the field.
		/// </summary>
		private void eRest4Writeoff_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (Char.IsDigit(e.Text, e.Text.Length - 1))
				return;
			else
				e.Handled = true;
		}
	}
}
