using System.Windows;
using System.Windows.Input;

namespace CommonLib.Controls.Behaviors.EnterKeyNavigation
{
    /// <summary>
    /// Attached-properties container that allows element-specific Enter key behaviour overrides.
    /// </summary>
    public static class EnterKeyOverrides
    {
        /// <summary>
        /// Enumerates the supported Enter key navigation behaviours.
        /// </summary>
        public enum NavigationMode
        {
            /// <summary>Standard behaviour: navigate focus to the next/prev field.</summary>
            NavigateOnly,
            /// <summary>Invoke a command before navigating focus.</summary>
            BeforeThenNavigate,
            /// <summary>Navigate focus and then invoke a command.</summary>
            AfterNavigate,
            /// <summary>Replace navigation entirely with a single override command.</summary>
            Override
        }

        /// <summary>
        /// Identifies the element's <see cref="NavigationMode"/>.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.RegisterAttached(
                "Mode",
                typeof(NavigationMode),
                typeof(EnterKeyOverrides),
                new PropertyMetadata(NavigationMode.NavigateOnly));

        /// <summary>
        /// Identifies the command executed before performing navigation in <see cref="NavigationMode.BeforeThenNavigate"/>.
        /// </summary>
        public static readonly DependencyProperty EnterCommandBeforeProperty =
            DependencyProperty.RegisterAttached(
                "EnterCommandBefore",
                typeof(ICommand),
                typeof(EnterKeyOverrides),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the command executed after navigation in <see cref="NavigationMode.AfterNavigate"/>.
        /// </summary>
        public static readonly DependencyProperty EnterCommandAfterProperty =
            DependencyProperty.RegisterAttached(
                "EnterCommandAfter",
                typeof(ICommand),
                typeof(EnterKeyOverrides),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the command executed when <see cref="NavigationMode.Override"/> is active.
        /// </summary>
        public static readonly DependencyProperty EnterCommandOverrideProperty =
            DependencyProperty.RegisterAttached(
                "EnterCommandOverride",
                typeof(ICommand),
                typeof(EnterKeyOverrides),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies an optional parameter passed to Enter handler commands.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached(
                "CommandParameter",
                typeof(object),
                typeof(EnterKeyOverrides),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the opt-out flag that suppresses behaviour processing for an element.
        /// </summary>
        public static readonly DependencyProperty SuppressProperty =
            DependencyProperty.RegisterAttached(
                "Suppress",
                typeof(bool),
                typeof(EnterKeyOverrides),
                new PropertyMetadata(false));

        /// <summary>
        /// Identifies the flag that forces handling even when focus is inside a grid (overriding smart suppression).
        /// </summary>
        public static readonly DependencyProperty ForceProperty =
            DependencyProperty.RegisterAttached(
                "Force",
                typeof(bool),
                typeof(EnterKeyOverrides),
                new PropertyMetadata(false));

        /// <summary>
        /// Identifies an optional action invoked to refresh bindings before a move takes place.
        /// </summary>
        public static readonly DependencyProperty RefreshBindingHookProperty =
            DependencyProperty.RegisterAttached(
                "RefreshBindingHook",
                typeof(object),
                typeof(EnterKeyOverrides),
                new PropertyMetadata(null));

        /// <summary>
        /// Optional override for <see cref="EnterKeyNavigationBehavior.HonorDefaultButtons"/>.
        /// </summary>
        public static readonly DependencyProperty HonorDefaultButtonsProperty =
            DependencyProperty.RegisterAttached(
                "HonorDefaultButtons",
                typeof(bool?),
                typeof(EnterKeyOverrides),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets the <see cref="NavigationMode"/> assigned to the element.
        /// </summary>
        /// <param name="obj">The dependency object to query.</param>
        /// <returns>The configured <see cref="NavigationMode"/>.</returns>
        public static NavigationMode GetMode(DependencyObject obj) => (NavigationMode)obj.GetValue(ModeProperty);

        /// <summary>
        /// Sets the <see cref="NavigationMode"/> assigned to the element.
        /// </summary>
        /// <param name="obj">The dependency object to update.</param>
        /// <param name="value">The mode to assign.</param>
        public static void SetMode(DependencyObject obj, NavigationMode value) => obj.SetValue(ModeProperty, value);

        /// <summary>
        /// Gets the command executed before navigation in <see cref="NavigationMode.BeforeThenNavigate"/>.
        /// </summary>
        /// <param name="obj">The dependency object to query.</param>
        /// <returns>The configured command or <c>null</c>.</returns>
        public static ICommand GetEnterCommandBefore(DependencyObject obj) => (ICommand)obj.GetValue(EnterCommandBeforeProperty);

        /// <summary>
        /// Sets the command executed before navigation in <see cref="NavigationMode.BeforeThenNavigate"/>.
        /// </summary>
        /// <param name="obj">The dependency object to update.</param>
        /// <param name="value">The command to assign.</param>
        public static void SetEnterCommandBefore(DependencyObject obj, ICommand value) => obj.SetValue(EnterCommandBeforeProperty, value);

        /// <summary>
        /// Gets the command executed after navigation in <see cref="NavigationMode.AfterNavigate"/>.
        /// </summary>
        /// <param name="obj">The dependency object to query.</param>
        /// <returns>The configured command or <c>null</c>.</returns>
        public static ICommand GetEnterCommandAfter(DependencyObject obj) => (ICommand)obj.GetValue(EnterCommandAfterProperty);

        /// <summary>
        /// Sets the command executed after navigation in <see cref="NavigationMode.AfterNavigate"/>.
        /// </summary>
        /// <param name="obj">The dependency object to update.</param>
        /// <param name="value">The command to assign.</param>
        public static void SetEnterCommandAfter(DependencyObject obj, ICommand value) => obj.SetValue(EnterCommandAfterProperty, value);

        /// <summary>
        /// Gets the command executed when <see cref="NavigationMode.Override"/> is active.
        /// </summary>
        /// <param name="obj">The dependency object to query.</param>
        /// <returns>The configured command or <c>null</c>.</returns>
        public static ICommand GetEnterCommandOverride(DependencyObject obj) => (ICommand)obj.GetValue(EnterCommandOverrideProperty);

        /// <summary>
        /// Sets the command executed when <see cref="NavigationMode.Override"/> is active.
        /// </summary>
        /// <param name="obj">The dependency object to update.</param>
        /// <param name="value">The command to assign.</param>
        public static void SetEnterCommandOverride(DependencyObject obj, ICommand value) => obj.SetValue(EnterCommandOverrideProperty, value);

        /// <summary>
        /// Gets the optional command parameter.
        /// </summary>
        /// <param name="obj">The dependency object to query.</param>
        /// <returns>The parameter value or <c>null</c>.</returns>
        public static object GetCommandParameter(DependencyObject obj) => obj.GetValue(CommandParameterProperty);

        /// <summary>
        /// Sets an optional command parameter applied to every command executed by the behaviour.
        /// </summary>
        /// <param name="obj">The dependency object to update.</param>
        /// <param name="value">The parameter value to use.</param>
        public static void SetCommandParameter(DependencyObject obj, object value) => obj.SetValue(CommandParameterProperty, value);

        /// <summary>
        /// Gets the override flag controlling whether Enter handling is suppressed for the element.
        /// </summary>
        /// <param name="obj">The dependency object to query.</param>
        /// <returns><c>true</c> when Enter handling is suppressed.</returns>
        public static bool GetSuppress(DependencyObject obj) => (bool)obj.GetValue(SuppressProperty);

        /// <summary>
        /// Sets whether Enter handling is skipped for the element; Force set to true on the same
        /// element overrides it.
        /// </summary>
        public static void SetSuppress(DependencyObject obj, bool value) => obj.SetValue(SuppressProperty, value);

        /// <summary>
        /// Gets whether the element forces standard handling, overriding smart suppression.
        /// </summary>
        /// <param name="obj">The dependency object to query.</param>
        /// <returns><c>true</c> when forcing is enabled.</returns>
        public static bool GetForce(DependencyObject obj) => (bool)obj.GetValue(ForceProperty);

        /// <summary>
        /// Sets whether the element forces standard handling, overriding smart suppression.
        /// </summary>
        /// <param name="obj">The dependency object to update.</param>
        /// <param name="value">The flag value to assign.</param>
        public static void SetForce(DependencyObject obj, bool value) => obj.SetValue(ForceProperty, value);

        /// <summary>
        /// Gets the optional refresh hook attached to the element.
        /// </summary>
        /// <param name="obj">The dependency object to query.</param>
        /// <returns>The refresh hook value, either an action or a "Type.Method" descriptor.</returns>
        public static object GetRefreshBindingHook(DependencyObject obj) => obj.GetValue(RefreshBindingHookProperty);

        /// <summary>
        /// Sets the optional refresh hook attached to the element.
        /// </summary>
        /// <param name="obj">The dependency object to update.</param>
        /// <param name="value">The hook value applied to the element.</param>
        public static void SetRefreshBindingHook(DependencyObject obj, object value) => obj.SetValue(RefreshBindingHookProperty, value);

        /// <summary>
        /// Gets an optional override toggling whether the behaviour should respect default buttons (OK/Cancel/Apply).
        /// </summary>
        /// <param name="obj">The dependency object to query.</param>
        /// <returns>The override value or <c>null</c> if not specified.</returns>
        public static bool? GetHonorDefaultButtons(DependencyObject obj) => (bool?)obj.GetValue(HonorDefaultButtonsProperty);

        /// <summary>
        /// Sets an optional override toggling whether the behaviour should respect default buttons.
        /// </summary>
        /// <param name="obj">The dependency object to update.</param>
        /// <param name="value">The override value or <c>null</c> to inherit the behaviour default.</param>
        public static void SetHonorDefaultButtons(DependencyObject obj, bool? value) => obj.SetValue(HonorDefaultButtonsProperty, value);
    }
}
