/*
 * Plain data holder: TextProperties fills its controls from these values and writes them back only
 * when its OK check passes.
 */
using System.Windows;
using System.Windows.Media;

namespace RepoLibrary
{
    /// <summary>
    /// Свойства текста, которые правит окно TextProperties.
    /// </summary>
    public class TextInfo
    {
        public TextAlignment Align { get; set; }
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontWeight FontWeight { get; set; }
        public bool TextWraping { get; set; }
    }
}
