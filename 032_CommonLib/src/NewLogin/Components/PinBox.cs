/*
 * Wraps a PasswordBox limited to four characters and copies its text into the two-way bound Pin
 * property on every change. The callback OnPinChanged pushes changes from outside back into the
 * box, and its equality check stops the loop between PasswordChanged and the property callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonLib.NewLogin.Components
{
    /// <summary>
    /// Поле PIN-кода из 4 цифр (символы скрыты). Enter при полном PIN-коде — MoveNextRequested.
    /// </summary>
    public class PinBox : UserControl
    {
        public static readonly DependencyProperty PinProperty =
            DependencyProperty.Register(nameof(Pin), typeof(string), typeof(PinBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPinChanged));

        private readonly PasswordBox _box = new PasswordBox { MaxLength = 4 };

        public PinBox()
        {
            Content = _box;
            Focusable = false;
            _box.PasswordChanged += (s, e) => Pin = _box.Password;
            // Only the first character of each text input is tested; any non-digit input is
            // rejected.
            _box.PreviewTextInput += (s, e) => e.Handled = !char.IsDigit(e.Text, 0);
            _box.KeyDown += (s, e) =>
            {
                // Enter with fewer than four characters is left unhandled and passes on as a
                // normal key press.
                if (e.Key == Key.Return && _box.Password.Length == 4)
                {
                    e.Handled = true;
                    MoveNextRequested?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public event EventHandler MoveNextRequested;

        public string Pin
        {
            get => (string)GetValue(PinProperty);
            set => SetValue(PinProperty, value);
        }

        /// <summary>
        /// Hides UIElement.Focus so callers focus the inner box, since the wrapper itself is not
        /// focusable.
        /// </summary>
        public new bool Focus()
        {
            return _box.Focus();
        }

        private static void OnPinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PinBox box = (PinBox)d;
            // A null Pin is treated as empty, so the box is cleared.
            string pin = (string)e.NewValue ?? string.Empty;
            if (box._box.Password != pin)
            {
                box._box.Password = pin;
            }
        }
    }
}
