using System.Windows.Controls;

namespace CommonControl
{
    /// <summary>
    /// Box for one or more e-mail addresses (the text is kept as typed); a DevExpress text editor, so
    /// it validates (Validate, DoValidate, ValidationError) and reports EditValueChanged.
    /// </summary>
    public class EMailEdit : DevExpress.Xpf.Editors.TextEdit
    {
    }
}
