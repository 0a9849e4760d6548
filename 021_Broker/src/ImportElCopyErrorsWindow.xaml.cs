/*
 * Shows the errors from loading an electronic copy in a grid and saves them as a UTF-8 text file.
 * Each error is written as its title line followed by its details line.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.IO;
using BrokerDataClasses;
using Microsoft.Win32;

namespace Broker;

public partial class ImportElCopyErrorsWindow
{
    private readonly List<ImportError> _errors;

    public ImportElCopyErrorsWindow(List<ImportError> errors)
    {
        InitializeComponent();

        _errors = errors;
        grid.ItemsSource = errors;
    }

    private void bSaveToFile_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new SaveFileDialog
        {
            FileName = "Ошибки загрузки электронной копии",
            Filter = "*.txt|*.txt",
        };

        if (dialog.ShowDialog(this) == true)
        {
            var sb = new StringBuilder();
            foreach (var error in _errors)
            {
                // Puts a blank line between entries, but not before the first one.
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }

                sb.AppendLine(error.Title);
                sb.AppendLine(error.Details);
            }
            File.WriteAllText(dialog.FileName, sb.ToString(), Encoding.UTF8);
        }
    }
}
