using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace CommonLib.Controls.Behaviors.EnterKeyNavigation
{
    /// <summary>
    /// Represents the outcome of an Enter-key traversal handler.
    /// </summary>
    public readonly struct EnterKeyTraversalResult
    {
        /// <summary>
        /// The constructor is private so results come only from the factories or NotHandled. A
        /// default-initialized struct has both flags false, which equals NotHandled.
        /// </summary>
        private EnterKeyTraversalResult(bool handled, bool focusMoved)
        {
            Handled = handled;
            FocusMoved = focusMoved;
        }

        /// <summary>
        /// Gets a value indicating that the handled element should stop processing.
        /// </summary>
        public bool Handled { get; }

        /// <summary>
        /// Gets a value indicating whether focus was moved by the handler.
        /// </summary>
        public bool FocusMoved { get; }

        /// <summary>
        /// Creates a result indicating the element handled the key but focus was not moved.
        /// </summary>
        /// <returns>The trait result.</returns>
        public static EnterKeyTraversalResult HandledWithoutMove() => new EnterKeyTraversalResult(true, false);

        /// <summary>
        /// Creates a result indicating the element handled the key and moved focus.
        /// </summary>
        /// <returns>The trait result.</returns>
        public static EnterKeyTraversalResult HandledWithMove() => new EnterKeyTraversalResult(true, true);

        /// <summary>
        /// Creates a custom result.
        /// </summary>
        /// <param name="handled">Whether the key was handled.</param>
        /// <param name="focusMoved">Whether focus was moved.</param>
        /// <returns>The trait result.</returns>
        public static EnterKeyTraversalResult Create(bool handled, bool focusMoved) => new EnterKeyTraversalResult(handled, focusMoved);

        /// <summary>
        /// Gets a pre-created result meaning the trait was not handled.
        /// </summary>
        public static readonly EnterKeyTraversalResult NotHandled = new EnterKeyTraversalResult(false, false);
    }

    /// <summary>
    /// Encapsulates the context for handling an Enter-key traversal event.
    /// </summary>
    public sealed class EnterKeyTraversalRequest
    {
        /// <summary>
        /// Either delegate may be null. DefaultMoveFocus then returns false and RefreshBinding does
        /// nothing, so handlers can call both without checks.
        /// </summary>
        private readonly Func<bool> _defaultMoveFocus;
        private readonly Action _refreshBinding;

        internal EnterKeyTraversalRequest(
            UIElement originalElement,
            UIElement targetElement,
            FocusNavigationDirection direction,
            KeyEventArgs keyEventArgs,
            Func<bool> defaultMoveFocus,
            Action refreshBinding,
            EnterKeyOverrides.NavigationMode mode)
        {
            OriginalElement = originalElement;
            TargetElement = targetElement;
            Direction = direction;
            KeyEventArgs = keyEventArgs;
            _defaultMoveFocus = defaultMoveFocus;
            _refreshBinding = refreshBinding;
            Mode = mode;
        }

        /// <summary>
        /// Gets the element where the key press originated.
        /// </summary>
        public UIElement OriginalElement { get; }

        /// <summary>
        /// Gets the current candidate element handled by the trait.
        /// </summary>
        public UIElement TargetElement { get; }

        /// <summary>
        /// Gets the navigation direction that triggered the handler.
        /// </summary>
        public FocusNavigationDirection Direction { get; }

        /// <summary>
        /// Gets the original key event arguments.
        /// </summary>
        public KeyEventArgs KeyEventArgs { get; }

        /// <summary>
        /// Gets the active traversal mode for the current element.
        /// </summary>
        public EnterKeyOverrides.NavigationMode Mode { get; }

        /// <summary>
        /// Invokes the default focus-moving logic for the current element.
        /// </summary>
        /// <returns>True when focus was moved by the framework.</returns>
        public bool DefaultMoveFocus() => _defaultMoveFocus != null && _defaultMoveFocus();

        /// <summary>
        /// Requests that a TextBox-like element refresh its binding source when focus is changed afterwards.
        /// </summary>
        public void RefreshBinding()
        {
            _refreshBinding?.Invoke();
        }

        /// <summary>
        /// Only the target changes. OriginalElement, direction, key args, mode and delegates are
        /// carried over, so a handler found on an ancestor still sees where the key was pressed.
        /// </summary>
        internal EnterKeyTraversalRequest WithTarget(UIElement target)
            => new EnterKeyTraversalRequest(OriginalElement, target, Direction, KeyEventArgs, _defaultMoveFocus, _refreshBinding, Mode);
    }

    /// <summary>
    /// Handles Enter-key navigation for a registered element type.
    /// </summary>
    /// <param name="request">The traversal request.</param>
    /// <returns>Result describing whether the request was handled and focus was moved.</returns>
    public delegate EnterKeyTraversalResult EnterKeyTraversalHandler(EnterKeyTraversalRequest request);

    /// <summary>
    /// Registry for downstream Enter-key navigation traits.
    /// </summary>
    public static class EnterKeyTraversalRegistry
    {
        /// <summary>
        /// Guards Handlers for registration and lookup from any thread. Handlers themselves are
        /// invoked after the lock is released.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<Type, EnterKeyTraversalHandler> Handlers = new Dictionary<Type, EnterKeyTraversalHandler>();

        /// <summary>
        /// Registers a traversal handler for the specified element type.
        /// </summary>
        /// <param name="elementType">The element type.</param>
        /// <param name="handler">The handler to register.</param>
        public static void Register(Type elementType, EnterKeyTraversalHandler handler)
        {
            if (elementType == null)
            {
                throw new ArgumentNullException(nameof(elementType));
            }

            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            lock (SyncRoot)
            {
                // The indexer replaces any handler already registered for this exact type, so the
                // last registration wins and duplicates do not throw.
                Handlers[elementType] = handler;
            }
        }

        /// <summary>
        /// Registers a traversal handler using a strongly typed generic helper.
        /// </summary>
        /// <typeparam name="TElement">The element type.</typeparam>
        /// <param name="handler">The handler to register.</param>
        public static void Register<TElement>(EnterKeyTraversalHandler handler) where TElement : UIElement
        {
            Register(typeof(TElement), handler);
        }

        /// <summary>
        /// Unregisters an existing handler.
        /// </summary>
        /// <param name="elementType">The element type.</param>
        public static void Unregister(Type elementType)
        {
            if (elementType == null)
            {
                throw new ArgumentNullException(nameof(elementType));
            }

            lock (SyncRoot)
            {
                // Removing a type that was never registered is a no-op. Handlers registered for
                // base types still apply to it afterwards.
                Handlers.Remove(elementType);
            }
        }

        /// <summary>
        /// Unregisters an existing handler using a strongly typed generic helper.
        /// </summary>
        /// <typeparam name="TElement">The element type.</typeparam>
        public static void Unregister<TElement>() where TElement : UIElement
        {
            Unregister(typeof(TElement));
        }

        /// <summary>
        /// Determines whether a handler exists for the supplied element or any of its ancestors.
        /// </summary>
        /// <param name="element">Element to check.</param>
        /// <returns>True when a handler is registered.</returns>
        internal static bool HasHandlerFor(DependencyObject element)
        {
            // Non-UIElement objects never match. The base-type walk means a handler registered for
            // a base class also covers every derived class.
            if (element is UIElement uiElement)
            {
                lock (SyncRoot)
                {
                    var current = uiElement.GetType();
                    while (current != null)
                    {
                        if (Handlers.ContainsKey(current))
                        {
                            return true;
                        }

                        current = current.BaseType;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to handle the supplied request using registered traits.
        /// The search traverses from the target element up the ancestor chain until a handler is found.
        /// </summary>
        /// <param name="request">Request detailing the traversal context.</param>
        /// <param name="result">Result of the handler invocation.</param>
        /// <returns>True when a handler processed the request; otherwise false.</returns>
        internal static bool TryHandle(EnterKeyTraversalRequest request, out EnterKeyTraversalResult result)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Candidates run from the target outward. An element with a handler is asked before
            // its ancestors, and a result with Handled false sends the search on to the next
            // ancestor. That result is dropped rather than returned.
            foreach (var candidate in EnumerateHierarchy(request.TargetElement))
            {
                // Ancestors that are not UIElements, such as content elements reached through the
                // logical tree, are walked through but never offered to a handler.
                if (candidate is UIElement uiElement && TryGetHandler(uiElement.GetType(), out var handler))
                {
                    var candidateRequest = request.WithTarget(uiElement);
                    result = handler(candidateRequest);

                    if (result.Handled)
                    {
                        return true;
                    }
                }
            }

            result = EnterKeyTraversalResult.NotHandled;
            return false;
        }

        /// <summary>
        /// The exact type is checked before its base types, so a registration for a subclass takes
        /// precedence over one for its base.
        /// </summary>
        private static bool TryGetHandler(Type type, out EnterKeyTraversalHandler handler)
        {
            lock (SyncRoot)
            {
                var current = type;
                while (current != null)
                {
                    if (Handlers.TryGetValue(current, out handler))
                    {
                        return true;
                    }

                    current = current.BaseType;
                }
            }

            handler = null;
            return false;
        }

        private static IEnumerable<DependencyObject> EnumerateHierarchy(DependencyObject start)
        {
            var current = start;
            // Each object is yielded at most once. If the chain of parents leads back to an object
            // already seen, the walk stops instead of looping forever.
            var visited = new HashSet<DependencyObject>();

            while (current != null && visited.Add(current))
            {
                yield return current;

                // VisualTreeHelper.GetParent throws for objects that are neither Visual nor
                // Visual3D, so it is only called for those. The visual parent is preferred when
                // there is one.
                DependencyObject parent = current is Visual || current is Visual3D
                    ? VisualTreeHelper.GetParent(current)
                    : null;

                if (parent != null)
                {
                    current = parent;
                    continue;
                }

                // If there is no visual parent, the logical parent is used. This covers content
                // elements and elements that are not attached to a visual tree.
                parent = LogicalTreeHelper.GetParent(current);
                if (parent != null)
                {
                    current = parent;
                    continue;
                }

                // The last fallbacks are Parent and then TemplatedParent. TemplatedParent lets a
                // part created from a template reach the control that owns the template.
                if (current is FrameworkElement frameworkElement)
                {
                    if (frameworkElement.Parent != null)
                    {
                        current = frameworkElement.Parent;
                        continue;
                    }

                    if (frameworkElement.TemplatedParent != null)
                    {
                        current = frameworkElement.TemplatedParent;
                        continue;
                    }
                }
                else if (current is FrameworkContentElement contentElement)
                {
                    if (contentElement.Parent != null)
                    {
                        current = contentElement.Parent;
                        continue;
                    }

                    if (contentElement.TemplatedParent != null)
                    {
                        current = contentElement.TemplatedParent;
                        continue;
                    }
                }

                // No parent of any kind was found, so the enumeration ends here.
                current = null;
            }
        }
    }
}
