/*
 * Builds the list of declaration references to compare. DeclarationRef pairs an id with an
 * optional version and parses the text forms "guid" and "guid;version". Resolve uses only the
 * first source that is present: explicit ids win over a file, and a file wins over the database.
 * File lines are parsed strictly, and any bad line stops the whole read. Database rows without an
 * id or version are skipped, and repeated ids are dropped. References without a version may come
 * from ids or a file; they pass through here and fail later at the fetch stage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Npgsql;


namespace G47DiffRunner
{
    /// <summary>Идентификатор декларации и её <b>версия</b>. Версия обязательна: CloudAPI по <c>null</c> падает в
    /// <c>NullReferenceException</c>, то есть «последнюю версию» средство получить не может и брать её на себя не должно.</summary>
    sealed class DeclarationRef
    {
        public DeclarationRef(Guid id, int? version)
        {
            Id = id;
            Version = version;
        }

        public Guid Id { get; private set; }

        /// <summary>Версия декларации; <c>null</c> — не задана и запросу уйти не может.</summary>
        public int? Version { get; private set; }


        /// <summary>Разбирает «guid» или «guid;версия».</summary>
        public static bool TryParse(string raw, out DeclarationRef reference, out string error)
        {
            // Outputs are reset first, so every failure path leaves reference null.
            reference = null;
            error = null;
            if (string.IsNullOrWhiteSpace(raw))
            {
                error = "пустой идентификатор";
                return false;
            }
            var value = raw.Trim();
            int? version = null;
            // Only the first ';' splits the text. "guid;5" gives version 5. "guid;" and "guid;5;6"
            // both fail, because "" and "5;6" are not numbers.
            var separator = value.IndexOf(';');
            if (separator >= 0)
            {
                var versionText = value.Substring(separator + 1).Trim();
                value = value.Substring(0, separator).Trim();
                if (!int.TryParse(versionText, out var parsed))
                {
                    error = "не число в версии — " + versionText;
                    return false;
                }
                version = parsed;
            }
            if (!Guid.TryParse(value, out var id))
            {
                error = "не guid — " + value;
                return false;
            }
            reference = new DeclarationRef(id, version);
            return true;
        }

        /// <summary>
        /// Matches the TryParse format: a reference with a version prints as "id;version", one
        /// without prints only the id.
        /// </summary>
        public override string ToString() => Version == null ? Id.ToString() : Id + ";" + Version;
    }

    /// <summary>Источник списка деклараций:
    /// <para>• <see cref="Options.Ids"/> — явно заданные идентификаторы (id;версия);</para>
    /// <para>• <see cref="Options.IdsFile"/> — построчный список в файле;</para>
    /// <para>• иначе — запрос к Postgres (<see cref="Options.DeclarationsQuery"/>) с параметрами take/skip.</para></summary>
    static class DeclarationSource
    {
        public static List<DeclarationRef> Resolve(Options options, Action<string> log)
        {
            // Returns a copy, so changing the result does not change options.Ids.
            if (options.Ids.Count > 0) return new List<DeclarationRef>(options.Ids);
            if (!string.IsNullOrEmpty(options.IdsFile)) return ReadFromFile(options.IdsFile);
            return ReadFromDatabase(options, log);
        }

        static List<DeclarationRef> ReadFromFile(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("Не найден файл со списком деклараций: " + path, path);
            var result = new List<DeclarationRef>();
            // Counts every physical line, including skipped ones, so the error names the real line
            // in the file.
            var line = 0;
            string error;
            foreach (var raw in File.ReadAllLines(path))
            {
                line++;
                var text = raw.Trim();
                if (text.Length == 0 || text.StartsWith("#")) continue;   // построчный список, пустые и комментарии — пропуск
                if (!DeclarationRef.TryParse(text, out var reference, out error))
                    throw new InvalidOperationException(path + ", строка " + line + ": " + error);
                result.Add(reference);
            }
            return result;
        }

        static List<DeclarationRef> ReadFromDatabase(Options options, Action<string> log)
        {
            var result = new List<DeclarationRef>();
            // Дубликат id отбрасывается и считается.
            var seen = new HashSet<Guid>();
            var duplicates = 0;
            // The connection string is logged only through Redact.
            log("БД деклараций: " + Redact(options.DeclarationsDb));
            log("Запрос:        " + options.DeclarationsQuery);
            log("@take:         " + options.Take);
            log("@skip:         " + options.Skip);
            using (var connection = new NpgsqlConnection(options.DeclarationsDb))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = options.DeclarationsQuery;
                    // Timeout is 300 seconds for the whole query.
                    command.CommandTimeout = 300;
                    // Both parameters are always bound, whether or not the query text uses @take
                    // and @skip.
                    command.Parameters.AddWithValue("take", options.Take);
                    command.Parameters.AddWithValue("skip", options.Skip);
                    using (var reader = command.ExecuteReader())
                    {
                        // Версия обязательна: CloudAPI по null падает в NullReferenceException, поэтому она идёт второй колонкой запроса.
                        if (reader.FieldCount < 2)
                            throw new InvalidOperationException(
                                "Запрос должен возвращать две колонки: идентификатор ДТ и версию. Версия обязательна " +
                                "— CloudAPI не отдаёт последнюю версию по null.");
                        while (reader.Read())
                        {
                            var raw = reader.GetValue(0);
                            // Rows whose id is NULL are skipped without a count or log line.
                            if (raw == null || raw == DBNull.Value) continue;
                            // A Guid column is used as is; other values are turned into text and
                            // parsed, and one unparsable value stops the whole read.
                            if (!(raw is Guid id) && !Guid.TryParse(Convert.ToString(raw), out id))
                                throw new InvalidOperationException(
                                    "Первая колонка запроса не содержит идентификатор ДТ: " + raw);
                            var versionRaw = reader.GetValue(1);
                            if (versionRaw == null || versionRaw == DBNull.Value) continue;   // нет версии — запросу уйти не может
                            // The first occurrence wins: if an id comes with version 3 and then
                            // with version 4, version 3 is kept and the duplicate counter rises to
                            // 1.
                            if (seen.Add(id)) result.Add(new DeclarationRef(id, Convert.ToInt32(versionRaw)));
                            else duplicates++;
                        }
                    }
                }
            }
            if (duplicates > 0) log("Повторов идентификаторов в выборке отброшено: " + duplicates);
            return result;
        }

        /// <summary>
        /// Any key containing "password" in any case, or exactly "pwd", is masked with ***. If the
        /// string cannot be parsed, a fixed placeholder is returned, so the raw string is never
        /// logged.
        /// </summary>
        static string Redact(string connectionString)
        {
            try
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                foreach (string key in builder.Keys.Cast<string>().ToList())
                {
                    if (key.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0
                        || string.Equals(key, "pwd", StringComparison.OrdinalIgnoreCase))
                        builder[key] = "***";
                }
                return builder.ConnectionString;
            }
            catch { return "<строка подключения скрыта>"; }
        }
    }
}
