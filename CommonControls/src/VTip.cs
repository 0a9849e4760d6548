/*
 * Builds its own template in code: a light-yellow bordered box with a close button docked right
 * and the content beside it. The button only raises CloseTip, and hiding is left to subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonControl
{
    /// <summary>
    /// Tip balloon: its content beside a close cross; the cross raises CloseTip, and the owner
    /// decides whether to hide the tip.
    /// </summary>
    public class VTip : ContentControl
    {
        public event EventHandler CloseTip;

        public VTip()
        {
            FrameworkElementFactory close = new FrameworkElementFactory(typeof(Button));
            close.SetValue(ContentControl.ContentProperty, "×");
            close.SetValue(DockPanel.DockProperty, Dock.Right);
            close.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
            // The lambda passes this tip, not the button, as the sender, and with no subscriber a
            // click does nothing.
            close.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => CloseTip?.Invoke(this, EventArgs.Empty)));
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
            // The button is appended before the ContentPresenter, so it docks right first and the
            // presenter, as the last child, fills the remaining space.
            panel.AppendChild(close);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.LightYellow);
            border.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.PaddingProperty, new Thickness(4));
            border.AppendChild(panel);
            Template = new ControlTemplate(typeof(VTip)) { VisualTree = border };
        }
    }
}
