/*
 * Shows check results in a read-only grid whose fixed columns bind by name to ELFunctionResult
 * properties. A caller fills it by assigning DataSource, and the Close button or the Escape key
 * closes it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BrokerDataClasses
{
    /// <summary>
    /// Результаты форматно-логического контроля (ФЛК) электронной копии: уровень, товар, графа и
    /// сообщение каждой найденной ошибки.
    /// </summary>
    public class ELFLKWindow : Window
    {
        /// <summary>
        /// The constructor adds the columns by hand, so auto-generation is off to keep the other
        /// ELFunctionResult properties out of the grid.
        /// </summary>
        private readonly DataGrid fGrid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true };

        public ELFLKWindow()
        {
            Title = "Результаты проверки электронной копии";
            Width = 800;
            Height = 450;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            AddColumn("Уровень", nameof(ELFunctionResult.CriticalLevel), 90);
            AddColumn("Товар", nameof(ELFunctionResult.GoodyNum), 60);
            AddColumn("Графа", nameof(ELFunctionResult.Component), 120);
            // Star width gives the message column whatever width the three fixed columns leave.
            fGrid.Columns.Add(new DataGridTextColumn { Header = "Сообщение", Binding = new Binding(nameof(ELFunctionResult.Message)), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            // IsCancel makes Escape press this button, so the window also closes from the
            // keyboard.
            Button close = new Button { Content = "Закрыть", Width = 90, Margin = new Thickness(6), HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true };
            close.Click += delegate { Close(); };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(close, Dock.Bottom);
            panel.Children.Add(close);
            // The grid is added last because a DockPanel by default fills its last child, which
            // gives the grid all the space above the docked button.
            panel.Children.Add(fGrid);
            Content = panel;
        }

        public BindingList<ELFunctionResult> DataSource
        {
            get { return fGrid.ItemsSource as BindingList<ELFunctionResult>; }
            set { fGrid.ItemsSource = value; }
        }

        private void AddColumn(string header, string path, double width)
        {
            fGrid.Columns.Add(new DataGridTextColumn { Header = header, Binding = new Binding(path), Width = width });
        }
    }
}
