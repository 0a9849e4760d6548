/*
 * Marks a DevExpress TextEdit whose text has more non-whitespace characters than its attached
 * Limit, and removes the marking once the text fits again. OnLimitChanged wires the editor's
 * events, and EditValueChanged and Loaded both lead to Update, which decides whether the text is
 * over the limit. Losing focus or unloading only closes the tooltip. While an editor is marked, a
 * private attached property holds a HighlightState with the editor's earlier local values, and
 * Update restores them once the text fits. All editors share the same static brushes and border
 * template.
 */
using DevExpress.Xpf.Editors;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Broker.GTD.R2.Behaviors
{
    /// <summary>
    /// Подсвечивает TextEdit, если в нём задано больше допустимого количества символов #31449
    /// </summary>
    public static class FormatLengthBehavior
    {
        /// <summary>
        /// Static initializers run in textual order, so the template field must stay below both
        /// brushes: CreateExceededBorderTemplate reads them and would otherwise get null.
        /// </summary>
        private static readonly Brush ExceededBackground = CreateFrozenBrush(255, 214, 214);
        private static readonly Brush ExceededBorderBrush = CreateFrozenBrush(234, 8, 0);
        private static readonly ControlTemplate ExceededBorderTemplate = CreateExceededBorderTemplate();

        /// <summary>
        /// The default of 0, like any value of 0 or below, turns checking off.
        /// </summary>
        public static readonly DependencyProperty LimitProperty =
            DependencyProperty.RegisterAttached("Limit", typeof(int), typeof(FormatLengthBehavior),
                new PropertyMetadata(0, OnLimitChanged));

        /// <summary>
        /// Holds a HighlightState only while the editor is marked, and null otherwise.
        /// </summary>
        private static readonly DependencyProperty StateProperty =
            DependencyProperty.RegisterAttached("State", typeof(HighlightState), typeof(FormatLengthBehavior));

        public static int GetLimit(DependencyObject obj) => (int)obj.GetValue(LimitProperty);
        public static void SetLimit(DependencyObject obj, int value) => obj.SetValue(LimitProperty, value);

        /// <summary>
        /// Whitespace is not counted: "12 34" has 4 counted characters, so it exceeds a limit of 3
        /// but not a limit of 4. Null or empty text never exceeds.
        /// </summary>
        public static bool IsExceeded(string value, int limit) =>
            limit > 0 && !string.IsNullOrEmpty(value) && value.Count(c => !char.IsWhiteSpace(c)) > limit;

        public static string GetMessage(int limit) => $"Превышено количество символов по формату: не более {limit}";

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TextEdit edit))
                return;

            // Handlers are always removed first, so setting Limit again never subscribes twice.
            // Removing a handler that was never added does nothing.
            edit.EditValueChanged -= Edit_EditValueChanged;
            edit.Loaded -= Edit_Loaded;
            edit.IsKeyboardFocusWithinChanged -= Edit_IsKeyboardFocusWithinChanged;
            edit.Unloaded -= Edit_Unloaded;

            if ((int)e.NewValue > 0)
            {
                edit.EditValueChanged += Edit_EditValueChanged;
                edit.Loaded += Edit_Loaded;
                edit.IsKeyboardFocusWithinChanged += Edit_IsKeyboardFocusWithinChanged;
                edit.Unloaded += Edit_Unloaded;
            }

            // Also runs when the limit drops to 0 or below, so an existing mark is removed at
            // once.
            Update(edit);
        }

        private static void Edit_EditValueChanged(object sender, EditValueChangedEventArgs e) =>
            Update((TextEdit)sender);

        private static void Edit_Loaded(object sender, RoutedEventArgs e) =>
            Update((TextEdit)sender);

        private static void Edit_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only losing focus closes the tooltip. Regaining focus does not reopen it until the
            // next Update.
            if (!(bool)e.NewValue)
            {
                CloseToolTip((TextEdit)sender);
            }
        }

        private static void Edit_Unloaded(object sender, RoutedEventArgs e) =>
            CloseToolTip((TextEdit)sender);

        private static void Update(TextEdit edit)
        {
            var limit = GetLimit(edit);
            var state = (HighlightState)edit.GetValue(StateProperty);

            // Clearing the state means the next overflow captures fresh original values.
            if (!IsExceeded(edit.EditValue as string, limit))
            {
                if (state != null)
                {
                    state.ToolTip.IsOpen = false;
                    state.Restore(edit);
                    edit.ClearValue(StateProperty);
                }

                return;
            }

            // HighlightState must be created before the three assignments below, because its
            // constructor reads the editor's current local values.
            if (state == null)
            {
                state = new HighlightState(edit);
                edit.SetValue(StateProperty, state);

                edit.Background = ExceededBackground;
                edit.BorderTemplate = ExceededBorderTemplate;
                edit.ToolTip = state.ToolTip;
            }

            // Rewritten on every pass because the limit may have changed while the editor was
            // already marked.
            state.ToolTip.Content = GetMessage(limit);

            // When the editor lacks focus, the tooltip still appears on hover because it is set as
            // edit.ToolTip.
            if (edit.IsKeyboardFocusWithin)
            {
                state.ToolTip.IsOpen = true;
            }
        }

        private static void CloseToolTip(TextEdit edit)
        {
            var state = (HighlightState)edit.GetValue(StateProperty);

            if (state != null)
            {
                state.ToolTip.IsOpen = false;
            }
        }

        private static Brush CreateFrozenBrush(byte r, byte g, byte b)
        {
            var result = new SolidColorBrush(Color.FromRgb(r, g, b));
            // Frozen because one brush instance is shared by every marked editor.
            result.Freeze();
            return result;
        }

        private static ControlTemplate CreateExceededBorderTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, ExceededBorderBrush);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.BackgroundProperty, ExceededBackground);
            // The ContentPresenter places the editor's content inside the coloured border.
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            var result = new ControlTemplate(typeof(ContentControl))
            {
                VisualTree = border
            };
            result.Seal();
            return result;
        }

        private sealed class HighlightState
        {
            public HighlightState(TextEdit edit)
            {
                // ReadLocalValue returns UnsetValue when no local value was set. RestoreLocalValue
                // then clears the property instead of pinning a value, so styles apply again.
                background = edit.ReadLocalValue(TextEdit.BackgroundProperty);
                borderTemplate = edit.ReadLocalValue(TextEdit.BorderTemplateProperty);
                toolTip = edit.ReadLocalValue(TextEdit.ToolTipProperty);

                ToolTip = new ToolTip
                {
                    PlacementTarget = edit,
                    Placement = PlacementMode.Bottom
                };
            }

            public ToolTip ToolTip { get; }

            private readonly object background;
            private readonly object borderTemplate;
            private readonly object toolTip;

            public void Restore(TextEdit edit)
            {
                RestoreLocalValue(edit, TextEdit.BackgroundProperty, background);
                RestoreLocalValue(edit, TextEdit.BorderTemplateProperty, borderTemplate);
                RestoreLocalValue(edit, TextEdit.ToolTipProperty, toolTip);
            }

            private static void RestoreLocalValue(DependencyObject d, DependencyProperty property, object value)
            {
                if (value == DependencyProperty.UnsetValue)
                {
                    d.ClearValue(property);
                }
                else
                {
                    d.SetValue(property, value);
                }
            }
        }
    }
}
