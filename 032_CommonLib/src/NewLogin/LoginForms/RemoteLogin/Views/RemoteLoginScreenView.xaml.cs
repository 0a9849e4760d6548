/*
 * Drives keyboard focus through the remote login screen: employee combo, PIN box, workplace combo,
 * then the sign-in button. On load, focus goes to the PIN box if a real employee is already
 * chosen, and to the employee combo otherwise. Enter in either combo is handled here: the first
 * press opens the list and the next commits the highlighted item. Closing the employee list with a
 * real employee, or finishing the PIN, moves focus on. Every focus move is queued on the
 * Dispatcher at Input priority, so it runs after layout and rendering have finished.
 */
using CommonLib.NewLogin.Components;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonLib.NewLogin.LoginForms.RemoteLogin.Views
{
    /// <summary>
    /// Interaction logic for RemoteLoginScreenView.xaml
    /// </summary>
    public partial class RemoteLoginScreenView : UserControl
    {
        /// <summary>
        /// An employee-list entry whose OverriddenName equals this text counts as no employee
        /// chosen.
        /// </summary>
        private const string NotInListItemName = "Не нашли себя в списке?";

        public RemoteLoginScreenView()
        {
            InitializeComponent();
            Loaded += RemoteLoginScreenView_Loaded;
        }

        private void RemoteLoginScreenView_Loaded(object sender, RoutedEventArgs e)
        {
            if (RemoteLoginPinBox != null)
            {
                // Чтобы не подписаться дважды
                RemoteLoginPinBox.MoveNextRequested -= RemoteLoginPinBox_MoveNextRequested;
                // Loaded fires again each time the view is re-attached to the visual tree;
                // removing the handler first leaves exactly one subscription.
                RemoteLoginPinBox.MoveNextRequested += RemoteLoginPinBox_MoveNextRequested;
            }

            // Фокус - после полной отрисовки
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsEmployeeSelected())
                {
                    RemoteLoginPinBox?.Focus();
                }
                else
                {
                    RemoteUserComboBox?.Focus();
                }
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private bool IsEmployeeSelected()
        {
            var vm = DataContext as CommonLib.NewLogin.LoginForms.RemoteLogin.ViewModels.RemoteLoginFormViewModel;
            // Returns false when the DataContext is missing or of another type, when nothing is
            // selected, or when the sentinel entry is selected.
            return vm != null
                   && vm.SelectedRemoteUser != null
                   && vm.SelectedRemoteUser.OverriddenName != NotInListItemName;
        }

        private void RemoteLoginPinBox_MoveNextRequested(object sender, EventArgs e)
        {
            // ENTER на последней ячейке PINBox - фокус в комбобокс Workplase
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                WorkplaceComboBox?.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void RemoteUserComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Если нажат Enter - обрабатываем его сами, чтобы фокус не ушёл в следующий контрол
            if (e.Key == Key.Return)
            {
                if (sender is ComboBox combo)
                {
                    e.Handled = true;

                    // The first Enter only opens the list; a second Enter commits and closes it.
                    if (!combo.IsDropDownOpen)
                    {
                        combo.IsDropDownOpen = true;
                        return;
                    }

                    // Ищем подсвеченный ComboBoxItem
                    var selectedItem = GetKeyboardFocusedItem(combo);
                    // If no item holds keyboard focus (for example, the list is open but
                    // untouched), the current selection is kept.
                    if (selectedItem != null)
                    {
                        combo.SelectedItem = selectedItem;
                    }

                    combo.IsDropDownOpen = false;
                }
            }
        }

        private void WorkplaceComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Если нажат Enter - обрабатываем его сами, чтобы фокус не ушёл в следующий контрол
            if (e.Key == Key.Return)
            {
                if (sender is ComboBox combo)
                {
                    e.Handled = true;

                    // Если выпадающий список ещё не открыт - откроем
                    if (!combo.IsDropDownOpen)
                    {
                        // With an empty list Enter is still swallowed, so focus stays on the
                        // combo.
                        if (combo.Items.Count == 0)
                        {
                            return;
                        }

                        // With exactly one workplace, Enter picks index 0 and jumps to the sign-in
                        // button without opening the list.
                        if (combo.Items.Count == 1)
                        {
                            // Если доступен только один вариант - то сразу его задействуем
                            combo.SelectedIndex = 0;
                            SignInButton?.Focus();
                        }
                        else
                        {
                            combo.IsDropDownOpen = true;
                        }

                        return;
                    }

                    // Ищем подсвеченный ComboBoxItem
                    var selectedItem = GetKeyboardFocusedItem(combo);
                    if (selectedItem != null)
                    {
                        combo.SelectedItem = selectedItem;
                    }

                    combo.IsDropDownOpen = false;

                    // Перемещаем фокус вниз
                    if (combo.SelectedItem == null)
                    {
                        // Without a selection, focus stays on the combo so a workplace must be
                        // chosen first.
                        return;
                    }

                    SignInButton?.Focus();
                }
            }
        }

        // Метод для нахождения элемента с клавиатурным фокусом в ComboBox
        private static object GetKeyboardFocusedItem(ComboBox combo)
        {
            // Returns the first item whose container holds keyboard focus, or null. Containers are
            // generated only for realized items, so ContainerFromIndex can return null, and those
            // items are skipped.
            for (int i = 0; i < combo.Items.Count; i++)
            {
                var container = combo.ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
                if (container != null && container.IsKeyboardFocusWithin)
                {
                    return combo.Items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Успешный выбор сотрудника стреолкой вниз, перемещает логику на ввод ПИН-кода
        /// </summary>
        private void RemoteUserComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // When the list closes on the sentinel entry or on nothing, focus stays on the
            // employee combo.
            if (!IsEmployeeSelected())
            {
                return;
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                RemoteLoginPinBox?.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }
    }
}
