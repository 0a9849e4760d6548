using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media.TextFormatting;
using RepoLibrary;

namespace Printing.Optimization
{
    /// <summary>
    /// Replacement for text-fit trimming.
    /// Call <see cref="GetTrimIndexOptimized"/> to get the trim index.
    /// </summary>
    public static class TrimHelper
    {
        // ──────────────────────────────────────────────────────────────────────
        //   1) one-time data structures (populate at app start or lazily)
        // ──────────────────────────────────────────────────────────────────────
        private static readonly string[] _defaultSplits =
        {
            " ", ";", ",", ":", "$", "%", "(", ")", "-", "+", "/", "\\",
            "[", "]", "{", "}", "|", "!", "№", "\r", "\t", "\n"
        };
        private static readonly HashSet<char> _splitLookup = new();

        static TrimHelper()
        {
            foreach (string s in _defaultSplits)
                if (s.Length == 1) _splitLookup.Add(s[0]);
        }

        // cached paragraph props so we don’t allocate one per line when we DO measure
        private static readonly Dictionary<string, GenericTextParagraphProperties> _paraProps = new();

        // reuse one formatter instance forever
        private static TextFormatter? _formatter;

        // ──────────────────────────────────────────────────────────────────────
        //   PUBLIC API ⇒ the only thing you need to call
        // ──────────────────────────────────────────────────────────────────────
        public static int GetTrimIndexOptimized(
            RepoLibrary.PrintText pt,
            string text,
            string addedText,
            int maxLines)
        {
            //
            // Early-outs that don’t even look at the string
            //
            if (string.IsNullOrEmpty(text)) return 0;

            // Build a *local* PrintText that replicates the caller’s settings but
            // switches “Height” to the line-limited height when maxLines is set.
            string[]? splits = (pt.Splits != null && pt.Splits.Length > 0)
                            ? pt.Splits
                            : null;   // null = use default, cheaper

            // With a line limit, each line is counted as FontSize plus 3. Example: 3 lines at size
            // 10 give a height of 39.
            double maxHeight = maxLines > 0
                ? maxLines * (pt.FontSize + 3)
                : pt.Height;

            var wpfPt = new PrintText(
                fontName: pt.FontName,
                fontSize: pt.FontSize,
                width: pt.Width,
                height: maxHeight);

            //
            // 1) Ask WPF once at native speed where the trim point is
            //
            int fitIdx = MeasureFitIndex(wpfPt, text);
            // text.Length means everything fits, and in that case addedText is never checked.
            if (fitIdx >= text.Length)
                return text.Length;            // already fits

            //
            // 2) Slide back to nearest word / delimiter.
            //    Keep slicing until addedText *also* fits.
            //
            int idx = BacktrackToSplit(text, fitIdx, splits);
            // The cut point keeps moving back to earlier separators until the kept text plus
            // addedText measures as fitting. If nothing fits, 0 is returned.
            while (idx > 0 && !Fits(wpfPt, text.AsSpan(0, idx), addedText))
                idx = BacktrackToSplit(text, idx - 1, splits);

            return idx;
        }

        // ──────────────────────────────────────────────────────────────────────
        //   2)  Helpers
        // ──────────────────────────────────────────────────────────────────────

        private static int BacktrackToSplit(string text, int idx, string[]? splits = null)
        {
            // If no extra user list, use the default single-char split set.
            if (splits == null)
            {
                // With the default set, idx stops just after a separator character, so the
                // separator is kept with the text.
                while (idx > 0)
                {
                    char c = text[idx - 1];
                    // Only single-character entries of _defaultSplits are in the lookup.
                    if (_splitLookup.Contains(c)) break;
                    idx--;
                }
                return idx;
            }

            // splits sequence is multi-char, fallback to simple decrement loop
            for (int i = idx; i > 0; i--)
            {
                foreach (string sep in splits)
                {
                    if (string.IsNullOrEmpty(sep)) continue;
                    // With a caller-supplied list, the result is the start of the separator, so
                    // the separator goes to the trimmed-off part.
                    int start = i - sep.Length;
                    if (start >= 0 && text.AsSpan(start, sep.Length).SequenceEqual(sep.AsSpan()))
                        return start;            // matches this separator – stop
                }
            }
            // Returns 0 when no separator occurs before idx.
            return 0;
        }

        private static bool Fits(PrintText pt, ReadOnlySpan<char> main, string suffix)
        {
            // concat manually
            string combined;
            if (suffix.Length == 0)
            {
                combined = main.ToString();
            }
            else
            {
                // The two parts are copied into one buffer so that a single string is measured.
                var temp = new char[main.Length + suffix.Length];
                main.CopyTo(temp.AsSpan());
                suffix.CopyTo(0, temp, main.Length, suffix.Length);
                combined = new string(temp);
            }
            // Fits only if every character of main plus suffix was placed within the height.
            return MeasureFitIndex(pt, combined) >= combined.Length;
        }

        // ──────────────────────────────────────────────────────────────────────
        //  3) Measurement
        // ──────────────────────────────────────────────────────────────────────
        private static int MeasureFitIndex(in PrintText pt, string text)
        {
            _formatter ??= TextFormatter.Create();
            int start = 0;
            double consumedHeight = 0;

            string key = pt.FontName + "|" + pt.FontSize.ToString(CultureInfo.InvariantCulture);
            if (!_paraProps.TryGetValue(key, out GenericTextParagraphProperties? paraProps))
            {
                paraProps = new GenericTextParagraphProperties(
                    new System.Windows.Media.Typeface(pt.FontName),
                    pt.FontSize,
                    System.Windows.Media.Brushes.Black,
                    pt.Width);
                _paraProps[key] = paraProps;
            }

            // Same rule as in TextTrimmer: a line is started only if a full FontSize of height is
            // still free.
            while (start < text.Length && consumedHeight + pt.FontSize <= pt.Height)
            {
                using var line = _formatter.FormatLine(
                    new StringTextSource(text, start, key),
                    0,
                    pt.Width,
                    paraProps,
                    null);

                // Stops when a line takes no characters, so start always moves forward.
                if (line.Length == 0) break;
                if (consumedHeight + line.Height > pt.Height) break;
                start += line.Length;
                consumedHeight += line.Height;
            }
            return start;
        }

    }
}
