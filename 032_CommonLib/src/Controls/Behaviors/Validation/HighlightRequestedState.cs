using System.Windows;

namespace CommonLib.Controls.Behaviors.Validation
{
    /// <summary>
    /// Represents the background and border colors used to visually indicate
    /// a UI element that requires user attention.
    /// </summary>
    /// <remarks>
    /// The original colors are stored so the control can later be restored to
    /// its normal appearance when the attention requirement has been resolved.
    /// </remarks>
    internal class HighlightRequestedState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HighlightRequestedState"/> class.
        /// </summary>
        /// <param name="originalBackground">
        /// The original background brush of the control before the highlight state was applied.
        /// </param>
        /// <param name="originalBorderBrush">
        /// The original border brush of the control before the highlight state was applied.
        /// </param>
        public HighlightRequestedState(
            System.Windows.Media.Brush originalBackground,
            System.Windows.Media.Brush originalBorderBrush)
        {
            // Both brushes are stored as received, including null, and cannot change afterwards.
            // The colors captured when the highlight was applied are therefore the ones available
            // for restoring.
            OriginalBackground = originalBackground;
            OriginalBorderBrush = originalBorderBrush;
        }

        /// <summary>
        /// Gets the original background brush of the control before the
        /// highlight state was applied.
        /// </summary>
        /// <value>
        /// The original background brush used to restore the control's normal appearance.
        /// </value>
        public System.Windows.Media.Brush OriginalBackground { get; }
        
        /// <summary>
        /// Gets the original border brush of the control before the
        /// highlight state was applied.
        /// </summary>
        /// <value>
        /// The original border brush used to restore the control's normal appearance.
        /// </value>
        public System.Windows.Media.Brush OriginalBorderBrush { get; }
    }
}
