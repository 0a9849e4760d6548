/*
 * Splits a string where it stops fitting a box of given font, size, width and height, returning
 * the part that fits and putting the rest in an out string. TrimToFit first tries a
 * character-count estimate, then lays the text out line by line with the WPF TextFormatter in
 * MeasureFitIndex, and moves the cut back to the nearest whitespace. StringTextSource feeds the
 * string to the formatter, and the two property classes supply fixed left-to-right, wrapping,
 * black-text settings. The formatter and the paragraph and run properties sit in static caches
 * keyed by font name and size, which ClearCaches empties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace Printing.Optimization
{
    /// <summary>
    /// Value-type print constraints so they are cheap to pass.
    /// </summary>
    public readonly struct PrintText
    {
        public readonly string FontName;
        public readonly double FontSize;
        public readonly double Width;
        public readonly double Height;

        public PrintText(string fontName, double fontSize, double width, double height)
        {
            FontName = fontName;
            FontSize = fontSize;
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// TrimToFit with WPF text measurement.
    /// </summary>
    public static class TextTrimmer
    {
        /// <summary>The public API you keep calling.</summary>
        public static string TrimToFit(string text, in PrintText pt, out string overflow)
        {
            // The out value is set before any return, so text that fits leaves it empty; null or
            // empty text is returned unchanged.
            overflow = string.Empty;
            if (string.IsNullOrEmpty(text)) return text;

            // Fast path: surely fits (avoids even touching WPF)
            if (FitsRoughly(text.Length, pt)) return text;

            int idx = MeasureFitIndex(pt, text);
            // A fit index at or past the end means every character was laid out, so nothing
            // overflows.
            if (idx >= text.Length) return text;

            // Example: "hello world" cut at 8 moves back to 6, returning "hello " with overflow
            // "world"; text with no whitespace before the cut moves back to 0, giving an empty
            // result and all text as overflow.
            idx = BacktrackToWordBoundary(text, idx);
            // Leading whitespace is dropped, so the overflow can start the next box without a
            // blank.
            overflow = text.Substring(idx).TrimStart();
            return text.Substring(0, idx);
        }

        #region crude estimate
        private static bool FitsRoughly(int length, PrintText pt)
        {
            // Example: at FontSize 12 one character is taken as 12 wide, so Width 300 allows 25
            // characters.
            double emWidth = pt.FontSize;             // assume no character wider than an em
            // A FontSize of zero makes this infinite, so any length passes the width test.
            double maxChars = pt.Width / emWidth;
            // Only an estimate, so it is trusted only for text that surely fits one line, in a box
            // at least two font sizes high; anything else is measured by WPF.
            return length <= maxChars && pt.Height >= pt.FontSize * 2;
        }
        #endregion

        #region exact measurement
        private static int MeasureFitIndex(PrintText pt, string text)
        {
            // Created once on first use and reused by every later call.
            _formatter ??= TextFormatter.Create();
            int start = 0;
            double consumedHeight = 0;

            // cache paragraph props so we don’t allocate one per line
            string key = pt.FontName + "|" + pt.FontSize.ToString(CultureInfo.InvariantCulture);
            // The key holds only font and size, so a cached instance keeps the Width of the first
            // call for that key; that width feeds only its tab increment, while FormatLine gets
            // pt.Width directly.
            if (!_paraProps.TryGetValue(key, out GenericTextParagraphProperties? paraProps))
            {
                paraProps = new GenericTextParagraphProperties(
                    new Typeface(pt.FontName), pt.FontSize, Brushes.Black, pt.Width);
                _paraProps[key] = paraProps;
            }

            // A line is started only while a full FontSize of height is still free; the line is
            // kept only if its measured height still fits, and that height is then added.
            while (start < text.Length && consumedHeight + pt.FontSize <= pt.Height)
            {
                using var line = _formatter.FormatLine(
                    new StringTextSource(text, start, key),
                    0, pt.Width, paraProps, null);

                // A line that takes no characters would repeat forever, so layout stops.
                if (line.Length == 0) break;
                if (consumedHeight + line.Height > pt.Height) break;

                // line.Length counts every character the line consumed, including trailing spaces
                // and line breaks, so the next line starts right after them.
                start += line.Length;
                consumedHeight += line.Height;
            }
            // The count of characters that fit, equal to text.Length when all of it fits.
            return start;
        }
        #endregion

        private static int BacktrackToWordBoundary(string text, int idx)
        {
            while (idx > 0 && !char.IsWhiteSpace(text[idx - 1])) idx--;
            return idx;
        }

        /// <summary>Drop cached text properties if you change font names or sizes.</summary>
        public static void ClearCaches()
        {
            // The formatter is kept; only the font-keyed properties are dropped and rebuilt on the
            // next measurement.
            _paraProps.Clear();
            StringTextSource.ClearCache();
        }

        private static TextFormatter? _formatter;

        private static readonly Dictionary<string, GenericTextParagraphProperties> _paraProps = new();
    }

    #region helpers

    /// <summary>WPF needs a TextSource implementation; this one wraps a plain string chunk.</summary>
    internal sealed class StringTextSource : TextSource
    {
        private readonly string _text;
        private readonly int _startIndex;
        private readonly TextRunProperties _runProps;

        public StringTextSource(string text, int startIndex, string cacheKey)
        {
            _text = text;
            _startIndex = startIndex;
            _runProps = RunPropsCache.Get(cacheKey);
        }

        /// <summary>
        /// The formatter asks by index relative to the line start, so it is shifted by _startIndex
        /// to reach the full string.
        /// </summary>
        public override TextRun GetTextRun(int textSourceCharacterIndex)
        {
            int idx = _startIndex + textSourceCharacterIndex;
            // Past the end the formatter receives a paragraph end, which closes the last line.
            if (idx >= _text.Length) return new TextEndOfParagraph(1);
            // Text is handed over in runs of at most 512 characters; the formatter asks again for
            // the rest.
            int len = Math.Min(512, _text.Length - idx);
            return new TextCharacters(_text, idx, len, _runProps);
        }

        /// <summary>
        /// Runs carry no text effects, so both index spaces are the same.
        /// </summary>
        public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int textSourceCharacterIndex)
            => textSourceCharacterIndex;

        public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndex)
        {
            // No preceding text is reported, so the formatter sees each line as starting fresh.
            var empty = new CharacterBufferRange(string.Empty, 0, 0);
            return new TextSpan<CultureSpecificCharacterBufferRange>(0,
                new CultureSpecificCharacterBufferRange(CultureInfo.CurrentCulture, empty));
        }

        // simple run prop cache
        private static class RunPropsCache
        {
            private static readonly Dictionary<string, TextRunProperties> _cache = new();

            public static TextRunProperties Get(string key)
            {
                if (!_cache.TryGetValue(key, out var props))
                {
                    int split = key.LastIndexOf('|');
                    string fnt = key.Substring(0, split);
                    // Parses the size written by MeasureFitIndex with the invariant culture.
                    double size = double.Parse(key.Substring(split + 1), CultureInfo.InvariantCulture);
                    props = new GenericTextRunProperties(new Typeface(fnt), size, Brushes.Black);
                    _cache[key] = props;
                }
                return props;
            }

            internal static void ClearInternalCache() => _cache.Clear();
        }

        public static void ClearCache() => RunPropsCache.ClearInternalCache();
    }

    /// <summary>Paragraph wrapper for the formatter.</summary>
    internal sealed class GenericTextParagraphProperties : TextParagraphProperties
    {
        private readonly TextRunProperties _defaultProps;
        private readonly double _maxWidth;

        public GenericTextParagraphProperties(
            Typeface tf, double fontSize, Brush brush, double width)
        {
            // These defaults are built per paragraph instance, apart from the run properties in
            // RunPropsCache.
            _defaultProps = new GenericTextRunProperties(tf, fontSize, brush);
            _maxWidth = width;
        }

        public override FlowDirection FlowDirection => FlowDirection.LeftToRight;
        public override TextAlignment TextAlignment => TextAlignment.Left;
        public override bool FirstLineInParagraph => false;
        /// <summary>
        /// NaN leaves each line's height to the font, which MeasureFitIndex then reads as
        /// line.Height.
        /// </summary>
        public override double LineHeight => double.NaN;
        public override bool AlwaysCollapsible => false;
        public override TextRunProperties DefaultTextRunProperties => _defaultProps;
        /// <summary>
        /// Wrapping lets FormatLine break at the given width, producing one line per call.
        /// </summary>
        public override TextWrapping TextWrapping => TextWrapping.Wrap;
        public override TextMarkerProperties TextMarkerProperties => null!;
        public override double Indent => 0;
        public override double ParagraphIndent => 0;
        public override TextDecorationCollection TextDecorations => new();

        /// <summary>
        /// Tabs advance by the width captured when the instance was built.
        /// </summary>
        public override double DefaultIncrementalTab => _maxWidth;

        
    }

    /// <summary>Cheap run properties.</summary>
    internal sealed class GenericTextRunProperties : TextRunProperties
    {
        private readonly Typeface _tf;
        private readonly double _size;
        private readonly Brush _brush;

        public GenericTextRunProperties(Typeface tf, double size, Brush brush)
        {
            _tf = tf;
            _size = size;
            _brush = brush;
        }

        public override Typeface Typeface => _tf;
        public override double FontRenderingEmSize => _size;
        public override double FontHintingEmSize => _size;
        public override TextDecorationCollection TextDecorations => new();
        public override Brush ForegroundBrush => _brush;
        public override Brush BackgroundBrush => null!;
        public override CultureInfo CultureInfo => CultureInfo.CurrentCulture;
        public override TextEffectCollection TextEffects => new();
    }
    #endregion
}
