/*
 * A WPF user control that edits a GoodsGroupDescription passed in through the DataSource
 * dependency property. When DataSource changes, a callback binds the eGoodsDescription editor
 * two-way to the description text and points the grid at the item list. The list is never left
 * empty: assigning data, deleting a row and deleting all rows each add a blank
 * GoodsGroupInformation and focus it. Adding or deleting rows also rebuilds the eGoodsMark
 * suggestions from the distinct GoodsModel values. The Enter keys move focus between fields, and
 * the close button asks the LayerManager held in Tag to go back a layer.
 */
using System;
using System.Reflection;
using System.Data;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using CommonControl;
using BrokerDataClasses;
using DevExpress.XtraPrinting;

namespace Broker.Transit
{
	/// <summary>
	/// Interaction logic for eAvtoGoodsGroupDescription.xaml
	/// </summary>
	
	public partial class  eAvtoGoodsGroupDescription :  UserControl
	{
		/// <summary>
		/// Registered in the static constructor with DataSourceChanged as its change callback, so
		/// every assignment of DataSource runs that callback.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty;

		static  eAvtoGoodsGroupDescription()
		{
		    PropertyMetadata metadata = new PropertyMetadata(  DataSourceChanged);


		    DataSourceProperty = DependencyProperty.Register("DataSource", typeof(GoodsGroupDescription),
		        typeof(eAvtoGoodsGroupDescription), metadata);
		}

		public GoodsGroupDescription DataSource
		{
		    get { return GetValue(DataSourceProperty) as GoodsGroupDescription; }
		    set { SetValue(DataSourceProperty, value); }
		}
       
		public  eAvtoGoodsGroupDescription()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs on each DataSource assignment. Null throws, and so does any value that is not a
		/// GoodsGroupDescription. The ListChanged handler is detached from the old list before it
		/// is attached to the new one.
		/// </summary>
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				throw new Exception("eAvtoGoodsGroupDescription.DataSource не может быть null.");
			}

			if (e.OldValue is GoodsGroupDescription)
			{
				((GoodsGroupDescription) e.OldValue).List.ListChanged -= new ListChangedEventHandler(List_ListChanged);
			}
			
			eAvtoGoodsGroupDescription this_ = (eAvtoGoodsGroupDescription)sender;
			if (e.NewValue is GoodsGroupDescription)
			{
				GoodsGroupDescription data = (GoodsGroupDescription)e.NewValue;
				data.List.ListChanged += new ListChangedEventHandler(List_ListChanged);

				// Two-way, so edits in eGoodsDescription are written back to the GoodsDescription
				// of the new data object.
				Binding b = new Binding("GoodsDescription");
				b.Source = data;
				b.Mode = BindingMode.TwoWay;
				this_.eGoodsDescription.SetBinding(BaseEdit.EditValueProperty, b);
				
				this_.grid.ItemsSource = data.List;

				// An empty list gets one blank row tied to the data's MainObject, which also makes
				// List[0] below valid.
				if (data.List.Count == 0)
				{
					GoodsGroupInformation information = new GoodsGroupInformation(data.MainObject);
					data.List.Add(information);
				}
				
				// выбираем запись без установки фокуса
				this_.grid.View.FocusedRow = data.List[0];
			}
			else
			{
				throw new Exception("eGoodsGroupDescription.DataSource не поддерживает типданных \"" +
									e.NewValue.GetType().FullName + "\"");
			}
		}
        private static void List_ListChanged(object sender, ListChangedEventArgs e)
        {
        }

		/// <summary>
		/// Rebuilds combo's items from the named property of each list element, read by reflection.
		/// Null, blank and non-string values are skipped, values are trimmed, and duplicates are
		/// dropped case-insensitively, keeping the first spelling. For example, "abc ", "ABC" and "
		/// " give the single item "abc". If an element lacks the property, this throws.
		/// </summary>
		private static void UpdateComboBox(ComboBox combo, string property, GoodsGroupDescription data)
		{
			combo.Items.Clear();
			
			for (int i = 0; i < data.List.Count; ++i)
			{
					
				PropertyInfo propInfo = data.List[i].GetType().GetProperty(property);
				if (propInfo == null)
				{
					throw new Exception("Не найдено свойство \"" + property + "\"");
				}
				string value = propInfo.GetValue(data.List[i], null) as string;
				
				if (string.IsNullOrEmpty(value) || value.Trim() == "")
				{
					// не надо добавлять пустых элементов в списки
				}
				else
				{
					value = value.Trim();
					bool found = false;
					for (int j = 0; j < combo.Items.Count; ++j)
					{
						string item = combo.Items[j].ToString();

						if (item != null && item.ToUpper() == value.ToUpper())
						{
							found = true;
							break;
						}
					}
					
					if (!found)
					{
						combo.Items.Add(value);
					}
				}
			}
		}

		/// <summary>
		/// Forces uppercase typing in eGoodsMark by reaching the PART_EditableTextBox inside its
		/// template; if the template has no such part, nothing changes.
		/// </summary>
		private void g_Loaded(object sender, RoutedEventArgs e)
		{
			TextBox myTextBox = this.eGoodsMark.Template.FindName("PART_EditableTextBox", this.eGoodsMark) as TextBox;

			if (myTextBox != null)
			{
				myTextBox.CharacterCasing = CharacterCasing.Upper;
			}
		}

		/// <summary>
		/// Enter moves focus to the next field and Shift+Enter to the previous one. In both cases
		/// the sender is first passed to Utils.RefreshBinding and the key is marked handled. The
		/// early return stops the second block from also moving focus forward.
		/// </summary>
		private void ClassKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
				{
					Utils.RefreshBinding(sender);
					((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
					e.Handled = true;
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

		/// <summary>
		/// Closes the editor. A focused row whose GoodsName is empty is removed from the list
		/// first, then the LayerManager in Tag is asked to go back from this control's z-index.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			GoodsGroupInformation information = grid.View.FocusedRow as GoodsGroupInformation;
			if (information != null)
			{
			    if (string.IsNullOrEmpty(information.GoodsName))
			    {
			        DataSource.List.Remove(information);
			    }
			}
		    (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}

		/// <summary>
		/// Fills the unbound NumRow column with a 1-based number taken from the grid row handle, so
		/// numbering follows the displayed order. The row shown first has handle 0 and reads 1,
		/// whatever its list index.
		/// </summary>
		private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
			{
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
			}
		}

		private void DoUpdateComboBoxes()
		{
			UpdateComboBox(this.eGoodsMark, "GoodsModel", this.DataSource);
		}

		/// <summary>
		/// Appends a blank row tied to MainObject, selects it, gives keyboard focus to eGoodsMark
		/// and refreshes the model suggestions.
		/// </summary>
		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			GoodsGroupInformation information = new GoodsGroupInformation(DataSource.MainObject);
			DataSource.List.Add(information);
			view.FocusedRow = information;
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eGoodsMark);

            DoUpdateComboBoxes();
		}

		/// <summary>
		/// Asks for confirmation before removing the focused row. If that empties the list, a blank
		/// row is added and focused so the grid keeps at least one row.
		/// </summary>
		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			GoodsGroupInformation information = (grid.GetFocusedRow() as GoodsGroupInformation);
			if (information == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				DataSource.List.Remove(information);

				if (DataSource.List.Count == 0)
				{
					DataSource.List.Add(new GoodsGroupInformation(null));
					view.FocusedRow = DataSource.List[0];
				}

                DoUpdateComboBoxes();
            }
		}

		/// <summary>
		/// Asks only when the list has rows; on confirmation it leaves exactly one blank, focused
		/// row and refreshes the suggestions.
		/// </summary>
		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			GoodsGroupInformation information = (grid.GetFocusedRow() as GoodsGroupInformation);
			
			if (DataSource.List.Count > 0)
			{
				MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!",MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					DataSource.List.Clear();
					DataSource.List.Add(new GoodsGroupInformation(null));
					view.FocusedRow = DataSource.List[0];
				
                    DoUpdateComboBoxes();
                }
			}
		}

		/// <summary>
		/// Blocks typed input whose last character is not a digit.
		/// </summary>
		private void eGoodsYahre_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (!char.IsDigit(e.Text, e.Text.Length - 1))
			{
				e.Handled = true;
			}
		}
	}
}
