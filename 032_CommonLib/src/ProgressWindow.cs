/*
 * Builds a fixed-width, topmost, centred tool window in code, with the message above a 0-100 bar
 * in one StackPanel. The IProgress and page methods drive it through SetText and SetValue. The
 * caption constructor relies on Content being that StackPanel.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonLib
{
    /// <summary>
    /// Окно хода долгой операции: сообщение и полоса хода (0-100). Показывается немодально и закрывается вызывающим.
    /// isAsync: работа идёт без отчёта о проценте, полоса бежит сама.
    /// </summary>
    public partial class ProgressWindow : Window
    {
        private readonly TextBlock fText;
        private readonly ProgressBar fBar;

        public ProgressWindow(bool isAsync, string strMessage)
        {
            Width = 360;
            SizeToContent = SizeToContent.Height;
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;
            fText = new TextBlock { Text = strMessage, Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };
            // An indeterminate bar animates on its own, so SetValue shows no visible change while
            // isAsync is true.
            fBar = new ProgressBar { Height = 18, Margin = new Thickness(10, 0, 10, 10), Maximum = 100, IsIndeterminate = isAsync };
            var panel = new StackPanel();
            panel.Children.Add(fText);
            panel.Children.Add(fBar);
            Content = panel;
        }

        public void SetText(string text)
        {
            fText.Text = text;
        }

        public void SetValue(double percentage)
        {
            // WPF clamps Value to the bar's 0-100 range, so 150 shows a full bar.
            fBar.Value = percentage;
        }
    }
}
