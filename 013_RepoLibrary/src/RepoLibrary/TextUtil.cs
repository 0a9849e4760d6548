namespace RepoLibrary
{
    public static class TextUtil
    {
        /// <summary>
        /// Начало текста не длиннее maxLength знаков: до последнего пробела в этих пределах (целыми словами),
        /// а без пробела - ровно maxLength знаков. Текст короче целиком.
        /// </summary>
        public static string GetTextLength(string text, int maxLength)
        {
            if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
            {
                return text ?? string.Empty;
            }
            int space = text.LastIndexOf(' ', maxLength - 1);
            return space > 0 ? text.Substring(0, space + 1) : text.Substring(0, maxLength);
        }
    }
}
