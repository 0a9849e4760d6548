using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Broker.StatementDT
{
    /// <summary>
    /// Поле выбора нескольких элементов (номеров товаров) из списка: подпись - ключ, значение - номер.
    /// Выбранное показывается строкой номеров ("1-3, 5") или "Все товары", когда выбраны все.
    /// </summary>
    public class MultiSelectComboBox : UserControl
    {
        public const string AllText = "Все товары";

        private readonly TextBox fText = new TextBox { IsReadOnly = true };
        private readonly ToggleButton fButton = new ToggleButton { Content = "▼", Width = 20 };
        private readonly StackPanel fList = new StackPanel();
        private readonly Popup fPopup;
        private Dictionary<string, object> fItemsSource = new Dictionary<string, object>();
        private Dictionary<string, object> fSelectedItems = new Dictionary<string, object>();
        private bool fUpdating;

        public MultiSelectComboBox()
        {
            fPopup = new Popup
            {
                PlacementTarget = fText,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                Child = new Border { BorderThickness = new Thickness(1), BorderBrush = SystemColors.ActiveBorderBrush, Background = SystemColors.WindowBrush, Child = new ScrollViewer { MaxHeight = 300, Content = fList } }
            };
            fButton.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IsOpen") { Source = fPopup, Mode = System.Windows.Data.BindingMode.TwoWay });
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(fButton, Dock.Right);
            panel.Children.Add(fButton);
            panel.Children.Add(fText);
            panel.Children.Add(fPopup);
            Content = panel;
        }

        /// <summary>
        /// Выбор изменён пользователем.
        /// </summary>
        public event EventHandler SelectedChanged;

        public Dictionary<string, object> ItemsSource
        {
            get { return fItemsSource; }
            set
            {
                fItemsSource = value ?? new Dictionary<string, object>();
                fSelectedItems = new Dictionary<string, object>();
                Rebuild();
            }
        }

        public Dictionary<string, object> SelectedItems
        {
            get { return fSelectedItems; }
            set
            {
                fSelectedItems = value ?? new Dictionary<string, object>();
                Rebuild();
            }
        }

        public string Text
        {
            get { return fText.Text; }
            set { fText.Text = value; }
        }

        /// <summary>
        /// Выбирает все элементы.
        /// </summary>
        public void SetAllGoodys()
        {
            fSelectedItems = fItemsSource.ToDictionary(p => p.Key, p => p.Value);
            Rebuild();
        }

        public void OpenDropDown()
        {
            fPopup.IsOpen = true;
        }

        private void Rebuild()
        {
            fUpdating = true;
            try
            {
                fList.Children.Clear();
                CheckBox all = new CheckBox { Content = AllText, Margin = new Thickness(2), IsChecked = IsAllSelected() };
                all.Click += delegate
                {
                    fSelectedItems = all.IsChecked == true ? fItemsSource.ToDictionary(p => p.Key, p => p.Value) : new Dictionary<string, object>();
                    Rebuild();
                    SelectedChanged?.Invoke(this, EventArgs.Empty);
                };
                fList.Children.Add(all);
                foreach (KeyValuePair<string, object> pair in fItemsSource)
                {
                    CheckBox box = new CheckBox { Content = pair.Key, Margin = new Thickness(2), IsChecked = fSelectedItems.ContainsKey(pair.Key) };
                    box.Click += delegate
                    {
                        if (box.IsChecked == true)
                        {
                            fSelectedItems[pair.Key] = pair.Value;
                        }
                        else
                        {
                            fSelectedItems.Remove(pair.Key);
                        }
                        Rebuild();
                        SelectedChanged?.Invoke(this, EventArgs.Empty);
                    };
                    fList.Children.Add(box);
                }
                fText.Text = SelectionText();
            }
            finally
            {
                fUpdating = false;
            }
        }

        private bool IsAllSelected()
        {
            return fItemsSource.Count > 0 && fItemsSource.Keys.All(fSelectedItems.ContainsKey);
        }

        /// <summary>
        /// "Все товары", номера по порядку с диапазонами ("1-3, 5") или подписи через ", ".
        /// </summary>
        private string SelectionText()
        {
            if (IsAllSelected())
            {
                return AllText;
            }
            if (fSelectedItems.Count == 0 || !fSelectedItems.Values.All(v => v is int))
            {
                return string.Join(", ", fSelectedItems.Keys);
            }
            List<int> nums = fSelectedItems.Values.Cast<int>().OrderBy(n => n).ToList();
            List<string> parts = new List<string>();
            int start = nums[0];
            int prev = nums[0];
            foreach (int num in nums.Skip(1).Concat(new[] { int.MinValue }))
            {
                if (num == prev + 1)
                {
                    prev = num;
                    continue;
                }
                parts.Add(start == prev ? start.ToString() : start + "-" + prev);
                start = prev = num;
            }
            return string.Join(", ", parts);
        }
    }
}
