using BrokerDataClasses;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace CommonLib.NewLogin.Components;

/// <summary>
/// Выбор настроек для переноса при входе в организацию или под другим пользователем.
/// </summary>
public partial class ImportUserSettings : Window
{
    private readonly ImportUserSettingsViewModel _viewModel;
        
    public ImportUserSettings(ImportUserSettingsViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _viewModel.RequestClose += delegate
        {
            Close();
        };
        DataContext = _viewModel;
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            // Marked handled so Escape closes the window instead of reaching the focused control.
            e.Handled = true;
            Close();
        }
        else
        {
            base.OnPreviewKeyDown(e);
        }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // Every way of closing passes through Decline. After a successful Apply it does nothing,
        // because IsCompleted is already set; while a transfer is awaited the window stays open.
        e.Cancel = !_viewModel.Decline();
        base.OnClosing(e);
    }
}
