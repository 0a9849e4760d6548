/*
 * Lets the IsActive dependency property drive Visibility through its change callback: true shows
 * the control and false collapses it. The callback runs only when the value changes, so until
 * IsActive is first set, the control keeps whatever Visibility it already has.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonLib.Controls
{
    /// <summary>
    /// Индикатор загрузки: виден, пока IsActive.
    /// </summary>
    public partial class LoadingIndicator : UserControl
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(LoadingIndicator),
                new PropertyMetadata(false, (d, e) => ((LoadingIndicator)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public LoadingIndicator()
        {
            InitializeComponent();
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }
    }
}
