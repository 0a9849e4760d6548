using System.Windows.Controls;

namespace CommonControl
{
    /// <summary>
    /// Flat image button of the licence and activation pages; its look comes from the style.
    /// </summary>
    public class XImageButon : Button
    {
    }
}
