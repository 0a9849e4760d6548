using System.Windows.Controls;

namespace CommonControl
{
    /// <summary>
    /// Box for one or more e-mail addresses (the text is kept as typed).
    /// </summary>
    public class EMailEdit : TextBox
    {
    }
}
