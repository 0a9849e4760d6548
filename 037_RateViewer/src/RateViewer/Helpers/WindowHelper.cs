/*
 * WPF window helpers. They find a control's window, set a 16x16 title-bar icon taken from the
 * running executable, and remove the minimize button by clearing a Win32 style bit.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace RateViewer.Helpers
{
    public static class WindowHelper
    {
        /// <summary>
        /// GWL_STYLE selects the window style value that GetWindowLong and SetWindowLong read and
        /// write.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Окно, в котором находится элемент.
        /// </summary>
        public static Window GetWindow(DependencyObject element)
        {
            return Window.GetWindow(element);
        }

        /// <summary>
        /// Значок программы размером 16x16 в заголовке окна.
        /// </summary>
        public static void SetSmallIcon(Window window)
        {
            var assembly = Assembly.GetEntryAssembly();
            // Without an entry assembly there is no executable to take the icon from, so the
            // window is left unchanged.
            if (assembly == null)
            {
                return;
            }
            using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(assembly.Location))
            {
                if (icon != null)
                {
                    window.Icon = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(16, 16));
                }
            }
        }

        /// <summary>
        /// Убирает кнопку «Свернуть» из заголовка окна (окно уже должно быть показано).
        /// </summary>
        public static void HideMinimizeButton(Window window)
        {
            // The handle is zero until the native window exists, so the window must already be
            // shown. The read-modify-write keeps every other style bit and clears only
            // WS_MINIMIZEBOX.
            var hwnd = new WindowInteropHelper(window).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_MINIMIZEBOX);
        }
    }
}
