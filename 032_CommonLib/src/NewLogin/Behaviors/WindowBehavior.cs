/*
 * Adds a custom title bar and a drop shadow to WPF windows through attached properties. Setting
 * EnableNewWindowBehavior to true on a Window hooks its SourceInitialized and Loaded events. At
 * SourceInitialized the native handle is taken, DWM non-client rendering is enabled and the frame
 * is extended into the client area, which gives the window its shadow. At Loaded the template
 * parts are looked up, and the minimize, close and title-drag handlers are attached according to
 * the other flags, which are read only at that moment. On builds before Windows 11 the outer
 * border's corners are squared, because the shadow does not work with rounded corners.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Shell;

namespace CommonLib.NewLogin.Behaviors
{
    public static class WindowBehavior
    {
        #region Подключение тени

        /// <summary>
        /// Mirrors the native DWM margins structure; sequential layout keeps the four ints in the
        /// native field order, so the struct can be passed by ref to DwmExtendFrameIntoClientArea.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Margins
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        /// <summary>
        /// Both imports return an HRESULT, and the callers here ignore it.
        /// </summary>
        [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Margins pMarInset);

        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        /// <summary>
        /// DWM window attribute id for the non-client rendering policy; paired with
        /// DWMNCRP_ENABLED, it asks DWM to render the frame, which the shadow needs.
        /// </summary>
        private const int DWMWA_NCRENDERING_POLICY = 2;
        private const int DWMNCRP_ENABLED = 2;

        #endregion Подключение тени

        #region Параметры кнопок "Свернуть" и "Закрыть"

        /// <summary>
        /// Master switch: only changes of this property run a callback, so it must be set before
        /// the window's handle is created (for example in XAML), or SourceInitialized has already
        /// fired and the shadow is never applied.
        /// </summary>
        public static readonly DependencyProperty EnableNewWindowBehaviorProperty =
            DependencyProperty.RegisterAttached(
                "EnableNewWindowBehavior",
                typeof(bool),
                typeof(WindowBehavior),
                new PropertyMetadata(false, OnEnableEnableNewWindowBehaviorChanged));

        public static bool GetEnableNewWindowBehavior(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableNewWindowBehaviorProperty);
        }

        public static void SetEnableNewWindowBehavior(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableNewWindowBehaviorProperty, value);
        }

        /// <summary>
        /// Read once in Window_Loaded with no change callback, so changing it after the window has
        /// loaded does not attach or detach the handler; the same holds for the close and drag
        /// flags.
        /// </summary>
        public static readonly DependencyProperty EnableNewWindowMinimizeButtonProperty =
            DependencyProperty.RegisterAttached(
                "EnableNewWindowMinimizeButton",
                typeof(bool),
                typeof(WindowBehavior),
                new PropertyMetadata(false));

        public static bool GetEnableNewWindowMinimizeButton(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableNewWindowMinimizeButtonProperty);
        }

        public static void SetEnableNewWindowMinimizeButton(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableNewWindowMinimizeButtonProperty, value);
        }

        public static readonly DependencyProperty EnableNewWindowCloseButtonProperty =
            DependencyProperty.RegisterAttached(
                "EnableNewWindowCloseButton",
                typeof(bool),
                typeof(WindowBehavior),
                new PropertyMetadata(false));

        public static bool GetEnableNewWindowCloseButton(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableNewWindowCloseButtonProperty);
        }

        public static void SetEnableNewWindowCloseButton(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableNewWindowCloseButtonProperty, value);
        }

        public static readonly DependencyProperty EnableNewWindowDragTitleProperty =
            DependencyProperty.RegisterAttached(
                "EnableNewWindowDragTitle",
                typeof(bool),
                typeof(WindowBehavior),
                new PropertyMetadata(false));

        public static bool GetEnableNewWindowDragTitle(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableNewWindowDragTitleProperty);
        }

        public static void SetEnableNewWindowDragTitle(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableNewWindowDragTitleProperty, value);
        }

        // Font size
        public static readonly DependencyProperty TitleFontSizeProperty =
            DependencyProperty.RegisterAttached(
                "TitleFontSize",
                typeof(int),
                typeof(WindowBehavior),
                new PropertyMetadata(12));

        public static int GetTitleFontSize(DependencyObject obj)
        {
            return (int)obj.GetValue(TitleFontSizeProperty);
        }

        public static void SetTitleFontSize(DependencyObject obj, int value)
        {
            obj.SetValue(TitleFontSizeProperty, value);
        }

        // Font weight
        public static readonly DependencyProperty TitleFontWeightProperty =
            DependencyProperty.RegisterAttached(
                "TitleFontWeight",
                typeof(FontWeight),
                typeof(WindowBehavior),
                new PropertyMetadata(FontWeights.Medium));

        public static FontWeight GetTitleFontWeight(DependencyObject obj)
        {
            return (FontWeight)obj.GetValue(TitleFontWeightProperty);
        }

        public static void SetTitleFontWeight(DependencyObject obj, FontWeight value)
        {
            obj.SetValue(TitleFontWeightProperty, value);
        }

        // Margin
        public static readonly DependencyProperty TitleMarginProperty =
            DependencyProperty.RegisterAttached(
                "TitleMargin",
                typeof(Thickness),
                typeof(WindowBehavior),
                new PropertyMetadata(new Thickness(5)));

        public static Thickness GetTitleMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(TitleMarginProperty);
        }

        public static void SetTitleMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(TitleMarginProperty, value);
        }

        // Brush
        public static readonly DependencyProperty TitleBrushProperty =
            DependencyProperty.RegisterAttached(
                "TitleBrush",
                typeof(Brush),
                typeof(WindowBehavior),
                new PropertyMetadata(Brushes.Black));

        public static Brush GetTitleBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(TitleBrushProperty);
        }

        public static void SetTitleBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(TitleBrushProperty, value);
        }

        // Alignment
        public static readonly DependencyProperty TitleHorizontalAlignmentProperty =
            DependencyProperty.RegisterAttached(
                "TitleHorizontalAlignment",
                typeof(HorizontalAlignment),
                typeof(WindowBehavior),
                new PropertyMetadata(HorizontalAlignment.Left));

        public static HorizontalAlignment GetTitleHorizontalAlignment(DependencyObject obj)
        {
            return (HorizontalAlignment)obj.GetValue(TitleHorizontalAlignmentProperty);
        }

        public static void SetTitleHorizontalAlignment(DependencyObject obj, HorizontalAlignment value)
        {
            obj.SetValue(TitleHorizontalAlignmentProperty, value);
        }

        #endregion Параметры кнопок "Свернуть" и "Закрыть"

        #region Эффекты

        /// <summary>
        /// Acts only when the target is a Window and ignores other elements. WPF calls this only on
        /// a real value change, so setting true twice does not subscribe the handlers twice.
        /// Setting false removes only the Loaded handler.
        /// </summary>
        private static void OnEnableEnableNewWindowBehaviorChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Window window)
            {
                if ((bool)e.NewValue)
                {
                    window.Loaded += Window_Loaded;
                    window.SourceInitialized += Window_SourceInitialized;
                }
                else
                {
                    window.Loaded -= Window_Loaded;
                }
            }
        }

        // Подключение тени
        private static void Window_SourceInitialized(object sender, EventArgs e)
        {
            if (sender is Window window)
            {
                // The HWND exists by SourceInitialized, so Handle is non-zero here.
                var hwnd = new WindowInteropHelper(window).Handle;
                EnableDwmDropShadow(hwnd);
                ExtendFrameIntoClientArea(hwnd);
            }
        }

        // Привязка кнопок "Свернуть" и "Закрыть" и меню
        private static void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Window window)
            {
                // FindName returns null when the template has no part with that name; each later
                // use checks for null, so a template without a part just skips that feature.
                var minimizeBtn = window.Template.FindName("PART_MinimizeButton", window) as Button;
                var closeBtn = window.Template.FindName("PART_CloseButton", window) as Button;
                var titleBar = window.Template.FindName("PART_TitleBar", window) as FrameworkElement;

                // With rounded corners the shadow does not work, so these builds get a square
                // outer border instead.
                if (IsWindows10_OrOlder)
                {
                    var outherBorder = window.Template.FindName("OutherBorder", window) as Border;
                    if (outherBorder != null)
                    {
                        // Тень не работает в окне с закруглёнными краями - делаем прямые углы для Window10-
                        outherBorder.CornerRadius = new CornerRadius(0);
                    }
                }

                if (GetEnableNewWindowMinimizeButton(window))
                {
                    if (minimizeBtn != null)
                    {
                        // The lambdas capture the window and are never removed, so they live as
                        // long as the button does.
                        minimizeBtn.Click += (s, ev) =>
                        {
                            window.WindowState = WindowState.Minimized;
                        };
                    }
                }

                if (GetEnableNewWindowCloseButton(window))
                {
                    if (closeBtn != null)
                    {
                        closeBtn.Click += (s, ev) => window.Close();
                    }
                }

                if (GetEnableNewWindowDragTitle(window))
                {
                    if (titleBar != null)
                    {
                        titleBar.MouseDown += (s, ev) =>
                        {
                            // DragMove needs the left button to be down, hence the ChangedButton
                            // check; a maximized window is not dragged.
                            if (ev.ChangedButton == MouseButton.Left && window.WindowState != WindowState.Maximized)
                            {
                                window.DragMove();
                            }
                        };
                    }
                }
            }
        }

        private static bool IsWindows10_OrOlder
        {
            get
            {
                var os = Environment.OSVersion;
                // Build numbers below 22000 are Windows 10 and older; for example, 19045 gives
                // true and 22000 gives false.
                return os.Version.Build < 22000;
            }
        }

        private static void EnableDwmDropShadow(IntPtr hwnd)
        {
            int val = DWMNCRP_ENABLED;
            // The last argument is the size of the int value in bytes.
            DwmSetWindowAttribute(hwnd, DWMWA_NCRENDERING_POLICY, ref val, 4);
        }

        private static void ExtendFrameIntoClientArea(IntPtr hwnd)
        {
            // Only the left margin is set to 1 and the other three stay 0, so the frame is
            // extended one pixel into the client area on one edge.
            var margins = new Margins { cxLeftWidth = 1 };
            DwmExtendFrameIntoClientArea(hwnd, ref margins);
        }

        #endregion Эффекты
    }
}
