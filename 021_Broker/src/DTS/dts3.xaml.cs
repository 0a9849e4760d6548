/*
 * A WPF user control that shows a DTS1 object in a DevExpress grid. The grid has fixed label
 * columns on the left and one editable column per goods item, and document-level editors are bound
 * two-way to the same object. The constructor builds the columns from the property list of a
 * MultiEditorsList3 wrapper, then CreateHeader adds a band above the grid that groups the goods
 * columns three at a time under sheet captions. ResizeHeader realigns that band with the same
 * grouping. Goods list changes come back through ListChanged to update column headers and refresh
 * the grid. Two button handlers move the difference between each item's CustomsValue and G25a,
 * either into a chosen field of the same item or into g45 of the paired item in fdt.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using BrokerDataClasses.DTS;
using BrokerDataClasses.Service;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using Sector.Core;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.CostCalculation;

namespace Broker.DTS {
	/// <summary>
	/// Interaction logic for DTS3.xaml
	/// </summary>
	public partial class DTS3: UserControl {
		private MultiEditorsList3 fDataView;
		// Ссылка на схему формирования ДТС
		private BrokerDataClasses.DTS.DTS1 fDTS;

		/// <summary>
		/// Not assigned in the constructor; the owner must set it before the additional-data focus
		/// handler runs, because that handler reads DoBack and ActiveLayer from it.
		/// </summary>
		public LayerManager fLayerManager;

		private MainWindow win;

		private void DTS3_Unloaded(object sender, RoutedEventArgs e) {
		}

		public DTS3(BrokerDataClasses.DTS.DTS1 dts, Canvas cnv, MainWindow mainwin = null) {
			InitializeComponent();

			this.win = mainwin;
			fDTS = dts;
			// Keeps goods column headers and cell values in step with edits made to the goods list
			// elsewhere.
			fDTS.Goodys.ListChanged += DTSGoodys_ListChanged;

			fDataView = new MultiEditorsList3(dts);
			MultiEditorsTemplateSelector3 cellTemplateSelector = new MultiEditorsTemplateSelector3();
			this.Grid.ItemsSource = null;
			this.Grid.Columns.Clear();
			int i = 0;
			// The index arithmetic below assumes Group and Field come first and TemplateName comes
			// after all goods columns. So goods column i maps to Goodys[i-2], and the goods
			// columns occupy indexes 2 to Count-2.
			foreach (PropertyDescriptor item in ((ITypedList)fDataView).GetItemProperties(null)) {
				var col = new GridColumn {
					FieldName = item.Name,
					Name = item.Name,
				};
				GridColumn clm = col;
				if (clm.FieldName == "Group") {
					clm.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
					clm.Fixed = FixedStyle.Left;
					clm.Header = "";
					clm.Width = 100;
				} else if (clm.FieldName == "Field") {
					clm.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
					clm.Fixed = FixedStyle.Left;
					clm.Header = "Для отметок таможенного органа\r\n" + dts.Marks.StringValue;
					clm.Width = 350;
					clm.CellTemplateSelector = cellTemplateSelector;
				}  else if (clm.FieldName == "TemplateName") {
					clm.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
					clm.Width = 350;
					clm.Header = "";
					clm.Visible = false;
				}  else {
					clm.CellTemplateSelector = cellTemplateSelector;
					clm.Width = 100;
					// For example, i = 2 gives the header "Товар №1" over Goodys[0]'s TNVED. The
					// goods object is kept in Tag so the column can be traced back to its item.
					clm.Header = ("   Товар №" + (i-1).ToString() + "\n   " + dts.Goodys[i-2].TNVED);
					clm.Tag = dts.Goodys[i-2];
				}
				Grid.Columns.Add(clm);
				i++;
			};
			this.Grid.ItemsSource = fDataView;

			CreateHeader();

			this.Unloaded += DTS3_Unloaded;

			fDataView = new MultiEditorsList3(dts);
			gridRecalcInfo.ItemsSource = fDTS.RecalcInfo.List;
			this.fCanvas = cnv;
			cnv.SizeChanged += cnv_SizeChanged;
			// Called once directly so the control takes the canvas size at once; the handler
			// ignores its arguments, so nulls are fine.
			cnv_SizeChanged(null, null);
		}

		Canvas fCanvas;

		void cnv_SizeChanged(object sender, SizeChangedEventArgs e) {
			this.Width = fCanvas.ActualWidth;
			this.Height = fCanvas.ActualHeight;
		}

		public MainWindow MainWindow { get; set; }

		void DTSGoodys_ListChanged(object sender, ListChangedEventArgs e) {
			// Only a TNVED change rewrites a header. Column NewIndex+2 is that item's column under
			// the constructor's layout. Every other kind of list change just refreshes the grid.
			if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor.Name == "TNVED") {
				Grid.Columns[e.NewIndex+2].Header = ("Товар №" + (e.NewIndex+1).ToString() + "\n" + fDTS.Goodys[e.NewIndex].TNVED);
			}
			Grid.RefreshData();
		}

		/// <summary>
		/// Walks the goods columns (indexes 2 to Count-2), summing their ActualWidth. A header cell
		/// is closed after every third column or at the last goods column. For example, with 7
		/// goods (Count = 10), the groups are columns 2–4, 5–7 and 8, and they get the captions for
		/// the main sheet and additional sheets 1 and 2. With no goods columns, the loop does not
		/// run and no header is built.
		/// </summary>
		private void CreateHeader()	{
			int i = 1;
			double j = 0;
			int k = 0;
			for (int l = 2; l < Grid.Columns.Count - 1; l++)
			{
				j += Grid.Columns[l].ActualWidth;

				if (i == 3 || (l == Grid.Columns.Count - 2))
				{
					k++;

					ColumnDefinition columnDefinition = new ColumnDefinition();
					this.gridHeader.ColumnDefinitions.Add(columnDefinition);
					columnDefinition.Width = new GridLength(j);

					Border border = new Border();
					border.HorizontalAlignment = HorizontalAlignment.Stretch;
					border.VerticalAlignment = VerticalAlignment.Stretch;
					border.Width = Double.NaN;
					border.Height = Double.NaN;

					// Alternates the background so that neighbouring sheet groups are told apart:
					// odd groups are white and even groups are light blue.
					if (k % 2 == 0)
					{
						border.Background = new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 240, 248, 255));
					}
					else
					{
						border.Background = System.Windows.Media.Brushes.White;
					}

					border.BorderBrush = new SolidColorBrush(Colors.Black);
					// Only the first cell draws a left border; each later cell relies on the right
					// border of the cell before it, so no line is drawn twice.
					if (k == 1)
					{
						border.BorderThickness = new Thickness(1, 1, 1, 1);
					}
					else
					{
						border.BorderThickness = new Thickness(0, 1, 1, 1);
					}

					this.gridHeader.Children.Add(border);
					border.SetValue(System.Windows.Controls.Grid.ColumnProperty, k - 1);
					border.SetValue(System.Windows.Controls.Grid.RowProperty, 0);

					TextBlock textBlock = new TextBlock();
					if (k == 1)
					{
						textBlock.Text = "Осн. лист ДТС";
					}
					else
					{
						textBlock.Text = "Доп. лист №" + (k - 1).ToString();
					}
					textBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
					textBlock.VerticalAlignment = VerticalAlignment.Stretch;
					textBlock.TextAlignment = TextAlignment.Center;
					textBlock.Margin = new Thickness(0, 3, 0, 0);
					textBlock.Width = Double.NaN;
					textBlock.Height = Double.NaN;

					border.Child = textBlock;

					i = 0;
					j = 0;
				}
				i++;
			}
		}

		bool resize = false;
		/// <summary>
		/// Uses the same grouping as CreateHeader and writes each group's width into the matching
		/// column definition. It therefore needs CreateHeader to have run with the same column
		/// count, or the ColumnDefinitions index goes out of range. It clears resize so the next
		/// scroll event can reset the header width.
		/// </summary>
		private void ResizeHeader(){
			int i = 1;
			double j = 0;
			int k = 0;
			for (int l = 2; l < Grid.Columns.Count - 1; l++)
			{
				j += Grid.Columns[l].ActualWidth;

				if (i == 3 || (l == Grid.Columns.Count - 2))
				{
					this.gridHeader.ColumnDefinitions[k].Width = new GridLength(j);

					k++;

					i = 0;
					j = 0;
				}
				i++;
			}
			resize = false;
		}

		private void Grid_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Enter) {
				// Enter moves down a row. From row handle 22 it wraps to the first row of the next
				// cell, so keyboard entry runs down one goods column and then continues in the
				// next.
				if (View.FocusedRowHandle == 22) {
					DevExpress.Xpf.Grid.GridCommands.MoveFirstRow.Execute(null, null);
					DevExpress.Xpf.Grid.GridCommands.MoveNextCell.Execute(null, null);
				}
				else {
					DevExpress.Xpf.Grid.GridCommands.MoveNextRow.Execute(null, null);
				}
			}
		}

		private void Grid_ScrollChanged(object sender, ScrollChangedEventArgs e) {
			// The header width follows the grid's scroll extent only once until ResizeHeader
			// clears the flag, so repeated scroll events do not keep resetting it.
			if (!resize) {
				this.gridHeader.Width = e.ExtentWidth;
				resize = true;
			}
		}

		private void PART_Editor_Spin(object sender, SpinEventArgs e) {
			// Marking the spin as handled stops the editor from changing its value on spin input.
			e.Handled = true;
		}

		private void g17name_Loaded(object sender, RoutedEventArgs e) {
			g17Name = (DevExpress.Xpf.Editors.TextEdit)sender;
			Binding binding = new Binding("MestoPribitia");
			binding.Source = this.fDTS;
			binding.Mode = BindingMode.TwoWay;
			g17Name.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
		}

		private void linkCopyG17Place_Click(object sender, RoutedEventArgs e) {
			if (this.fDTS == null) return;
			// The place value is copied into each goods item, so the grid must be refreshed to
			// show the per-item cells.
			this.fDTS.ApplyMestoPribitiaToAllGoods();
			this.Grid.RefreshData();
		}

		private void g18name_Loaded(object sender, RoutedEventArgs e) {
			g18Name = (DevExpress.Xpf.Editors.TextEdit)sender;
			Binding binding = new Binding("MestoPribitia18");
			binding.Source = this.fDTS;
			binding.Mode = BindingMode.TwoWay;
			g18Name.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
		}

		private TextEdit g17Name;

		private TextEdit g18Name;

		private object fLastObject;

		private void bGotoMainDTS_Click(object sender, RoutedEventArgs e)
		{
			this.MainWindow.OpenDTS1();
		}

		private void View_ValidateRow(object sender, GridRowValidationEventArgs e) {
		}


		private void View_InvalidRowException(object sender, InvalidRowExceptionEventArgs e) {
		}

		private void View_ShowingEditor(object sender, ShowingEditorEventArgs e) {
		}

		private void linkDopData_Click(object sender, RoutedEventArgs e) {
			Binding binding = new Binding("AdditionalData");
			binding.Source = this.fDTS;
			binding.Mode = BindingMode.TwoWay;
			this.edopdata_control.SetBinding(eDopData.DataSourceProperty, binding);
			this.edopdata_control.Visibility = Visibility.Visible;
		}

		private void gridAdditionalData_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
			// Nothing opens while the layer manager is going back. Focus on linkDopData always
			// opens a layer. Any other focused element opens one only when the active layer is not
			// already an eDopData, so repeated focus events do not stack editors.
			if (!fLayerManager.DoBack) {
				if (Keyboard.FocusedElement == this.linkDopData) {
					OpenAdditionalData();
					return;
				}

				FrameworkElement elem = (FrameworkElement)Keyboard.FocusedElement;
				if (fLayerManager.ActiveLayer.GetType() != typeof(eDopData)) OpenAdditionalData();
			}
		}

		private void OpenAdditionalData() {
			eDopData ed = new eDopData();
			Binding binding = new Binding("AdditionalData");
			binding.Source = this.fDTS;
			binding.Mode = BindingMode.TwoWay;
			ed.SetBinding(eDopData.DataSourceProperty, binding);
			// The floating editor is placed at tb1's top-left corner, converted into this
			// control's coordinates.
			Point p = tb1.TranslatePoint(new Point(0, 0), this);
			fLayerManager.AddLayer((int)p.X, (int)p.Y, ed, tb1);
		}

		private void linkCurrencyCode_Click(object sender, RoutedEventArgs e) {
			CodeName cn = new CodeName();
			cn.Code = this.fDTS.g11CurrencyCode;
			DateTime date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.fDTS);
			// Exec receives cn, which starts with the current code; whatever Code holds afterwards
			// is written back. The rate is only refreshed when a cost table exists, otherwise the
			// old rate stays.
			Dictionarys.GetDictionary(12, date).Exec(cn, null);
			this.fDTS.g11CurrencyCode = cn.Code;
			if (fDTS.TableCosts != null) {
				this.fDTS.g11CurrencyRate = fDTS.TableCosts.CurrencyList.GetRate(cn.Code);
			}
		}

		private void eCurrencyCode_Loaded(object sender, RoutedEventArgs e) {
			TextEdit te = (TextEdit)sender;
			Binding binding = new Binding("g11CurrencyCode");
			binding.Source = this.fDTS;
			binding.Mode = BindingMode.TwoWay;
			te.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
		}

		private void eCurrencyRate_Loaded(object sender, RoutedEventArgs e) {
			TextEdit te = (TextEdit)sender;
			Binding binding = new Binding("g11CurrencyRate");
			binding.Source = this.fDTS;
			binding.Mode = BindingMode.TwoWay;
			te.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
		}


		private void eCurrencyCode_KeyUp(object sender, KeyEventArgs e) {
			// F2 opens the same dictionary, dated from the document, but works on
			// CurrencyContractCode; the rate is not touched.
			if (e.Key == Key.F2) {
				DateTime date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.fDTS);
				CodeName cn = new CodeName { Code = this.fDTS.CurrencyContractCode };
				Dictionarys.GetDictionary(12, date).Exec(cn, null);
				this.fDTS.CurrencyContractCode = cn.Code;
			}
		}

		private void MouseDown(object sender, MouseButtonEventArgs e) {
			TextEdit te = sender as TextEdit;
			// The first click into an editor selects all its text. Later clicks in the same editor
			// are ignored, so the caret can be placed normally.
			if (te == null || te == fLastObject) return;
			te.SelectAll();
			fLastObject = te;
		}

		private void DoEquallDTS_DT(object sender, RoutedEventArgs e)
		{
			var sel = new WinSelector_graf_DoequalDTS_dt();
			// The handler acts only on an OK (true) result from the dialog. The selector byte
			// chooses which field of each goods item gets the difference.
			if (sel.ShowDialog() != true) return;
			byte c = sel.GetSelector();

			(this.fDTS.Goodys.ToList()).ForEach(s =>
			{
				// For example, CustomsValue 1000 and G25a 950 with selector 150 add 50 to G15. A
				// zero difference leaves the item untouched, and the return inside the lambda
				// skips only that item.
				decimal d = s.CustomsValue - s.G25a;
				if (d == 0) return;

				switch (c)
				{
					case 131:
						s.G13a += d;
						break;

					case 132:
						s.G13b += d;
						break;

					case 141:
						s.G14a += d;
						break;

					case 142:
						s.G14b += d;
						break;

					case 143:
						s.G14v += d;
						break;

					case 144:
						s.G14g += d;
						break;

					case 150:
						s.G15 += d;
						break;

					case 160:
						s.G16 += d;
						break;

					case 170:
						s.G17 += d;
						break;

					case 180:
						s.G18 += d;
						break;

					case 190:
						s.G19 += d;
						break;

					case 110:
					// Selector 110 and any code not listed both fall back to G11a_2.
					default:
						s.G11a_2 += d;
						break;
				}
			});

		}

		private void SetChangesInG45_DT(object sender, RoutedEventArgs e)
		{
            // Without a main window there is no progress bar to drive, so nothing is done.
            if (win == null) return;
            win.BeginProgressBar("Подсчет таможенной стоимости");
            // On a stale DTS the warning is shown, and Cancel (or closing it) stops the
            // recalculation.
            if (!this.fDTS.CheckActualDTS(this.fDTS.fdt)
				&& MessageBox.Show(win, "ДТС является не действительной, т.к. взаимосвязанные поля ДТ изменены.", "Внимание!",
					MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                // Ended here as well, because this early exit happens before the try/finally.
                win.EndProgressBar();
                return;
            }
            try
            {
                int k = fDTS.Goodys.Count; // кол-во товаров
                // Scales progress into the 0–90 range. For example, with k = 3, i1 = 0.0333,
                // giving 0, 30 and 60, and then 99 at the end. With k = 0 the loop does not run.
                double i1 = (double)k / 90d; // для прогрессбара
                decimal g12_summ = 0;
                for (int i = 0; i < k; i++)
                {
                    // Goods are paired with fdt goods by position, so fdt must hold at least as
                    // many items. The sign is the reverse of the per-field copy: G25a 950 and
                    // CustomsValue 1000 lower g45 by 50.
                    decimal d = fDTS.Goodys[i].G25a - fDTS.Goodys[i].CustomsValue;

                    if (d != 0)
                    {
                        fDTS.fdt.Goodys[i].g45 += d;
                    }

                    // The sum includes unchanged items, so g12 becomes the total g45 over all
                    // paired goods.
                    g12_summ += fDTS.fdt.Goodys[i].g45;
                    win.DoProgressBar((i / i1));
                }

                fDTS.AssignCustomsValue(this.fDTS.fdt);
                // After the customs values are assigned, the mode is switched so the cost table
                // works from customs value.
                fDTS.fdt.TableCosts.CalcCostMode = CalcCostMode.CalcFromCustomsValue;
                fDTS.fdt.g12 = g12_summ;
                win.DoProgressBar(99);
            }
            finally
            {
                win.EndProgressBar();
            }
		}
	}

	class MultiEditorsTemplateSelector3: DataTemplateSelector {
		public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)	{
			GridCellData data = (GridCellData)item;
			DevExpress.Xpf.Data.RowTypeDescriptor details = (DevExpress.Xpf.Data.RowTypeDescriptor)data.Data;

			if (data.Column.Name == "Field") {
				// In the Field column, only row handles 12, 13, 14 and 2 get special editors. Any
				// other row returns null, which gives the default cell template.
				if ((int) details.RowHandle.Value == 12) return (DataTemplate) ((FrameworkElement)container).FindResource("g17name");
				else if ((int) details.RowHandle.Value == 13) return (DataTemplate) ((FrameworkElement)container).FindResource("g17PlaceName");
				else if ((int) details.RowHandle.Value == 14) return (DataTemplate) ((FrameworkElement)container).FindResource("g18name");
				else if ((int) details.RowHandle.Value == 2) return (DataTemplate) ((FrameworkElement)container).FindResource("g11bName");

				else
				return null;
			}

			// Other columns take the template named by the row's TemplateName property.
			// FindResource throws if that name is not a resource, while an empty or missing name
			// gives the default template.
			System.ComponentModel.PropertyDescriptor p = TypeDescriptor.GetProperties(data.Data)["TemplateName"];
			string templateName = "";
			if (p != null) templateName = p.GetValue(data.Data) as string;
			if (!string.IsNullOrEmpty(templateName))
				return (DataTemplate) ((FrameworkElement)container).FindResource(templateName);
			else
				return null;		
		}
	}
}
