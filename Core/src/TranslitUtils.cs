/*
 * Transliterates Cyrillic letters by finding each lowercased character in a lowercase alphabet
 * string and appending the Latin string at the same index.
 */
using System.Text;

namespace Core
{
    /// <summary>
    /// Транслитерация русского текста латиницей (для имён метрик и т.п.).
    /// </summary>
    public static class TranslitUtils
    {
        private const string Russian = "абвгдеёжзийклмнопрстуфхцчшщъыьэюя";

        /// <summary>
        /// Must stay index-aligned with Russian, with 33 entries, one per letter; ъ and ь map to
        /// empty strings and drop out.
        /// </summary>
        private static readonly string[] Latin =
        {
            "a", "b", "v", "g", "d", "e", "e", "zh", "z", "i", "y", "k", "l", "m", "n", "o", "p",
            "r", "s", "t", "u", "f", "kh", "ts", "ch", "sh", "shch", "", "y", "", "e", "yu", "ya"
        };

        /// <summary>
        /// Заменяет русские буквы латинскими (заглавные - с заглавной), прочие символы оставляет.
        /// </summary>
        public static string RussianToEnglish(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                int i = Russian.IndexOf(char.ToLowerInvariant(c));
                if (i < 0)
                {
                    result.Append(c);
                    continue;
                }
                string s = Latin[i];
                // Only the first Latin letter is capitalised, so Щ gives Shch and Ж gives Zh; an
                // uppercase Ъ maps to empty and skips casing.
                if (char.IsUpper(c) && s.Length > 0)
                    s = char.ToUpperInvariant(s[0]) + s.Substring(1);
                result.Append(s);
            }
            return result.ToString();
        }
    }
}
