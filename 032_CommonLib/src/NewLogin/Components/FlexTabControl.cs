/*
 * Works out one equal width for every tab by dividing the control's actual width by the number of
 * tab containers, and publishes it through the read-only CalculatedTabWidth for templates to bind
 * to. The width is recomputed whenever the size changes, the container generator changes status,
 * items change, a generated tab's visibility changes, or either flag changes. While flex is off,
 * there are no items or the width is zero, the result is NaN. Visibility handlers are attached as
 * containers are prepared and removed as they are cleared, so a released container stops
 * triggering recalculation.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CommonLib.NewLogin.Components;

public class FlexTabControl : TabControl
{
    public static readonly DependencyProperty IsFlexEnabledProperty =
        DependencyProperty.Register(
            nameof(IsFlexEnabled),
            typeof(bool),
            typeof(FlexTabControl),
            new PropertyMetadata(false, OnRecalculateRequired));

    public static readonly DependencyProperty IsOnlyVisibleFlexProperty =
        DependencyProperty.Register(
            nameof(IsOnlyVisibleFlex),
            typeof(bool),
            typeof(FlexTabControl),
            new PropertyMetadata(false, OnRecalculateRequired));

    private static readonly DependencyPropertyKey CalculatedTabWidthPropertyKey =
        DependencyProperty.RegisterReadOnly(
            nameof(CalculatedTabWidth),
            typeof(double),
            typeof(FlexTabControl),
            new PropertyMetadata(double.NaN));

    public static readonly DependencyProperty CalculatedTabWidthProperty = CalculatedTabWidthPropertyKey.DependencyProperty;

    public bool IsFlexEnabled
    {
        get => (bool)GetValue(IsFlexEnabledProperty);
        set => SetValue(IsFlexEnabledProperty, value);
    }

    public bool IsOnlyVisibleFlex
    {
        get => (bool)GetValue(IsOnlyVisibleFlexProperty);
        set => SetValue(IsOnlyVisibleFlexProperty, value);
    }

    public double CalculatedTabWidth
    {
        get => (double)GetValue(CalculatedTabWidthProperty);
        private set => SetValue(CalculatedTabWidthPropertyKey, value);
    }

    public FlexTabControl()
    {
        // A new ActualWidth changes every tab's share.
        SizeChanged += delegate
        {
            RecalculateWidth();
        };
        // Containers may not exist when items first change; this handler repeats the calculation
        // once generation finishes.
        base.ItemContainerGenerator.StatusChanged += delegate
        {
            RecalculateWidth();
        };
    }

    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnItemsChanged(e);
        RecalculateWidth();
    }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        if (element is TabItem tabItem)
        {
            // Showing or hiding a single tab redistributes the width when only visible tabs are
            // counted.
            tabItem.IsVisibleChanged += OnTabItemVisibilityChanged;
        }
    }

    protected override void ClearContainerForItemOverride(DependencyObject element, object item)
    {
        base.ClearContainerForItemOverride(element, item);
        if (element is TabItem tabItem)
        {
            // Detached so a container that is removed or reused no longer calls back into this
            // control.
            tabItem.IsVisibleChanged -= OnTabItemVisibilityChanged;
        }
    }

    private void OnTabItemVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        RecalculateWidth();
    }

    private void RecalculateWidth()
    {
        // Resets to NaN instead of keeping a stale width when flex is turned off, items are
        // emptied, or the control has no width yet.
        if (!IsFlexEnabled || base.Items.Count == 0 || base.ActualWidth == 0.0)
        {
            CalculatedTabWidth = double.NaN;
            return;
        }
        // Returns without changing the value, so the previous width stays until the generator's
        // StatusChanged handler calls again.
        if (base.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
        {
            return;
        }
        int tabCount = 0;
        foreach (object item in base.Items)
        {
            // Items without a generated TabItem container are not counted.
            if (base.ItemContainerGenerator.ContainerFromItem(item) is TabItem tabItem)
            {
                // Only Visibility.Visible is counted, so both Hidden and Collapsed tabs give up
                // their share.
                if (IsOnlyVisibleFlex)
                {
                    if (tabItem.Visibility == Visibility.Visible)
                    {
                        tabCount++;
                    }
                }
                else
                {
                    tabCount++;
                }
            }
        }
        // If no tab qualifies, for example when every tab is hidden, the previous width is kept.
        if (tabCount > 0)
        {
            // For example, a width of 600 with 3 counted tabs gives 600 / 3 - 0.4 = 199.6 per tab.
            CalculatedTabWidth = base.ActualWidth / tabCount - 0.4;
        }
    }

    private static void OnRecalculateRequired(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((FlexTabControl)d).RecalculateWidth();
    }
}
