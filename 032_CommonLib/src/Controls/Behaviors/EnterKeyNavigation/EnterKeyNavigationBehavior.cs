/*
 * Intercepts Enter in the tunnelling PreviewKeyDown of the attached element and turns it into
 * focus movement, with Enter moving to the next element and Shift+Enter to the previous one.
 * Attached settings from EnterKeyOverrides on the focused control decide whether a command runs
 * before the move, after it, or instead of it. Each key press reads those settings and clicks a
 * focused button. It then applies skip rules (IME, multiline text, open drop-downs and popups,
 * grids) and offers the move to handlers in EnterKeyTraversalRegistry before falling back to
 * UIElement.MoveFocus, and then to the window's default button when focus cannot move. A static
 * constructor registers reflection-based handlers for the DevExpress grid and table view types
 * when those are already loaded. Tree walks cover both visual and logical trees with visited sets,
 * and a per-type cache holds reflected popup properties.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace CommonLib.Controls.Behaviors.EnterKeyNavigation
{
    /// <summary>
    /// Provides application-wide Enter/Tab emulation so every attached UIElement honours the configured override commands.
    /// </summary>
    public class EnterKeyNavigationBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Sentinel stored for types that have no IsPopupOpen property, so a failed lookup is
        /// cached too; GetPopupOpenProperty turns it back into null by reference comparison.
        /// </summary>
        private static readonly object CacheNullMarker = new object();
        /// <summary>
        /// Static and concurrent because every behaviour instance shares it; keys are the runtime
        /// types met while walking up from the focused element.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, object> PopupOpenPropertyCache =
            new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// Defaults to true; at attach time ApplyRootOverrides can replace it with the
        /// EnterKeyOverrides.HonorDefaultButtons value set on the associated element.
        /// </summary>
        public static readonly DependencyProperty HonorDefaultButtonsProperty =
            DependencyProperty.Register(nameof(HonorDefaultButtons), typeof(bool), typeof(EnterKeyNavigationBehavior),
                new PropertyMetadata(true));

        /// <summary>
        /// When this is already set before attach, the RefreshBindingHook attached property is
        /// ignored, because ResolveRefreshBindingAction only fills it while it is still null.
        /// </summary>
        public static readonly DependencyProperty RefreshBindingActionProperty =
            DependencyProperty.Register(nameof(RefreshBindingAction), typeof(Action<UIElement>), typeof(EnterKeyNavigationBehavior),
                new PropertyMetadata(null));

        static EnterKeyNavigationBehavior()
        {
            // Runs once per AppDomain, on first use of this type, so only grid types whose
            // assemblies are already loaded at that moment get handlers; assemblies loaded later
            // are not picked up.
            TryRegisterDevExpressHandlers();
        }

        /// <summary>
        /// Controls whether the window's default button is invoked when focus cannot move any further.
        /// </summary>
        public bool HonorDefaultButtons
        {
            get => (bool)GetValue(HonorDefaultButtonsProperty);
            set => SetValue(HonorDefaultButtonsProperty, value);
        }

        /// <summary>
        /// Optional hook used by callers to refresh bindings for the focused element before moving focus.
        /// </summary>
        public Action<UIElement> RefreshBindingAction
        {
            get => (Action<UIElement>)GetValue(RefreshBindingActionProperty);
            set => SetValue(RefreshBindingActionProperty, value);
        }

        /// <inheritdoc />
        protected override void OnAttached()
        {
            base.OnAttached();
            // The tunnelling Preview event lets the behaviour see Enter before the focused
            // descendant's own KeyDown handlers run.
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
            // Attached settings on the associated element are read once here; changing them
            // afterwards has no effect until the behaviour is attached again.
            ApplyRootOverrides();
            ResolveRefreshBindingAction();
        }

        /// <inheritdoc />
        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            }

            base.OnDetaching();
        }

        /// <summary>
        /// Handles Enter/Tab emulation for text boxes and other focusable controls.
        /// </summary>
        protected virtual void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is handled; Tab keeps its normal WPF behaviour, and Shift+Enter is mapped
            // to backward movement further down.
            if (!IsEnterKey(e)) return;
            // If a handler on an outer element already consumed the key, this behaviour does
            // nothing.
            if (e.Handled) return;

            // Uses the globally focused element rather than the event sender, so per-element
            // settings come from the control that actually has focus; a focused ContentElement is
            // not a UIElement and is ignored.
            var focusedElement = GetFocusedElement() as UIElement;
            if (focusedElement == null) return;

            // These attached properties are registered without inheritance, so they must be set on
            // the focused control itself; a value on a container does not reach its children.
            var mode = EnterKeyOverrides.GetMode(focusedElement);
            var suppressHandling = EnterKeyOverrides.GetSuppress(focusedElement);
            bool isForced = EnterKeyOverrides.GetForce(focusedElement);

            // Force wins over Suppress, so an element with both set to true is still handled.
            if (suppressHandling && !isForced) return; // explicit per-element opt-out

            // A focused, enabled button is clicked before any skip rule runs; Force and Override
            // mode bypass this step.
            if (TryInvokeButtonClick(focusedElement, e, mode, isForced)) return;

            // Forced elements bypass the IME, multiline, popup and grid checks.
            if (!isForced && ShouldSkipNavigation(focusedElement)) return;

            var commandParameter = EnterKeyOverrides.GetCommandParameter(focusedElement);

            // Override replaces navigation entirely, and the key is marked handled even when the
            // command is null or CanExecute returns false, so Enter then does nothing further.
            if (mode == EnterKeyOverrides.NavigationMode.Override)
            {
                ExecuteCommand(focusedElement, EnterKeyOverrides.GetEnterCommandOverride(focusedElement), commandParameter);
                e.Handled = true;
                return;
            }

            // The before-command runs even if the move that follows fails, and its CanExecute
            // result does not stop navigation.
            if (mode == EnterKeyOverrides.NavigationMode.BeforeThenNavigate)
            {
                ExecuteCommand(focusedElement, EnterKeyOverrides.GetEnterCommandBefore(focusedElement), commandParameter);
            }

            // Only the Shift bit is tested, so both Shift+Enter and Ctrl+Shift+Enter give
            // Previous, mirroring Shift+Tab.
            var direction = (GetModifierKeys() & ModifierKeys.Shift) == ModifierKeys.Shift
                ? FocusNavigationDirection.Previous
                : FocusNavigationDirection.Next;

            Button defaultButton = null;
            // Looked up before any move or command runs; for forced elements, or when
            // HonorDefaultButtons is false, it stays null and no fallback click can happen.
            if (!isForced && HonorDefaultButtons)
            {
                defaultButton = FindActiveDefaultButton(focusedElement);
            }

            // The flag makes RefreshBinding run at most once per key press, whether a custom
            // handler, moveFocus, or both trigger it.
            bool refreshInvoked = false;
            Action ensureRefresh = () =>
            {
                if (!refreshInvoked)
                {
                    refreshInvoked = true;
                    RefreshBinding(focusedElement);
                }
            };

            // Handed to custom traversal handlers so they can fall back to the standard move; the
            // refresh always happens before focus leaves the element.
            Func<bool> moveFocus = () =>
            {
                ensureRefresh();
                return TryMoveFocus(focusedElement, direction);
            };
            // Forced elements go straight to standard traversal without consulting registered
            // handlers.
            if (!isForced &&
                TryHandleCustomTraversal(focusedElement, direction, e, mode, ensureRefresh, moveFocus, out var hasNextField, out var handlerHandled))
            {
                // hasNextField carries the handler's FocusMoved result, so the after-command runs
                // only when the handler reports that focus advanced; a grid move returning false
                // at its last cell skips it.
                if (hasNextField)
                {
                    if (mode == EnterKeyOverrides.NavigationMode.AfterNavigate)
                    {
                        ExecuteCommand(focusedElement, EnterKeyOverrides.GetEnterCommandAfter(focusedElement), commandParameter);
                    }
                }
                else if (!handlerHandled && defaultButton != null)
                {
                    InvokeDefaultButton(defaultButton, e);
                }

                // The key was already marked handled inside TryHandleCustomTraversal, so standard
                // traversal must not run as well.
                return;
            }

            // UIElement.MoveFocus returns false when there is no element to move to in that
            // direction.
            bool moved = moveFocus();
            if (moved)
            {
                // Handled is set only after a successful move; when nothing moves and no default
                // button applies, Enter keeps routing to the focused control.
                e.Handled = true;

                if (mode == EnterKeyOverrides.NavigationMode.AfterNavigate)
                {
                    ExecuteCommand(focusedElement, EnterKeyOverrides.GetEnterCommandAfter(focusedElement), commandParameter);
                }
            }
            else if (!isForced && defaultButton != null)
            {
                // When focus cannot move, the default button found earlier is clicked instead,
                // which consumes the key.
                InvokeDefaultButton(defaultButton, e);
            }
        }

        private bool TryHandleCustomTraversal(UIElement focusedElement, FocusNavigationDirection direction, KeyEventArgs keyEventArgs, EnterKeyOverrides.NavigationMode mode, Action ensureRefresh, Func<bool> moveFocus, out bool focusMoved, out bool handlerHandled)
        {
            focusMoved = false;
            handlerHandled = false;

            // The focused element fills both element slots of the request, together with the same
            // moveFocus and ensureRefresh delegates that standard traversal uses.
            if (EnterKeyTraversalRegistry.TryHandle(new EnterKeyTraversalRequest(focusedElement, focusedElement, direction, keyEventArgs, moveFocus, ensureRefresh, mode), out var result)
                && result.Handled)
            {
                handlerHandled = true;
                // Force handled to prevent downstream components (like Grid) from handling the Enter key.
                keyEventArgs.Handled = true;
                focusMoved = result.FocusMoved;
                return true;
            }

            // Even when the request is unhandled, the result's FocusMoved is copied out; returning
            // false sends the caller on to standard traversal.
            focusMoved = result.FocusMoved;
            return false;
        }

        /// <summary>
        /// Moves keyboard focus to the next/previous element of the requested direction.
        /// </summary>
        protected virtual bool TryMoveFocus(UIElement element, FocusNavigationDirection direction)
        {
            var traversalRequest = new TraversalRequest(direction);
            // TraversalRequest follows the tree's KeyboardNavigation settings such as tab order
            // and IsTabStop; overriding this method changes every move that is not made by a
            // custom handler.
            return element.MoveFocus(traversalRequest);
        }

        /// <summary>
        /// Determines whether the supplied key event represents an Enter key press.
        /// </summary>
        /// <remarks>
        /// Some WPF controls route the key through the <see cref="KeyEventArgs.SystemKey"/> property instead of the
        /// primary <see cref="KeyEventArgs.Key"/> property. This helper checks both values to ensure Enter presses are
        /// detected regardless of how the underlying control raised the input event.
        /// </remarks>
        /// <param name="e">The event arguments for the key event.</param>
        /// <returns><c>true</c> when the event is an Enter key press; otherwise <c>false</c>.</returns>
        protected virtual bool IsEnterKey(KeyEventArgs e)
        {
            // A null event is treated as not Enter.
            if (e == null) return false;

            if (e.Key == Key.Return || e.Key == Key.Return)
                return true;

            // Some controls (e.g. certain DevExpress editors or TextBox scenarios)
            // route the Enter key through the SystemKey property instead of Key.
            return e.Key == Key.System &&
                   (e.SystemKey == Key.Return || e.SystemKey == Key.Return);
        }

        private bool TryInvokeButtonClick(UIElement focusedElement, KeyEventArgs e, EnterKeyOverrides.NavigationMode mode, bool isForced)
        {
            // If we're forcing, we always want custom navigation, so don't click.
            if (isForced) return false;

            // In Override mode the override command takes precedence over clicking the button.
            if (mode == EnterKeyOverrides.NavigationMode.Override) return false;

            if (focusedElement is Button button && button.IsEnabled)
            {
                // When a button has keyboard focus and Enter is pressed, emulate a normal
                // button click so that all registered Click handlers run with the button as sender.
                button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, button));
                // Raising ClickEvent directly runs the Click handlers but not ButtonBase.OnClick,
                // so the button's Command would not execute; it is run here separately with the
                // button's own CommandParameter.
                ExecuteCommand(button, button.Command, button.CommandParameter);
                // Marking the key handled keeps the button from processing the same Enter press
                // again.
                e.Handled = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the current keyboard modifiers and provides a seam for tests to override the value.
        /// </summary>
        protected virtual ModifierKeys GetModifierKeys()
        {
            return Keyboard.Modifiers;
        }

        /// <summary>
        /// Resolves the element that currently owns logical keyboard focus.
        /// </summary>
        /// <returns>The element that currently owns keyboard focus, or <c>null</c> when focus is not tracked.</returns>
        protected virtual IInputElement GetFocusedElement()
        {
            return Keyboard.FocusedElement;
        }

        /// <summary>
        /// Locates an enabled, visible <see cref="Button"/> marked with <see cref="Button.IsDefault"/>
        /// within the window that hosts the behaviour.
        /// </summary>
        /// <param name="focusedElement">The element that currently owns keyboard focus.</param>
        /// <returns>The default button if one is present; otherwise <c>null</c>.</returns>
        protected virtual Button FindActiveDefaultButton(UIElement focusedElement)
        {
            if (focusedElement == null)
            {
                return null;
            }

            // The window is resolved from the associated element while attached, so the search
            // covers the window hosting the behaviour; the focused element is only a fallback.
            var window = Window.GetWindow(AssociatedObject ?? focusedElement);
            if (window == null)
            {
                return null;
            }

            // Only the first default button found in breadth-first order is examined; if it is
            // disabled or hidden, the result is null even when a usable default button sits deeper
            // in the tree.
            var defaultButton = FindDefaultButton(window);
            if (defaultButton == null || !defaultButton.IsEnabled || !defaultButton.IsVisible)
            {
                return null;
            }

            return defaultButton;
        }

        /// <summary>
        /// Determines whether navigation should be skipped (e.g. multiline text boxes or open popups).
        /// </summary>
        protected virtual bool ShouldSkipNavigation(UIElement element)
        {
            if (element == null)
            {
                return false;
            }

            // Any IME state other than Off, including DoNotCare, leaves Enter to the input method.
            if (InputMethod.Current != null && InputMethod.Current.ImeState != InputMethodState.Off)
            {
                return true;
            }

            // Text boxes that accept Return keep Enter for inserting new lines.
            if (element is TextBoxBase textBox && textBox.AcceptsReturn)
            {
                return true;
            }

            // Open ComboBox or DatePicker drop-downs and popup content keep Enter for their own
            // handling.
            if (IsInsideOpenPopup(element))
            {
                return true;
            }

            if (IsInsideGridControl(element))
            {
                // Inside a grid navigation is not skipped and the editor popup check below does not apply.
                return false;
            }

            // Checked last, so it only applies outside grids.
            if (IsDevExpressPopupOpen(element))
            {
                return true;
            }

            return false;
        }

        private void ExecuteCommand(UIElement element, ICommand command, object parameter)
        {
            if (command == null)
            {
                return;
            }

            // A command that cannot execute is skipped silently; in Override mode the caller still
            // marks the key handled.
            if (!command.CanExecute(parameter))
            {
                return;
            }

            command.Execute(parameter);
        }

        private void RefreshBinding(UIElement element)
        {
            // Does nothing when no action was set or resolved.
            RefreshBindingAction?.Invoke(element);
        }

        private void ApplyRootOverrides()
        {
            // The value is nullable, so only an explicit true or false changes the behaviour's own
            // setting.
            var honorOverride = EnterKeyOverrides.GetHonorDefaultButtons(AssociatedObject);
            if (honorOverride.HasValue)
            {
                HonorDefaultButtons = honorOverride.Value;
            }
        }

        private void ResolveRefreshBindingAction()
        {
            // An action set directly on the behaviour takes precedence over the attached hook.
            if (RefreshBindingAction != null)
            {
                return;
            }

            var hookValue = EnterKeyOverrides.GetRefreshBindingHook(AssociatedObject);
            if (hookValue is Action<UIElement> action)
            {
                RefreshBindingAction = action;
                return;
            }

            // A string is taken as a "Type.Method" descriptor and resolved by reflection once, at
            // attach time.
            if (hookValue is string descriptor)
            {
                RefreshBindingAction = ResolveRefreshBindingDelegate(descriptor);
            }
        }

        private Action<UIElement> ResolveRefreshBindingDelegate(string descriptor)
        {
            if (string.IsNullOrWhiteSpace(descriptor))
            {
                return null;
            }

            // The descriptor is trimmed and split at its last dot, so "App.Helpers.Refresh" gives
            // type "App.Helpers" and method "Refresh".
            var trimmed = descriptor.Trim();
            var lastDot = trimmed.LastIndexOf('.');
            // "Refresh" (no dot), ".Refresh" (dot at index 0) and "App." (trailing dot) all yield
            // null.
            if (lastDot <= 0 || lastDot == trimmed.Length - 1)
            {
                return null;
            }

            var typeName = trimmed.Substring(0, lastDot);
            var methodName = trimmed.Substring(lastDot + 1);

            // Only assemblies loaded at attach time are searched, in the order the AppDomain
            // reports them; Assembly.GetType needs the namespace-qualified type name.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(typeName, throwOnError: false);
                if (type == null) continue;

                // Public and non-public static methods are found; instance methods are not.
                var method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null) continue;

                var parameters = method.GetParameters();
                // First accepted shape is a void method with one parameter of UIElement or a
                // derived type, wrapped so that a null element is ignored.
                if (method.ReturnType == typeof(void) && parameters.Length == 1 &&
                    typeof(UIElement).IsAssignableFrom(parameters[0].ParameterType))
                {
                    return element =>
                    {
                        if (element == null) return;
                        method.Invoke(null, new object[] { element });
                    };
                }

                // Second accepted shape is a parameterless method returning an Action<UIElement>,
                // called once now so that its result becomes the hook; a null result lets the
                // search continue in later assemblies.
                if (typeof(Action<UIElement>).IsAssignableFrom(method.ReturnType) && parameters.Length == 0)
                {
                    if (method.Invoke(null, null) is Action<UIElement> resolved)
                    {
                        return resolved;
                    }
                }
            }

            // With no match the hook stays null and RefreshBinding does nothing.
            return null;
        }

        private Button FindDefaultButton(DependencyObject root)
        {
            if (root == null) return null;

            // Children come from both the visual and the logical tree, which overlap, so the
            // visited set stops nodes from being queued twice.
            var visited = new HashSet<DependencyObject>();
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            visited.Add(root);

            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                // Breadth-first order returns the shallowest default button first.
                if (current is Button button && button.IsDefault)
                {
                    return button;
                }

                foreach (var child in EnumerateChildren(current))
                {
                    if (child == null) continue;
                    if (visited.Add(child))
                    {
                        queue.Enqueue(child);
                    }
                }
            }

            return null;
        }

        private void InvokeDefaultButton(Button defaultButton, KeyEventArgs keyEventArgs)
        {
            if (defaultButton == null || keyEventArgs == null) return;

            // Only the Click event is raised here; unlike a focused button in
            // TryInvokeButtonClick, the default button's Command is not executed by this method.
            defaultButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, defaultButton));
            keyEventArgs.Handled = true;
        }

        private bool IsInsideOpenPopup(UIElement element)
        {
            // Each check walks up from the element through visual and then logical parents, so a
            // focused item inside an open drop-down matches its owner.
            if (FindAncestorOrSelf<ComboBox>(element, combo => combo.IsDropDownOpen))
                return true;

            if (FindAncestorOrSelf<DatePicker>(element, picker => picker.IsDropDownOpen))
                return true;

            // Catches content hosted in a popup window whose tree root is a PopupRoot, even when
            // walking parents reaches no Popup ancestor.
            if (IsInsidePopupRoot(element))
                return true;

            if (FindAncestorOrSelf<Popup>(element, popup => popup.IsOpen))
                return true;

            return false;
        }

        private bool IsInsideGridControl(UIElement element)
        {
            // Walk the visual tree to see if the focused element lives inside a grid control.
            DependencyObject current = element;
            var visited = new HashSet<DependencyObject>();
            // The visited set stops the walk if parent links form a loop.
            while (current != null && visited.Add(current))
            {
                // WPF DataGrid is obvious; hosted DevExpress grids identify themselves by type name.
                if (current is DataGrid || current.GetType().Name.IndexOf("GridControl", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (EnterKeyTraversalRegistry.HasHandlerFor(current))
                    {
                        // Registered custom handlers opt into receiving the request even when the element lives inside a grid.
                        current = GetVisualOrLogicalParent(current);
                        continue;
                    }
                    // Returning true makes ShouldSkipNavigation return false before the editor
                    // popup check.
                    return true;
                }
                current = GetVisualOrLogicalParent(current);
            }

            // When the focused element itself is a scroll viewer wrapper, inspect its content for a grid.
            if (element != null && IsScrollViewerLike(element))
            {
                // A scroll viewer wrapping a grid has no grid among its ancestors, so its
                // descendants are searched instead, within ContainsGridControlDescendant's node
                // cap.
                if (ContainsGridControlDescendant(element))
                {
                    // A grid found below counts only when no handler is registered for the focused
                    // element itself.
                    return !EnterKeyTraversalRegistry.HasHandlerFor(element);
                }

                // The Content object is also searched directly, and the registry is checked
                // against the viewer.
                if (element is ScrollViewer viewer && ContainsGridControlDescendant(viewer.Content as DependencyObject))
                {
                    return !EnterKeyTraversalRegistry.HasHandlerFor(viewer);
                }
            }

            return false;
        }

        private static bool IsScrollViewerLike(UIElement element)
        {
            if (element is ScrollViewer)
            {
                return true;
            }

            var typeName = element.GetType().Name;
            // Matching by name lets scroll viewer types from other control libraries count too;
            // both tests ignore case.
            return typeName.IndexOf("ScrollViewer", StringComparison.OrdinalIgnoreCase) >= 0 ||
                   typeName.IndexOf("ScrollContentPresenter", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool IsGridControlDependency(DependencyObject current)
        {
            if (current == null)
            {
                return false;
            }

            if (current is DataGrid)
            {
                return true;
            }

            // Uses the same name rule that IsInsideGridControl applies in its upward walk.
            return current.GetType().Name.IndexOf("GridControl", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private bool ContainsGridControlDescendant(DependencyObject root)
        {
            if (root == null)
            {
                return false;
            }

            // The loop stops once more than 512 nodes have been queued, so a grid deeper in a
            // large tree is reported as absent.
            const int maxNodes = 512;
            var visited = new HashSet<DependencyObject>();
            var queue = new Queue<DependencyObject>();

            queue.Enqueue(root);
            visited.Add(root);

            while (queue.Count > 0 && visited.Count <= maxNodes)
            {
                var current = queue.Dequeue();
                if (IsGridControlDependency(current))
                {
                    return true;
                }

                foreach (var child in EnumerateChildren(current))
                {
                    if (child == null)
                    {
                        continue;
                    }

                    if (visited.Add(child))
                    {
                        queue.Enqueue(child);
                    }
                }
            }

            return false;
        }

        private bool IsDevExpressPopupOpen(UIElement element)
        {
            DependencyObject current = element;
            var visited = new HashSet<DependencyObject>();
            while (current != null && visited.Add(current))
            {
                var type = current.GetType();
                // Any type whose name contains "PopupBaseEdit" is probed for a bool IsPopupOpen
                // property; the walk continues upward when the popup is closed or cannot be read.
                if (type.Name.IndexOf("PopupBaseEdit", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var property = GetPopupOpenProperty(type);
                    if (property != null && property.PropertyType == typeof(bool))
                    {
                        try
                        {
                            // If the getter throws, the popup is treated as closed.
                            var isOpen = (bool)property.GetValue(current, null);
                            if (isOpen)
                            {
                                return true;
                            }
                        }
                        catch (TargetInvocationException)
                        {
                            // ignore invocation errors from property getter
                        }
                        catch (MethodAccessException)
                        {
                            // ignore accessibility issues
                        }
                    }
                }

                current = GetVisualOrLogicalParent(current);
            }

            return false;
        }

        private static void TryRegisterDevExpressHandlers()
        {
            // Every exception is swallowed because an exception escaping a static constructor
            // would make the whole type unusable through TypeInitializationException.
            try
            {
                // Types are looked up by full name rather than referenced, so this code runs when
                // the grid assembly is absent.
                var gridControlType = GetLoadedType("DevExpress.Xpf.Grid.GridControl");
                if (gridControlType == null)
                {
                    return;
                }

                var tableViewType = GetLoadedType("DevExpress.Xpf.Grid.TableView");

                // tableViewType may be null here; the grid handler then passes the view's runtime
                // type instead.
                EnterKeyTraversalRegistry.Register(gridControlType, request => HandleDevExpressGrid(request, tableViewType));

                if (tableViewType != null)
                {
                    EnterKeyTraversalRegistry.Register(tableViewType, request => HandleDevExpressTableView(request, tableViewType));
                }
            }
            catch
            {
                // ignore missing component
            }
        }

        private static EnterKeyTraversalResult HandleDevExpressGrid(EnterKeyTraversalRequest request, Type tableViewType)
        {
            if (request.TargetElement == null)
            {
                return EnterKeyTraversalResult.NotHandled;
            }

            try
            {
                // The grid's View property, public or not, is read by reflection, and the move is
                // delegated to that view.
                var viewProp = request.TargetElement.GetType().GetProperty("View", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                var view = viewProp?.GetValue(request.TargetElement);
                if (view == null)
                {
                    return EnterKeyTraversalResult.NotHandled;
                }

                return HandleDevExpressView(request, view, tableViewType ?? view.GetType());
            }
            catch
            {
                // Any reflection or invocation failure returns NotHandled, so the caller falls
                // back to standard traversal.
                return EnterKeyTraversalResult.NotHandled;
            }
        }

        private static EnterKeyTraversalResult HandleDevExpressTableView(EnterKeyTraversalRequest request, Type tableViewType)
        {
            return HandleDevExpressView(request, request.TargetElement, tableViewType);
        }

        private static EnterKeyTraversalResult HandleDevExpressView(EnterKeyTraversalRequest request, object view, Type tableViewType)
        {
            if (view == null)
            {
                return EnterKeyTraversalResult.NotHandled;
            }

            var runtimeType = view.GetType();

            // Previous maps to MovePrevCell and any other direction to MoveNextCell; only
            // parameterless overloads are matched.
            var moveMethodName = request.Direction == FocusNavigationDirection.Previous ? "MovePrevCell" : "MoveNextCell";
            var moveMethod = runtimeType.GetMethod(moveMethodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (moveMethod == null)
            {
                return EnterKeyTraversalResult.NotHandled;
            }

            try
            {
                // Bindings are refreshed before the view moves, as in standard traversal.
                request.RefreshBinding();
                var result = moveMethod.Invoke(view, null);
                // Marked handled here so that the grid's own Enter handling does not run as well.
                request.KeyEventArgs.Handled = true;
                // A bool return tells whether a next cell existed; a void method returns null,
                // which counts as a successful move.
                var hasNext = result is bool moveResult ? moveResult : true;
                return EnterKeyTraversalResult.Create(handled: true, focusMoved: hasNext);
            }
            catch
            {
                return EnterKeyTraversalResult.NotHandled;
            }
        }

        private static Type GetLoadedType(string fullName)
        {
            // The first assembly that finds the full name wins; passing false makes a miss return
            // null instead of throwing.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(fullName, false);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }

        private PropertyInfo GetPopupOpenProperty(Type type)
        {
            // GetOrAdd keeps one entry per type, so later lookups for the same type reuse the
            // stored property or sentinel.
            var cached = PopupOpenPropertyCache.GetOrAdd(type, key =>
                key.GetProperty("IsPopupOpen", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic) ?? (object)CacheNullMarker);

            if (ReferenceEquals(cached, CacheNullMarker))
            {
                return null;
            }

            return (PropertyInfo)cached;
        }

        private bool FindAncestorOrSelf<T>(DependencyObject start, Func<T, bool> predicate) where T : DependencyObject
        {
            var targetType = typeof(T);
            DependencyObject current = start;
            var visited = new HashSet<DependencyObject>();
            while (current != null && visited.Add(current))
            {
                if (targetType.IsInstanceOfType(current))
                {
                    var typedElement = (T)(object)current;
                    // A null predicate accepts any instance of T.
                    if (predicate == null || predicate(typedElement))
                    {
                        return true;
                    }
                }

                current = GetVisualOrLogicalParent(current);
            }

            return false;
        }

        /// <summary>
        /// Same upward walk without a type filter; the predicate must not be null.
        /// </summary>
        private bool FindAncestorOrSelf(UIElement start, Func<DependencyObject, bool> predicate)
        {
            DependencyObject current = start;
            var visited = new HashSet<DependencyObject>();
            while (current != null && visited.Add(current))
            {
                if (predicate(current))
                {
                    return true;
                }

                current = GetVisualOrLogicalParent(current);
            }

            return false;
        }

        private static DependencyObject GetVisualOrLogicalParent(DependencyObject current)
        {
            if (current == null)
            {
                return null;
            }

            // Visual parents come first; when there is none, or the object is not a Visual or
            // Visual3D, the logical parent is tried, then Parent and TemplatedParent.
            if (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
            {
                var visualParent = VisualTreeHelper.GetParent(current);
                if (visualParent != null)
                {
                    return visualParent;
                }
            }

            var logicalParent = LogicalTreeHelper.GetParent(current);
            if (logicalParent != null)
            {
                return logicalParent;
            }

            // This last step reaches templated parents, so a walk starting inside a control
            // template can climb to the control that owns it.
            if (current is FrameworkElement fe)
            {
                if (fe.Parent != null) return fe.Parent;
                if (fe.TemplatedParent != null) return fe.TemplatedParent;
            }
            else if (current is FrameworkContentElement fce)
            {
                if (fce.Parent != null) return fce.Parent;
                if (fce.TemplatedParent != null) return fce.TemplatedParent;
            }

            return null;
        }

        private static IEnumerable<DependencyObject> EnumerateChildren(DependencyObject parent)
        {
            if (parent == null)
            {
                yield break;
            }

            // Visual children are yielded first and then logical children, so the same child can
            // appear twice; callers handle this with visited sets.
            if (parent is Visual || parent is System.Windows.Media.Media3D.Visual3D)
            {
                var count = VisualTreeHelper.GetChildrenCount(parent);
                for (var i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }
            }

            // Logical children can include items that are not DependencyObjects, such as plain
            // strings, which OfType drops.
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                yield return child;
            }
        }

        private static bool IsInsidePopupRoot(UIElement element)
        {
            if (element is Visual visual)
            {
                var source = PresentationSource.FromVisual(visual);
                // The root's type name is compared exactly and case-sensitively.
                if (source?.RootVisual != null && string.Equals(source.RootVisual.GetType().Name, "PopupRoot", StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
