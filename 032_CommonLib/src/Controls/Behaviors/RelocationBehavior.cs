/*
 * Moves an element out of its place in the tree into a ContentControl given by the TargetContainer
 * attached property, and can put it back. A change of TargetContainer moves the element at once if
 * it is loaded, otherwise on its next Loaded event. Before the first move, the element's logical
 * parent, and its index if that parent is a Panel, are recorded on the element itself. Setting
 * TargetContainer to null restores the element there when RestoreToOriginalOnNull is true.
 * PreserveDataContext, OverwriteAllowed and keyboard-focus handling shape each move.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace CommonLib.Controls.Behaviors;

public static class RelocationBehavior
{
    // --- AttachedProperty definitions ---
    public static readonly DependencyProperty TargetContainerProperty =
        DependencyProperty.RegisterAttached(
            "TargetContainer",
            typeof(ContentControl),
            typeof(RelocationBehavior),
            new PropertyMetadata(null, OnTargetContainerChanged));

    /// <summary>
    /// When true, a DataContext that the move changed is set back to its earlier value; a null
    /// DataContext is never restored.
    /// </summary>
    public static readonly DependencyProperty PreserveDataContextProperty =
        DependencyProperty.RegisterAttached(
            "PreserveDataContext",
            typeof(bool),
            typeof(RelocationBehavior),
            new PropertyMetadata(false));

    // Backwards internal behavior: restore to original if TargetContainer change -> null
    public static readonly DependencyProperty RestoreToOriginalOnNullProperty =
        DependencyProperty.RegisterAttached(
            "RestoreToOriginalOnNull",
            typeof(bool),
            typeof(RelocationBehavior),
            new PropertyMetadata(true));

    /// <summary>
    /// When false, moving into a placeholder that holds another FrameworkElement throws
    /// InvalidOperationException instead of clearing it.
    /// </summary>
    public static readonly DependencyProperty OverwriteAllowedProperty =
        DependencyProperty.RegisterAttached(
            "OverwriteAllowed",
            typeof(bool),
            typeof(RelocationBehavior),
            new PropertyMetadata(true));

    // Internal storage of original placement
    private static readonly DependencyProperty OriginalPlacementProperty =
        DependencyProperty.RegisterAttached(
            "OriginalPlacement",
            typeof(OriginalPlacement),
            typeof(RelocationBehavior),
            new PropertyMetadata(null));

    /// <summary>
    /// Parent is the logical parent at the first move; IndexInPanel stays -1 unless that parent is
    /// a Panel.
    /// </summary>
    private class OriginalPlacement
    {
        public DependencyObject? Parent;
        public int IndexInPanel = -1;
    }

    // --- Accessors ---
    public static void SetTargetContainer(DependencyObject d, ContentControl value) => d.SetValue(TargetContainerProperty, value);
    public static ContentControl? GetTargetContainer(DependencyObject d) => (ContentControl?)d.GetValue(TargetContainerProperty);

    public static void SetPreserveDataContext(DependencyObject d, bool value) => d.SetValue(PreserveDataContextProperty, value);
    public static bool GetPreserveDataContext(DependencyObject d) => (bool)d.GetValue(PreserveDataContextProperty);

    public static void SetRestoreToOriginalOnNull(DependencyObject d, bool value) => d.SetValue(RestoreToOriginalOnNullProperty, value);
    public static bool GetRestoreToOriginalOnNull(DependencyObject d) => (bool)d.GetValue(RestoreToOriginalOnNullProperty);

    public static void SetOverwriteAllowed(DependencyObject d, bool value) => d.SetValue(OverwriteAllowedProperty, value);
    public static bool GetOverwriteAllowed(DependencyObject d) => (bool)d.GetValue(OverwriteAllowedProperty);

    private static OriginalPlacement? GetOriginalPlacement(DependencyObject d) => (OriginalPlacement?)d.GetValue(OriginalPlacementProperty);
    private static void SetOriginalPlacement(DependencyObject d, OriginalPlacement? val) => d.SetValue(OriginalPlacementProperty, val);

    // --- Event hook ---
    private static void OnTargetContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement target) return;

        // An unloaded element waits through a handler that removes itself after one run and reads
        // TargetContainer only then, so the latest value wins. Extra handlers from several changes
        // before load find the element already in place and return.
        if (target.IsLoaded)
        {
            PerformRelocation(target, GetTargetContainer(target));
        }
        else
        {
            RoutedEventHandler? loaded = null;
            loaded = (_, __) =>
            {
                target.Loaded -= loaded!;
                PerformRelocation(target, GetTargetContainer(target));
            };
            target.Loaded += loaded;
        }
    }

    /// <summary>
    /// Order matters: placement is recorded before anything moves, focus is sampled before removal,
    /// and the old parent link is cut before the element becomes content, because a WPF element can
    /// have only one logical parent.
    /// </summary>
    private static void PerformRelocation(FrameworkElement targetElement, ContentControl? placeholder)
    {
        // Record original placement (once)
        EnsureOriginalPlacementRecorded(targetElement);

        // If placeholder null -> optional restore behavior
        if (placeholder == null)
        {
            // Without restore, a null placeholder leaves the element wherever it currently is.
            if (GetRestoreToOriginalOnNull(targetElement))
                RestoreToOriginal(targetElement);
            return;
        }

        // If already inside
        if (targetElement.Parent == placeholder)
            return;

        // Overwrite check
        if (placeholder.Content is FrameworkElement existing && existing != targetElement)
        {
            // Content that isn't a FrameworkElement skips this check and is simply replaced by the
            // assignment below.
            if (!GetOverwriteAllowed(targetElement))
            {
                throw new InvalidOperationException($"Placeholder '{placeholder.Name}' is already occupied.");
            }
            // Clearing old content
            placeholder.Content = null;
        }

        // Preserve focus
        var focused = Keyboard.FocusedElement as DependencyObject;
        // Sampled before removal, since taking the element out of the tree can move keyboard focus
        // away from it.
        bool focusInside = focused != null && IsDescendantOf(focused, targetElement);

        // Preserve DataContext if requested
        object? savedDataContext = null;
        if (GetPreserveDataContext(targetElement))
            savedDataContext = targetElement.DataContext;

        // Do move
        RemoveFromVisualTree(targetElement);
        placeholder.Content = targetElement;

        // Restore DataContext (if was overwritten during move (happens sometimes))
        if (savedDataContext != null && targetElement.DataContext != savedDataContext)
            targetElement.DataContext = savedDataContext;

        // Focus restoration: suspend via Dispatcher if still needed
        if (focusInside)
        {
            // Input priority runs after pending layout, render and Loaded work; the previously
            // focused element is preferred, with the moved element as fallback.
            targetElement.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                if (focused is IInputElement ii)
                    ii.Focus();
                else
                    targetElement.Focus();
            }));
        }
    }

    private static void EnsureOriginalPlacementRecorded(FrameworkElement element)
    {
        // Recorded only once, so after several moves a restore goes back to the very first parent,
        // not to an intermediate placeholder.
        if (GetOriginalPlacement(element) != null) return;

        var placement = new OriginalPlacement { Parent = element.Parent };

        // If logical parent is a panel, note original index for positional restore (optional).
        if (element.Parent is Panel p)
            placement.IndexInPanel = p.Children.IndexOf(element);

        SetOriginalPlacement(element, placement);
    }

    private static void RestoreToOriginal(FrameworkElement element)
    {
        var placement = GetOriginalPlacement(element);
        // Nothing happens if no placement was recorded or the element had no parent when it was
        // recorded.
        if (placement?.Parent == null) return;

        RemoveFromVisualTree(element);

        switch (placement.Parent)
        {
            case ContentControl cc:
                cc.Content = element;
                break;
            case Decorator dec:
                dec.Child = element;
                break;
            case ContentPresenter cpres:
                cpres.Content = element;
                break;
            case Panel panel:
                // The saved index is clamped: -1 or a value past the end appends. Example: index 3
                // with two children left inserts at 2.
                int idx = placement.IndexInPanel is >= 0 && placement.IndexInPanel <= panel.Children.Count
                    ? placement.IndexInPanel
                    : panel.Children.Count;
                panel.Children.Insert(idx, element);
                break;
        }
    }

    /// <summary>
    /// Climbs visual parents for Visual and Visual3D nodes and falls back to the logical parent
    /// when there is none, until it reaches the ancestor or the top.
    /// </summary>
    private static bool IsDescendantOf(DependencyObject child, DependencyObject ancestor)
    {
        DependencyObject? cur = child;
        while (cur != null)
        {
            if (ReferenceEquals(cur, ancestor))
                return true;
            cur = (cur is Visual || cur is Visual3D ? VisualTreeHelper.GetParent(cur) : null) ?? LogicalTreeHelper.GetParent(cur);
        }
        return false;
    }

    private static void RemoveFromVisualTree(FrameworkElement element)
    {
        // Uses the logical Parent; content-style parents are cleared only while they still hold
        // this element.
        switch (element.Parent)
        {
            case ContentControl cc when ReferenceEquals(cc.Content, element):
                cc.Content = null;
                break;
            case Decorator dec when ReferenceEquals(dec.Child, element):
                dec.Child = null;
                break;
            case ContentPresenter cpres when ReferenceEquals(cpres.Content, element):
                cpres.Content = null;
                break;
            case Panel panel:
                panel.Children.Remove(element);
                break;
            default:
                break;
        }
    }
}
