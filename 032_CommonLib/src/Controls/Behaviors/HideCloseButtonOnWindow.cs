/*
 * Removes a window's system menu, and with it the title-bar close button, by clearing the
 * WS_SYSMENU bit in the window style through user32 once the window has loaded.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Xaml.Behaviors;

namespace CommonLib.Controls.Behaviors;

public class HideCloseButtonOnWindow: Behavior<Window>
{
    private const int GWL_STYLE = -16;
    private const int WS_SYSMENU = 0x00080000;
    [DllImport("user32.dll", SetLastError = true)]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.Loaded += OnLoaded;
    }
    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= OnLoaded;
        base.OnDetaching();
    }
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The native handle exists by Loaded; the style is read, masked and written back, so all
        // other style bits stay as they were.
        IntPtr hwnd = new WindowInteropHelper(AssociatedObject).Handle;
        int style = GetWindowLong(hwnd, GWL_STYLE);
        SetWindowLong(hwnd, GWL_STYLE, style & ~WS_SYSMENU);
    }
}
