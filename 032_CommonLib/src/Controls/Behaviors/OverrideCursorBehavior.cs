/*
 * While the mouse is over the attached element, replaces the application-wide Mouse.OverrideCursor
 * with NewCursor, and puts back on leave the override that was in place at enter. A null NewCursor
 * therefore clears any override until the mouse leaves.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace CommonLib.Controls.Behaviors;

public class OverrideCursorBehavior: Behavior<UIElement>
{
    private Cursor _previousCursor;
    public Cursor NewCursor { get; set; }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.MouseEnter += OnMouseEnter;
        AssociatedObject.MouseLeave += OnMouseLeave;
    }
    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.MouseEnter -= OnMouseEnter;
        AssociatedObject.MouseLeave -= OnMouseLeave;
    }

    private void OnMouseEnter(object sender, MouseEventArgs e)
    {
        _previousCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = NewCursor;
    }
    private void OnMouseLeave(object sender, MouseEventArgs e)
    {
        Mouse.OverrideCursor = _previousCursor;
    }
}
