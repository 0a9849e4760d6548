/*
 * Edits a G31 goods record: assigning DataSource binds five editors and shows the military
 * checkbox only when the owning TD's Resolution is 1. Packaging and containers are edited in child
 * layers that the LayerManager held in Tag pushes. The link clicks, F2 and double-click all reach
 * the same open handlers through OpenGraf. The main editors show each sub-object's StringValue,
 * and the child layers bind two-way to the sub-objects themselves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses.Transit;
using Core;
using Sector.Core;

namespace Broker.Transit
{
	/// <summary>
	/// Interaction logic for eG31.xaml
	/// </summary>
	public partial class eG31 : UserControl
	{
		public eG31()
		{
			InitializeComponent();
		}

		#region DependencyProperty

		public static readonly DependencyProperty DataSourceProperty =
			DependencyProperty.Register("DataSource", typeof(G31), typeof(eG31), new PropertyMetadata(DataSourceChanged));

		public G31 DataSource
		{
			// The "as" cast yields null for a non-G31 value rather than throwing.
			get { return GetValue(DataSourceProperty) as G31; }
			set { SetValue(DataSourceProperty, value); }
		}
 
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
				throw new System.Exception("eG31.DataSource не может быть null.");

			eG31 eg31 = (eG31)sender;
			G31 g31 = e.NewValue as G31;
			if (g31 != null)
			{
				// The TD is two MainObject levels up. For example, a Resolution of 1 shows the
				// checkbox and 0 or 2 collapses it, and this is evaluated only when DataSource is
				// assigned.
				eg31.cbMilitary.Visibility = ((TD)g31.MainObject.MainObject).Resolution == 1 ? Visibility.Visible : Visibility.Collapsed;

				eg31.textBlockTnvedDescription.SetBinding(TextBox.TextProperty, new Binding("GoodsDescriptionRef")
				{
					Source = g31,
					Mode = BindingMode.TwoWay
				});
				// An explicit Source fixes the binding to this GoodsGroupDescription instance, so
				// if G31 later replaces the sub-object the editor stays on the old one; the same
				// holds for GoodsPacking and Containers below.
				eg31.eGoodsGroupDescription.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("GoodsDescription")
				{
					Source = g31.GoodsGroupDescription,
					Mode = BindingMode.TwoWay
				});
				eg31.cbMilitary.SetBinding(DevExpress.Xpf.Editors.CheckEdit.EditValueProperty, new Binding("MilitaryProductCategoryCode")
				{
					Source = g31,
					Mode = BindingMode.TwoWay
				});
				// These editors show only StringValue summaries, while the detail is edited in the
				// child layers opened by the canvas handlers.
				eg31.eGoodsPackaging.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("StringValue")
				{
					Source = g31.GoodsPacking,
					Mode = BindingMode.TwoWay
				});
				eg31.eContainers.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("StringValue")
				{
					Source = g31.Containers,
					Mode = BindingMode.TwoWay
				});
			}
			else
				throw new System.Exception("eG31.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}

		#endregion


		public UIElement DefaultElement
		{
			get { return eGoodsGroupDescription; }
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
		}

		private void Canvas_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{

		}


		private void eGoodsGroupDescription_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{

		}

		private void canvas31_1_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{

		}

		private void link31_1_Click(object sender, RoutedEventArgs e)
		{
			// The link handlers pass nulls because the focus handlers do not read their arguments.
			canvas31_1_GotKeyboardFocus(null, null);
		}

		private void link31_2_Click(object sender, RoutedEventArgs e)
		{
			canvas31_2_GotKeyboardFocus(null, null);
		}

		private void link31_3_Click(object sender, RoutedEventArgs e)
		{
			canvas31_3_GotKeyboardFocus(null, null);
		}

		private void canvas31_2_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// The guard skips opening while the manager is going back or when an eGoodsPacking
			// layer is already active, so repeated focus does not stack duplicates. The new layer
			// is placed 150 below this control's top, and the containers layer 195 below it.
			if (!(Tag as LayerManager).DoBack && (Tag as LayerManager).ActiveLayer.GetType() != typeof(eGoodsPacking))
			{
				eGoodsPacking egp = new eGoodsPacking();
				egp.SetBinding(eGoodsPacking.DataSourceProperty, new Binding("GoodsPacking")
				{
					Source = DataSource,
					Mode = BindingMode.TwoWay
				});
				(Tag as LayerManager).AddLayer(80, (int)Canvas.GetTop(this) + 150, egp, eGoodsPackaging);
			}
		}

		private void canvas31_3_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (!(Tag as LayerManager).DoBack && (Tag as LayerManager).ActiveLayer.GetType() != typeof(eContainers))
			{
				eContainers ec = new eContainers();
				// Here the simple name eContainers resolves to this control's editor field, so the
				// type's DependencyProperty has to be named in full; in the new expression above,
				// the name is in a type position and means the type.
				ec.SetBinding(Broker.Transit.eContainers.DataSourceProperty, new Binding("Containers")
				{
					Source = DataSource,
					Mode = BindingMode.TwoWay
				});
				(Tag as LayerManager).AddLayer(80, (int)Canvas.GetTop(this) + 195, ec, eContainers);
			}
		}

		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
			// F2 opens the detail layer that matches the focused editor, just like a double-click.
			if (e.Key == Key.F2)
				OpenGraf(sender);
		}

		private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			OpenGraf(sender);
		}

		/// <summary>
		/// Senders other than the three editors are ignored.
		/// </summary>
		private void OpenGraf(object sender)
		{
			if (sender == eGoodsGroupDescription)
				canvas31_1_GotKeyboardFocus(null, null);
			else if (sender == eGoodsPackaging)
				canvas31_2_GotKeyboardFocus(null, null);
			else if (sender == eContainers)
				canvas31_3_GotKeyboardFocus(null, null);
		}

		private void eQuantity3_Loaded(object sender, RoutedEventArgs e)
		{

		}

		private void expander1_Expanded(object sender, RoutedEventArgs e)
		{

		}

		private void expander3_Expanded(object sender, RoutedEventArgs e)
		{

		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Loading follows the same path as clicking the first link.
			link31_1_Click(null, null);
		}

		private void cbMilitary_Checked(object sender, RoutedEventArgs e)
		{
			// Checking the box overwrites the group description with fixed text, and unchecking
			// leaves that text in place.
			if (cbMilitary.IsChecked == true)
				DataSource.GoodsGroupDescription.GoodsDescription = "ПРОДУКЦИЯ ВОЕННОГО НАЗНАЧЕНИЯ";
		}


	}
}
