using System.Collections.Generic;

namespace Cat.Desktop.SDK.Helpers
{
    // Префиксы кода ТНВЭД для запросов, сравнивающих вводимый код с GroupeCode/groupcode:
    // длина префиксов задаётся длиной введённого кода.
    public static class TnvedPrefixHelper
    {
        // Префиксы кода по возрастанию длины: от первого символа до полного кода.
        // includeUniversal = true добавляет в начало префикс «%».
        public static List<string> BuildPrefixes(string code, bool includeUniversal = false)
        {
            // For example, "0101" gives "0", "01", "010" and "0101". With includeUniversal, "%"
            // comes first. A null or empty code yields an empty list, or just "%".
            var length = code?.Length ?? 0;
            var result = new List<string>(length + 1);

            if (includeUniversal)
                result.Add("%");

            if (string.IsNullOrEmpty(code))
                return result;

            for (var i = 1; i <= length; i++)
                result.Add(code.Substring(0, i));

            return result;
        }
    }
}
