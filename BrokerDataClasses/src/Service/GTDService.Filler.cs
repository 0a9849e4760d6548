using System;
using System.Linq;

namespace BrokerDataClasses.Service
{
    public static partial class GTDService
    {
        /// <summary>
        /// ФИО заполнившего гр. 54 совпадает с именем пользователя Портала (AppData.RemoteUser): те же слова
        /// в любом порядке, без учёта регистра и различия е/ё. Без пользователя Портала сравнивать не с чем - совпадает.
        /// </summary>
        public static bool IsFillerMatchCurrentRemoteUser(string fillerName, string fillerSurname, string fillerMiddleName)
        {
            var user = AppData.RemoteUser;
            if (user == null)
                return true;
            var filler = NameWords(string.Join(" ", fillerSurname, fillerName, fillerMiddleName));
            var remote = NameWords(user.DisplayName);
            return filler.Length > 0 && filler.SequenceEqual(remote);
        }

        private static string[] NameWords(string name)
        {
            return (name ?? string.Empty)
                .ToUpperInvariant()
                .Replace('Ё', 'Е')
                .Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .OrderBy(w => w, StringComparer.Ordinal)
                .ToArray();
        }
    }
}
