/*
 * Hosts a notification whose IsActivated flag defaults to true and is a dependency property, so it
 * can be bound or styled.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonLib.NewLogin.Components;

public partial class NotificationComponent : UserControl
{
    public static DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(NotificationComponent), new PropertyMetadata((object)true));

    public bool IsActivated
    {
        get => (bool)GetValue(IsActivatedProperty);
        set => SetValue(IsActivatedProperty, value);
    }

    public NotificationComponent()
    {
        InitializeComponent();
    }
}
