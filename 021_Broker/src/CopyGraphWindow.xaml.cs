/*
 * Dialog that gathers which goods (numbered 1 to a given count) an operation should target, plus a
 * set of option checkboxes, and returns the choices to the caller through public members once
 * DialogResult is set. The caller passes the goods count and a type string, shows the dialog, then
 * reads Selected, pagestocopy, the checkbox flags and SelectedPartNum. OK validates the typed
 * range text through ParsePages, which fills pagestocopy; the list is then filtered, sorted and
 * deduplicated before the dialog closes. A keystroke filter limits the range box to digits,
 * hyphens and commas, and FormatNumberRanges builds the same compact text from a list of numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker
{
	/// <summary>
	/// Interaction logic for CopyGraphWindow.xaml
	/// </summary>
	public partial class CopyGraphWindow : Window
	{
		/// <summary>
		/// Zero-based index of the item picked in cb_good, set only when OK succeeds; index 0 is
		/// item 1.
		/// </summary>
		public int Selected { get; set; }
		/// <summary>
		/// Number of goods; -1 makes bOK_Click skip range validation entirely.
		/// </summary>
		private readonly Int32 _count;
		/// <summary>
		/// Numbers parsed from RangeofGoodies; ParsePages replaces the whole list on each call, so
		/// it is meaningful only after the dialog returns true.
		/// </summary>
		public List<int> pagestocopy = new List<int>();
		/// <summary>
		/// Single characters accepted by RangeofGoodies_PreviewTextInput, each compared whole
		/// against the typed text.
		/// </summary>
		private readonly string[] _patern = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "," };

		/// <summary>
		/// _t picks the layout: any value other than "GTD" hides chkGr31_1, "Transit" also hides
		/// the property group and disables several options, and every non-Transit value hides
		/// chkG40PrevDocCode.
		/// </summary>
		public CopyGraphWindow(Int32 count, string _t="GTD")
		{
			_count = count;
			InitializeComponent();
			if (_t!= "GTD")
			{
				chkGr31_1.Visibility = Visibility.Collapsed;
			}
			if (_t == "Transit")
			{//если транзит, то отключаю копирование по параметрам
				grBox_copyProperties.Visibility = Visibility.Collapsed ;
				 chkGr31_1.IsEnabled =false ;
				 chkGr31_2.IsEnabled =false ;
				 chkGr31_5.IsEnabled= false ;
				 chkGr31_6.IsEnabled =false ;
				 chkGr31_7.IsEnabled=false ;
				 StackPanel_g30.IsEnabled =false ;
				 chkG43.IsEnabled=false ;
                Height = 395;
			}
			else chkG40PrevDocCode.Visibility = Visibility.Collapsed;
			// Offers items 1..count; Math.Max keeps a count of -1 from making Enumerable.Range
			// throw, leaving the list empty instead.
			cb_good.ItemsSource = Enumerable.Range(1, Math.Max(_count, 0));
			cb_good.SelectedIndex = 0;
		} // CopyGraphWindow

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		} // bCancel_Click

		private void Msg(string msg)
		{
		  	MessageBox.Show(msg, "Внимание", MessageBoxButton.OK, MessageBoxImage.Error );
		}

		private void bOK_Click( object sender, RoutedEventArgs e )
		{
			// With a count of -1 or the copy-all choice, the dialog closes at once with the
			// current combo selection.
			if (_count != -1) //если -1 то ранг не требуется
		  	if ( rbCopySelected.IsChecked.HasValue )
			{
				if (rbCopySelected.IsChecked.Value)
				{
					if (!ParsePages())
					{
						Msg("Неправильно указан диапазон выбора товаров.");
						return;
					}
					if (pagestocopy.Count == 0)
					{
						Msg("Необходимо указать хотя бы 1 товар,\nили выбрать \"Копировать на все товары\".");
						return;
					}
					// Drops zero and negative numbers, sorts and removes duplicates; "3,0,2-3"
					// parses to 0,2,3,3 and ends as 2,3.
					pagestocopy = (from s in pagestocopy
								   where s > 0
								   orderby s
								   select s).Distinct().ToList();
					// Checked again because input such as "0" parses fine but leaves nothing after
					// filtering.
					if (pagestocopy.Count == 0)
					{
						Msg("Необходимо указать хотя бы 1 товар,\nили выбрать \"Копировать на все товары\".");
						return;
					}
					// The list is sorted, so Max is its last element and is checked against the
					// goods count.
					if (pagestocopy.Max() > _count)
					{
						Msg("Неправильно указан диапазон выбора товаров:\nмаксимально возможное значение товара - " + _count.ToString() + ".");
						return;
					}
				}
			}
			
			Selected = cb_good.SelectedIndex;
			DialogResult = true;

		} // bOK_Click

		/// <summary>
		/// Splits the text on commas; a plain integer is added as is, and a piece holding a hyphen
		/// and at least three characters is split into two integers whose inclusive range is added,
		/// with bounds swapped when reversed. For example "5-3,7" adds 3,4,5,7. An empty piece,
		/// such as one left by a trailing comma, or any unparsable piece makes the method return
		/// false.
		/// </summary>
		private bool ParsePages()
		{
			pagestocopy = new List<int>();
			var parts = RangeofGoodies.Text.Split(Convert.ToChar(","));

			if (!parts.Any())
				return false;

			var result = true;
			// Pieces run in string order, which bOK_Click's later sort makes harmless; once result
			// is false every remaining piece is skipped.
			parts.OrderBy(s => s).ToList().ForEach(s =>
			{
				int num;
				if (!result || s.Length == 0)
				{
					result = false;
					return;
				}

				// Shorter hyphenated pieces such as "-5" fall through to int.TryParse as a
				// negative number, which bOK_Click then discards.
				if (s.Contains("-") && s.Length >= 3)
				{
					var range = s.Split(Convert.ToChar("-"));
					int num2;
					// Exactly two parts are required, so "1-2-3" is rejected.
					if ((range.Count() != 2) || (!int.TryParse(range[0], out num) || !int.TryParse(range[1], out num2)))
					{
						result = false;
						return;
					}
					if (num > num2) //если порядок неправильный, то меняем местами
					{
						var b = num2;
						num2 = num;
						num = b;
					}
					for (var k = num; k <= num2; k++)
						pagestocopy.Add(k);
				}
				else if (int.TryParse(s, out num))
					pagestocopy.Add(num);
				else
					result = false;
			});
			return result;
		}

		/// <summary>
		/// An unchecked or indeterminate checkbox reads as false.
		/// </summary>
		public bool G40Checked { get { return chkG40.IsChecked == true; } }
		public bool G40PrevProcCodeChecked { get { return chkG40PrevDocCode.IsChecked == true; } }
		public bool G44Checked { get { return chkG44.IsChecked == true; } }
		public bool ContainersChecked { get { return chkContainers.IsChecked == true; } }
		public bool ClearBeforeCopy { get { return chkClearBeforeCopy.IsChecked == true; } }


		public void SetVisisbleNumParts()
		{
			stackNumParts.Visibility = Visibility.Visible;
		}
		/// <summary>
		/// Puts an "all parts" entry first, then the given numbers, and selects that first entry;
		/// [2,5] yields three choices.
		/// </summary>
		public void SetNumParts(List<int> nums)
		{
			var items = new List<string>();
			items.Add("На все партии");
			items.AddRange(nums.Select(a => a.ToString()));
			cbNumPart.ItemsSource = items;
			cbNumPart.SelectedIndex = 0;
		}
		/// <summary>
		/// Returns the chosen part number, or -1 when nothing is selected or the "all parts" entry
		/// is chosen.
		/// </summary>
		public int SelectedPartNum
		{
			get
			{
                if (cbNumPart.SelectedItem != null && (string)cbNumPart.SelectedItem != "На все партии")
					return Convert.ToInt32((string)cbNumPart.SelectedItem);
				return -1;
			}
		}

		private void RangeofGoodies_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Marking the event handled makes the TextBox ignore typed text that is not one of the
			// allowed characters.
			if (!_patern.Contains(e.Text))
				e.Handled = true;
		}


		/// <summary>
		/// Removes duplicates, sorts, and collapses runs of consecutive values into "start-end"
		/// joined by ", "; [5,1,2,3,3,7] gives "1-3, 5, 7", and null or empty gives an empty
		/// string.
		/// </summary>
		public static string FormatNumberRanges(List<int> numbers)
		{
			if (numbers == null || numbers.Count == 0) return "";

			List<int> sorted = numbers.Distinct().OrderBy(n => n).ToList();
			List<string> ranges = new List<string>();
			int start = sorted[0];
			int end = sorted[0];

			for (int i = 1; i < sorted.Count; i++)
			{
				// Extends the current run while the next value is exactly one more than its end.
				if (sorted[i] == end + 1)
				{
					end = sorted[i];
				}
				else
				{
					ranges.Add(start == end ? $"{start}" : $"{start}-{end}");
					start = sorted[i];
					end = sorted[i];
				}
			}

			// The last run is never closed inside the loop, so it is added here.
			ranges.Add(start == end ? $"{start}" : $"{start}-{end}");
			return String.Join(", ", ranges);
		}
	}
}
