/*
 * Parses command-line arguments into an Options instance in one left-to-right pass. Each switch
 * either sets a flag or takes the next argument as its value through TryTakeValue or TryTakeInt. A
 * problem returns false with a message through Fail, while a help switch returns false with no
 * message. After the pass, exactly one declaration source must be present: the declarations
 * database, the --ids list or the ids file. Switches that are not given keep the defaults written
 * on the fields, and the Usage text lists them for the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace G47DiffRunner
{
    /// <summary>
    /// Разобранные аргументы командной строки.
    /// </summary>
    internal sealed class Options
    {
        /// <summary>
        /// Шаблон запроса к БД деклараций по умолчанию: параметры @take и @skip — LIMIT/OFFSET,
        /// первая колонка результата — идентификатор ДТ.
        /// </summary>
        public const string DefaultDeclarationsQuery =
            "SELECT r.\"DeclarationId\", MAX(v.\"Version\") AS \"Version\" " +
            "FROM \"Declaration\".\"RegisteredDeclaration\" r " +
            "JOIN \"Declaration\".\"DeclarationVersion\" v ON v.\"DeclarationId\" = r.\"DeclarationId\" " +
            "GROUP BY r.\"DeclarationId\" " +
            "ORDER BY MAX(r.\"DateCreated\") DESC " +
            "LIMIT @take OFFSET @skip";

        /// <summary>
        /// Подключение к локальной БД STS: ставки, справочники, настройки поиска.
        /// </summary>
        public string StsDb;

        /// <summary>
        /// Пользователь STS, чьи профиль и локальные настройки применяются. Null — первый
        /// пользователь с сохранённым профилем.
        /// </summary>
        public Guid? UserId;

        /// <summary>
        /// Подключение к БД деклараций (PostgreSQL).
        /// </summary>
        public string DeclarationsDb;

        /// <summary>
        /// Запрос к БД деклараций: первая колонка — идентификатор ДТ, параметры @take и @skip.
        /// </summary>
        public string DeclarationsQuery = DefaultDeclarationsQuery;

        /// <summary>
        /// Число деклараций за один запрос (значение параметра @take).
        /// </summary>
        public int Take = 1000;

        /// <summary>
        /// Смещение выборки от самой свежей ДТ — для прогона партиями.
        /// </summary>
        public int Skip;

        /// <summary>
        /// Идентификаторы из командной строки.
        /// </summary>
        public readonly List<DeclarationRef> Ids = new List<DeclarationRef>();

        /// <summary>
        /// Файл с идентификаторами: по одному в строке, версия через ';'.
        /// </summary>
        public string IdsFile;

        /// <summary>
        /// Одновременных загрузок ДТ из облака.
        /// </summary>
        public int FetchParallelism = 8;

        /// <summary>
        /// Prod-контур сервисов.
        /// </summary>
        public bool Prod = true;

        /// <summary>
        /// Применить к расчёту сохранённые настройки автора ДТ из облака.
        /// По умолчанию расчёт идёт на локальных настройках.
        /// </summary>
        public bool ApplyDeclarationSettings;

        /// <summary>
        /// Папка временных файлов расчёта. Чистится после каждой ДТ.
        /// </summary>
        public string TempDirectory;

        /// <summary>
        /// Предел расхождений, печатаемых по одной ДТ; остальное — счётчиком без подробностей.
        /// </summary>
        public int MaxDiffsPerDeclaration = 200;

        /// <summary>
        /// Подробный ход в stderr.
        /// </summary>
        public bool Verbose;

        /// <summary>
        /// Разобрать аргументы. Неверная комбинация — кодом "неверный запуск" в Main.
        /// </summary>
        public static bool TryParse(string[] args, out Options options, out string error)
        {
            // options is created before any check, so it is non-null even when false is returned.
            options = new Options();
            error = null;

            // A null or empty argument array is rejected with a message before any other check.
            if (args == null || args.Length == 0)
                return Fail(out error, "не заданы аргументы");

            // TryTakeValue also advances i, so a switch with a value uses two slots and the loop
            // resumes after the value. For example, "--take 50 --verbose" reads --take at i=0, its
            // value at i=1 and --verbose at i=2.
            for (var i = 0; i < args.Length; i++)
            {
                // Switches are matched exactly and case-sensitively, so a form like --take=50
                // falls to default and fails as unknown.
                switch (args[i])
                {
                    case "--help":
                    case "-h":
                    case "/?":
                        // Help returns false with a null message, which makes Main print only the
                        // usage text. Arguments after it are not read.
                        return Fail(out error, null);
                    case "--db":
                        // A repeated value switch overwrites the earlier value; only --ids
                        // accumulates.
                        if (!TryTakeValue(args, ref i, out options.StsDb))
                            return Fail(out error, "--db без значения");
                        break;
                    case "--user-id":
                        if (!TryTakeValue(args, ref i, out var userIdStr))
                            return Fail(out error, "--user-id без значения");
                        // A value that is not a Guid fails, with the offending text quoted in the
                        // message.
                        if (!Guid.TryParse(userIdStr, out var userId))
                            return Fail(out error, $"--user-id: не guid — {userIdStr}");
                        options.UserId = userId;
                        break;
                    case "--decl-db":
                        if (!TryTakeValue(args, ref i, out options.DeclarationsDb))
                            return Fail(out error, "--decl-db без значения");
                        break;
                    case "--decl-query":
                        if (!TryTakeValue(args, ref i, out options.DeclarationsQuery))
                            return Fail(out error, "--decl-query без значения");
                        break;
                    case "--ids":
                        if (!TryTakeValue(args, ref i, out var idsStr))
                            return Fail(out error, "--ids без значения");
                        // Commas separate entries and empty pieces are dropped, so "a,,b," gives
                        // two pieces. Each piece goes through DeclarationRef.TryParse, and the
                        // first bad piece fails the whole parse with that piece's own error.
                        foreach (var part in idsStr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (!DeclarationRef.TryParse(part, out var d, out var dError))
                                return Fail(out error, $"--ids: {dError}");
                            options.Ids.Add(d);
                        }
                        break;
                    case "--ids-file":
                        if (!TryTakeValue(args, ref i, out options.IdsFile))
                            return Fail(out error, "--ids-file без значения");
                        break;
                    case "--take":
                        // The range check runs only after a successful parse. "--take 0" parses
                        // but is rejected, while "--take ten" already fails in TryTakeInt.
                        if (!TryTakeInt(args, ref i, out options.Take) || options.Take < 1)
                            return Fail(out error, "--take: ожидается положительное число");
                        break;
                    case "--skip":
                        if (!TryTakeInt(args, ref i, out options.Skip) || options.Skip < 0)
                            return Fail(out error, "--skip: ожидается неотрицательное число");
                        break;
                    case "--parallel":
                        if (!TryTakeInt(args, ref i, out options.FetchParallelism) || options.FetchParallelism < 1)
                            return Fail(out error, "--parallel: ожидается положительное число");
                        break;
                    case "--max-diffs":
                        if (!TryTakeInt(args, ref i, out options.MaxDiffsPerDeclaration) || options.MaxDiffsPerDeclaration < 1)
                            return Fail(out error, "--max-diffs: ожидается положительное число");
                        break;
                    case "--apply-declaration-settings":
                        // Flags take no value, and repeating one has no further effect.
                        options.ApplyDeclarationSettings = true;
                        break;
                    case "--test-env":
                        // Nothing in the arguments sets Prod back to true once --test-env is seen.
                        options.Prod = false;
                        break;
                    case "--temp":
                        if (!TryTakeValue(args, ref i, out options.TempDirectory))
                            return Fail(out error, "--temp без значения");
                        break;
                    case "--verbose":
                        options.Verbose = true;
                        break;
                    default:
                        // Any other token ends parsing, including a stray value or a switch typed
                        // in another case.
                        return Fail(out error, $"неизвестный аргумент {args[i]}");
                }
            }

            // Sources are counted by presence only. An empty --decl-db string does not count, and
            // neither does --ids "," because it adds no entries and so ends as "no source". Giving
            // --ids a together with --decl-db x counts 2 and fails.
            var sources = 0;
            if (!string.IsNullOrEmpty(options.DeclarationsDb)) sources++;
            if (options.Ids.Count > 0) sources++;
            if (!string.IsNullOrEmpty(options.IdsFile)) sources++;

            if (sources == 0)
                return Fail(out error, "не задан источник деклараций (--decl-db / --ids / --ids-file)");
            if (sources > 1)
                return Fail(out error, "источник деклараций должен быть один (--decl-db / --ids / --ids-file)");

            return true;
        }

        /// <summary>
        /// Sets the out message and returns false, so a caller can fail in a single return
        /// statement.
        /// </summary>
        private static bool Fail(out string error, string message)
        {
            error = message;
            return false;
        }

        private static bool TryTakeValue(string[] args, ref int i, out string value)
        {
            // When the switch is the last argument there is no value: i is left unmoved and value
            // is null.
            if (i + 1 >= args.Length)
            {
                value = null;
                return false;
            }

            // The pre-increment moves i onto the value, so the caller's loop step then moves past
            // it. Whatever comes next is taken, even another switch: "--db --verbose" sets StsDb
            // to "--verbose".
            value = args[++i];
            return true;
        }

        private static bool TryTakeInt(string[] args, ref int i, out int value)
        {
            // The integer is read with the invariant culture and NumberStyles.Integer, which
            // allows surrounding white space and a leading sign but no group separators or
            // decimals. On any failure value is 0 and the result is false.
            value = 0;
            return TryTakeValue(args, ref i, out var s) &&
                   int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Текст справки (--help, а также выводится при любой ошибке аргументов).
        /// </summary>
        public static readonly string Usage = string.Join(Environment.NewLine,
            "G47DiffRunner — сверяет новый механизм пересчёта гр.47 со старым на боевых декларациях.",
            "",
            "Источник деклараций (обязателен ровно один из трёх):",
            "  --decl-db <строка подключения>   БД деклараций: из неё берутся идентификаторы ДТ",
            "  --ids <guid[;версия],...>        перечисление идентификаторов ДТ через запятую",
            "  --ids-file <путь>                файл со списком: по идентификатору в строке",
            "",
            "БД деклараций (PostgreSQL):",
            $"  --decl-query <SQL>               свой запрос; первая колонка — идентификатор ДТ.",
            $"                                   По умолчанию: {DefaultDeclarationsQuery}",
            "  --take <N>                       значение параметра @take: сколько ДТ взять (по умолчанию 1000)",
            "  --skip <N>                       значение параметра @skip: сколько самых свежих ДТ пропустить",
            "                                   (по умолчанию 0). Прогон партиями: --skip 0, потом --skip 1000,",
            "                                   потом --skip 2000 и так далее.",
            "",
            "Окружение расчёта:",
            "  --db <строка подключения>        локальная БД STS: ставки, справочники, настройки.",
            "                                   По умолчанию — default.udl рядом с exe.",
            "  --user-id <guid>                 пользователь локальной БД, чьи настройки применяются.",
            "                                   По умолчанию — первый пользователь с профилем настроек.",
            "  --apply-declaration-settings     применять к каждой ДТ настройки её автора из облака",
            "                                   (по умолчанию расчёт идёт на локальных настройках)",
            "  --test-env                       неProdовый контур сервисов (только для отладки инструмента)",
            "",
            "Прочее:",
            "  --temp <путь>                    папка для временных файлов расчёта; чистится после",
            "                                   каждой ДТ. По умолчанию G47DiffRunner.temp рядом с exe.",
            "  --parallel <N>                   одновременных загрузок из облака (по умолчанию 8)",
            "  --max-diffs <N>                  предел расхождений, печатаемых по одной ДТ (по умолчанию 200)",
            "  --verbose                        печатать ход выполнения в stderr",
            "  --help                           эта справка",
            "",
            "Код возврата: 0 — всё совпало, 1 — есть расхождения или ошибки, 2 — некорректный запуск.");
    }
}
