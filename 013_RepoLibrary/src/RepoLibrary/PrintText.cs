using System.Windows;

namespace RepoLibrary
{
    #region PrintText
    //=========================================================================
    /// <summary>
    /// Text field of a template. Right and Bottom are the width and height of its box. A text with
    /// a style (TextStyle) takes its font from that style and is saved by the style name only;
    /// setting a font property directly drops the style.
    /// </summary>
    public class PrintText : PrintObject
    {
        #region Private
        private string _text = "";
        private string _fontName = "";
        private float _fontSize;
        private bool _fontBold;
        private bool _fontItalic;
        private string _textStyle = "";
        // Kept as the numbers written to the "align" and "wrap" attributes.
        private int _textAlign = (int)TextAlignment.Left;
        private int _textWrap = (int)TextWrapping.Wrap;
        #endregion

        #region Constructor
        public PrintText() : base() { }

        /// <summary>
        /// The clone master gives everything but the coordinates and the name.
        /// </summary>
        public PrintText(float X1, float Y1, float X2, float Y2, PrintText clonmaster = null)
            : base(X1, Y1, X2, Y2)
        {
            if (clonmaster != null)
            {
                Angle = clonmaster.Angle;
                GroupIndex = clonmaster.GroupIndex;
                Type = clonmaster.Type;
                TemplateType = clonmaster.TemplateType;
                Parent = clonmaster.Parent;
                _text = clonmaster._text;
                _fontName = clonmaster._fontName;
                _fontSize = clonmaster._fontSize;
                _fontBold = clonmaster._fontBold;
                _fontItalic = clonmaster._fontItalic;
                _textStyle = clonmaster._textStyle;
                _textAlign = clonmaster._textAlign;
                _textWrap = clonmaster._textWrap;
                Splits = clonmaster.Splits;
                PrintOnDop = clonmaster.PrintOnDop;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Takes the font of the style and remembers its name; a null style changes nothing.
        /// </summary>
        public void AssignStyle(PrintFont style)
        {
            if (style == null) return;
            _fontName = style.FontName;
            _fontSize = style.Size;
            _fontBold = style.Bold;
            _fontItalic = style.Italic;
            _textStyle = style.Name;
        }
        #endregion

        #region Properties
        public string Text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
        public float Width
        {
            get { return Right; }
            set { Right = value; }
        }
        public float Height
        {
            get { return Bottom; }
            set { Bottom = value; }
        }
        public string FontName
        {
            get { return _fontName; }
            set { _fontName = value; _textStyle = ""; }
        }
        public float FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; _textStyle = ""; }
        }
        public bool FontBold
        {
            get { return _fontBold; }
            set { _fontBold = value; _textStyle = ""; }
        }
        public bool FontItalic
        {
            get { return _fontItalic; }
            set { _fontItalic = value; _textStyle = ""; }
        }
        /// <summary>
        /// Имя стиля, пустое у текста без стиля.
        /// </summary>
        public string TextStyle
        {
            get { return _textStyle; }
        }
        public bool IsStyled
        {
            get { return !string.IsNullOrEmpty(_textStyle); }
        }
        public TextAlignment TextAlign
        {
            get { return (TextAlignment)_textAlign; }
            set { _textAlign = (int)value; }
        }
        public TextWrapping TextWrap
        {
            get { return (TextWrapping)_textWrap; }
            set { _textWrap = (int)value; }
        }
        /// <summary>
        /// Разделители, по которым режется текст, не влезающий в поле; null - стандартные.
        /// </summary>
        public string[] Splits { get; set; }
        /// <summary>
        /// Печатать на добавочном листе.
        /// </summary>
        public bool PrintOnDop { get; set; }
        #endregion
    }
    #endregion
}
