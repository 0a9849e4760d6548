/*
 * Implements IDialogService on WPF. Every dialog is owned by the window that IActiveWindowProvider
 * returns from GetActiveOrMain. ShowMessage maps the abstract button and icon enums onto a
 * standard MessageBox and maps its result back. The option-based methods all end in the
 * four-argument ShowOptions, which validates the options, copies the settings and layout, converts
 * each option to a DialogWindowOption and shows a modal DialogWindow with an arrow cursor. Confirm
 * and ShowCustomInfoMessage are presets built from DialogOption factories.
 */
using System.Windows;
using BrokerDataClasses.Service.Dialogs;

namespace CommonLib.Services.Dialogs
{
    public sealed class WpfDialogService : IDialogService
    {
        private readonly IActiveWindowProvider _windowProvider;

        public WpfDialogService(IActiveWindowProvider windowProvider)
        {
            _windowProvider = windowProvider;
        }

        public DialogResult ShowMessage(string message, string title, DialogButtons buttons, DialogIcon icon)
        {
            // An exception from the provider is not caught here, so nothing is shown in that case.
            var owner = _windowProvider.GetActiveOrMain();

            var result = MessageBox.Show(
                                         owner,
                                         message,
                                         title,
                                         ConvertButtons(buttons),
                                         ConvertIcon(icon)
                                        );

            return ConvertResult(result);
        }
        
        public void ShowCustomInfoMessage(string title, string message, DialogIcon icon = DialogIcon.Warning)
        {
            // Shows a single OK option marked as default. The returned bool is ignored, so the
            // call only waits for the dialog to close.
            this.ShowOptions<bool>(title, message, new DialogOptionsSettings{ Icon =  icon}, new []
                                                   {
                                                       DialogOption<bool>.Cancel(label:"OK", 
                                                                                 value: true,
                                                                                 isDefault: true)
                                                   });
        }

        public T ShowOptions<T>(string title, string message, params DialogOption<T>[] options)
        {
            // Passes null settings, which the full overload replaces with a new
            // DialogOptionsSettings.
            return ShowOptions(title, message, null, options); 
        }

        public T ShowOptions<T>(string header, string message, DialogOptionsSettings settings, params DialogOption<T>[] options)
        {
            // The options must contain at least one entry and at most one default; having no
            // default at all is allowed.
            if (options == null || options.Length == 0)
                throw new System.ArgumentException("At least one dialog option must be provided.", nameof(options));

            if (System.Linq.Enumerable.Count(options, o => o.IsDefault) > 1)
                throw new System.ArgumentException("Only one option can be marked as default.", nameof(options));

            var owner = _windowProvider.GetActiveOrMain();

            // The settings and layout are cloned, so the caller's objects are not touched. A null
            // layout is replaced with a default DialogLayoutOptions.
            var st = settings != null ? settings.Clone() : new DialogOptionsSettings();
            var layout = st.Layout != null ? st.Layout.Clone() : new DialogLayoutOptions();
            
            var windowOptions = System.Linq.Enumerable.ToArray(
                                                               System.Linq.Enumerable.Select(options, o => new DialogWindowOption(o.Label, o.Value, o.IsDefault, o.IsDestructive, o.Emphasis, o.IsCancel, o.Hotkey))
                                                              );

            // Saves the current override cursor, which may be null, so the finally block can
            // restore it even if the dialog throws. Forcing Arrow while the dialog is open
            // replaces any busy cursor set by the caller.
            var prev = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            try
            {
                var dlg = new DialogWindow(header, message, st.Icon, layout, windowOptions) { Owner = owner };
                // Only a true dialog result returns the selected value cast to T. Any other way of
                // closing returns default(T), for example false when called from Confirm.
                return dlg.ShowDialog() == true ? (T)dlg.SelectedValue : default;
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = prev;
            }
        }

        public bool Confirm(string title, string message, bool isDestructive = false)
        {
            // When isDestructive is true, "Нет" is marked as the default and the icon is Warning.
            // Otherwise "Да" is the default and the icon is Question.
            var yes = isDestructive
                          ? DialogOption<bool>.Destructive(label: "Да", value: true)
                          : new DialogOption<bool>(label:"Да", value:true, isDefault: true);

            var no  = DialogOption<bool>.Cancel(label:"Нет", value:false, isDefault: isDestructive);

            // The primary option is placed on the left and the cancel option on the right.
            var st = new DialogOptionsSettings
                     {
                         Icon = isDestructive ?  DialogIcon.Warning : DialogIcon.Question,
                         Layout = new DialogLayoutOptions()
                                  {
                                      PrimaryPlacement = PrimaryPlacement.Left,
                                      CancelOnRight = true
                                  }
                     };
            return this.ShowOptions<bool>(title, message, st, yes, no);
        }

        /// <summary>
        /// Unknown button values fall back to OK.
        /// </summary>
        private static MessageBoxButton ConvertButtons(DialogButtons b)
        {
            return b switch
                   {
                       DialogButtons.Ok            => MessageBoxButton.OK,
                       DialogButtons.OkCancel      => MessageBoxButton.OKCancel,
                       DialogButtons.YesNo         => MessageBoxButton.YesNo,
                       DialogButtons.YesNoCancel   => MessageBoxButton.YesNoCancel,
                       _                           => MessageBoxButton.OK
                   };
        }

        /// <summary>
        /// In MessageBoxImage, Asterisk, Exclamation and Hand have the same values as Information,
        /// Warning and Error. Unknown icons map to None.
        /// </summary>
        private static MessageBoxImage ConvertIcon(DialogIcon i)
        {
            return i switch
                   {
                       DialogIcon.Information  => MessageBoxImage.Asterisk,
                       DialogIcon.Warning      => MessageBoxImage.Exclamation,
                       DialogIcon.Error        => MessageBoxImage.Hand,
                       DialogIcon.Question     => MessageBoxImage.Question,
                       _                       => MessageBoxImage.None,
                   };
        }

        /// <summary>
        /// Any result other than the four listed maps to DialogResult.None.
        /// </summary>
        private static DialogResult ConvertResult(MessageBoxResult r)
        {
            return r switch
                   {
                       MessageBoxResult.OK     => DialogResult.Ok,
                       MessageBoxResult.Cancel => DialogResult.Cancel,
                       MessageBoxResult.Yes    => DialogResult.Yes,
                       MessageBoxResult.No     => DialogResult.No,
                       _                       => DialogResult.None,
                   };
        }
    }
}
