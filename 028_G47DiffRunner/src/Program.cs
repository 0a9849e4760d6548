/*
 * Entry point: sets UTF-8 console output, parses the options, initializes the environment and
 * resolves the declarations, then hands them to DiffRunner and turns its summary into an exit
 * code. Bad arguments, an empty list and any exception during the run all return 2. A clean
 * summary returns 0, and any other summary returns 1.
 */
using System;
using System.Text;

namespace G47DiffRunner
{
    internal static class Program
    {
        private const int ExitClean = 0;
        private const int ExitDifferences = 1;
        private const int ExitBadUsage = 2;

        [STAThread]
        private static int Main(string[] args)
        {
            TrySetUtf8Output();

            if (!Options.TryParse(args, out var options, out var parseError))
            {
                if (!string.IsNullOrEmpty(parseError))
                    Console.Error.WriteLine($"Ошибка аргументов: {parseError}");
                Console.Error.WriteLine();
                Console.Error.WriteLine(Options.Usage);
                return ExitBadUsage;
            }

            // Progress messages reach stderr only with --verbose; otherwise the delegate discards
            // them.
            Action<string> log = options.Verbose
                ? message => Console.Error.WriteLine(message)
                : (Action<string>)(message => { });

            RunSummary summary;
            try
            {
                AppEnvironment.Init(options, log);
                var refs = DeclarationSource.Resolve(options, log);

                // An empty list counts as a bad launch with code 2, not as a clean result.
                if (refs.Count == 0)
                {
                    Console.Error.WriteLine("Список деклараций пуст — сверять нечего.");
                    return ExitBadUsage;
                }

                log($"Деклараций к сверке: {refs.Count}; загрузок параллельно: {options.FetchParallelism}");

                try
                {
                    summary = new DiffRunner(options, log).Run(refs);
                }
                finally
                {
                    // Being in a finally block, CleanTemp runs whether Run returns or throws, but
                    // only once Resolve has returned a non-empty list.
                    AppEnvironment.CleanTemp();
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Прогон прерван: {ex.Message}");
                Console.Error.WriteLine(ex);
                return ExitBadUsage;
            }

            return Report(summary);
        }

        private static int Report(RunSummary summary)
        {
            // A clean summary returns 0. Otherwise the totals line is printed and 1 is returned.
            if (summary.IsClean)
            {
                Console.WriteLine($"Все расчёты совпадают: сверено деклараций — {summary.Compared}, расхождений нет.");
                return ExitClean;
            }

            Console.WriteLine($"Итог: сверено {summary.Compared} из {summary.Total}; " +
                              $"с расхождениями — {summary.WithDifferences}; не обработано — {summary.Failed}.");
            return ExitDifferences;
        }

        private static void TrySetUtf8Output()
        {
            try
            {
                Console.OutputEncoding = Encoding.UTF8;
            }
            catch
            {
                // Перенаправленный вывод без консоли — кодировка не важна.
            }
        }
    }
}
