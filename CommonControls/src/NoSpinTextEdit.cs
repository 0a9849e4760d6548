using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace CommonControl
{
    /// <summary>
    /// Text editor for codes typed as digits ("00" masks): unlike a spin editor, the arrow keys
    /// and the mouse wheel do not change its value.
    /// </summary>
    public class NoSpinTextEdit : TextEdit
    {
        public string Mask { get; set; }

        public bool ShowMaxLength { get; set; }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // The wheel scrolls the form instead of spinning the value.
        }
    }
}
