/*
 * Builds a choice dialog from XAML plus one button per option, and records which button was
 * pressed. Each button's click stores its option's Value in SelectedValue and sets DialogResult to
 * true, which closes the window when it was opened with ShowDialog.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses.Service.Dialogs;

namespace CommonLib.Services.Dialogs
{
    /// <summary>
    /// Окно выбора из нескольких кнопок; SelectedValue — значение нажатой кнопки.
    /// </summary>
    public partial class DialogWindow : Window
    {
        public DialogWindow(string title, string message, DialogIcon icon, DialogLayoutOptions layout, DialogWindowOption[] options)
        {
            InitializeComponent();
            Title = title;
            MessageText.Text = message;
            // Icon values not listed here show no glyph.
            IconText.Text = icon switch
            {
                DialogIcon.Information => "ℹ",
                DialogIcon.Warning => "⚠",
                DialogIcon.Error => "⛔",
                DialogIcon.Question => "?",
                _ => string.Empty,
            };
            ButtonsPanel.HorizontalAlignment = layout.PrimaryPlacement == PrimaryPlacement.Left ? HorizontalAlignment.Left : HorizontalAlignment.Right;
            // Кнопка отмены ставится последней (справа), когда так задано.
            var ordered = layout.CancelOnRight ? options.OrderBy(o => o.IsCancel) : options.AsEnumerable();
            foreach (DialogWindowOption option in ordered)
            {
                Button button = new Button
                {
                    Content = option.Label,
                    IsDefault = option.IsDefault,
                    IsCancel = option.IsCancel,
                    FontWeight = option.Emphasis ? FontWeights.Bold : FontWeights.Normal,
                    MinWidth = 80,
                    Margin = new Thickness(4, 0, 4, 0),
                };
                // Each foreach iteration captures its own option, so every button returns its own
                // value.
                button.Click += (s, e) =>
                {
                    SelectedValue = option.Value;
                    DialogResult = true;
                };
                ButtonsPanel.Children.Add(button);
            }
        }

        /// <summary>
        /// Stays null if the window is closed without pressing a button.
        /// </summary>
        public object SelectedValue { get; private set; }
    }
}
