/*
 * Compares two rate calculations on the same cloud declarations. For each fetched declaration it
 * builds two separate GTD objects, runs the old per-goods calculation on one and the new
 * orchestrator on the other, and then compares them. Run consumes the fetcher's queue on the
 * calling thread, so calculations run one at a time while downloads continue in the background.
 * Download and calculation failures are counted in RunSummary and printed, and they do not stop
 * the run. During each declaration a timer logs the current stage every 15 seconds, reading the
 * volatile stage field. Differences are written to the console; progress and diagnostics go to the
 * log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using AutoMapper;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.G47Recalc;
using BrokerDataClasses.Service.G47Recalc.Diagnostics;
using Cloud.Dto.v1;
using Core;
using Unity;


namespace G47DiffRunner
{
    /// <summary>Сверка: CloudAPI → DTO → GTD → старый и новый механизм на независимых GTD → сравнение.</summary>
    sealed class RunSummary
    {
        public int Total;
        public int Compared;
        public int WithDifferences;
        public int Failed;
        /// <summary>
        /// Total plays no part here, so an empty reference list counts as clean.
        /// </summary>
        public bool IsClean { get { return WithDifferences == 0 && Failed == 0; } }
    }

    sealed class DiffRunner
    {
        /// <summary>
        /// The first tick comes 15 s after a declaration starts, so quick declarations produce no
        /// heartbeat line.
        /// </summary>
        const int HeartbeatMs = 15000;

        readonly Options _options;
        readonly Action<string> _log;
        readonly LegacyDeclarationV1Mapper _declarationMapper;
        readonly IMapper _mapper;

        /// <summary>
        /// One orchestrator is shared by all runs and created on first use, with the deterministic
        /// conflict resolver below.
        /// </summary>
        static readonly Lazy<G47RecalcOrchestrator> _orchestrator = new Lazy<G47RecalcOrchestrator>(() =>
            G47RecalcOrchestrator.CreateWith(new ChooseRateLikeConflictResolver(), null));

        /// <summary>Счетчики и текущий этап читает из другого потока сторожок.</summary>
        volatile int _goodsCount;
        volatile string _stage = "";

        public DiffRunner(Options options, Action<string> log)
        {
            _options = options;
            _log = log;
            var mapper = Bootstrap.Container.Resolve<IMapper>();
            _declarationMapper = new LegacyDeclarationV1Mapper(mapper);
            _mapper = mapper;
        }

        public RunSummary Run(IReadOnlyList<DeclarationRef> references)
        {
            var summary = new RunSummary { Total = references.Count };
            var fetcher = new CloudDeclarationFetcher(_options.FetchParallelism);
            // Getting the token before Start makes a missing token stop the run before any
            // download begins.
            var tokenExpiresUtc = fetcher.WarmUpAccessToken();
            _log(tokenExpiresUtc == null
                 ? "ВНИМАНИЕ: токен CloudAPI не читается как JWT — он будет запрашиваться заново на каждую ДТ."
                 : "Токен CloudAPI действует до " + tokenExpiresUtc.Value.ToLocalTime().ToString() + " (обновляется по истечении).");
            var queue = fetcher.Start(references);
            var total = Stopwatch.StartNew();
            // Counts both failed and processed items, for the progress line.
            var done = 0;
            // MoveNext blocks until an item arrives; the loop ends only after the fetcher calls
            // CompleteAdding and the queue is drained.
            using (var fetched = queue.GetConsumingEnumerable().GetEnumerator())
            {
                while (fetched.MoveNext())
                {
                    var item = fetched.Current;
                    done++;
                    if (item.Error != null)
                    {
                        summary.Failed++;
                        Console.WriteLine("ДТ {0}: НЕ ЗАГРУЖЕНА — {1}", item.Reference.Id, Describe(item.Error));
                        Console.WriteLine();
                        continue;
                    }
                    var watch = Stopwatch.StartNew();
                    _stage = "разбор документа";

                    // The timer fires on a pool thread, and disposing it at the end of the using
                    // stops the heartbeat for this declaration.
                    using (new Timer(_ => _log(string.Format(
                               "    … {0}: {1}, уже {2:0} с", item.Reference.Id, _stage, watch.Elapsed.TotalSeconds)),
                               null, HeartbeatMs, HeartbeatMs))
                    {
                        try
                        {
                            ProcessOne(item, summary);
                            // Reached only when ProcessOne returns, so a declaration with
                            // differences is counted in both Compared and WithDifferences.
                            summary.Compared++;
                        }
                        catch (Exception ex)
                        {
                            summary.Failed++;
                            Console.WriteLine("ДТ {0}: ОШИБКА РАСЧЁТА — {1}", item.Reference.Id, Describe(ex));
                            Console.WriteLine();
                            _log(ex.ToString());
                        }
                    }
                    // Runs after every declaration, whether it succeeded or failed.
                    AppEnvironment.CleanTemp();
                    _log(string.Format("[{0}/{1}] {2} товаров={3} за {4:0.0} с (всего {5:0.0} с)",
                        done, summary.Total, item.Reference.Id, _goodsCount, watch.Elapsed.TotalSeconds, total.Elapsed.TotalSeconds));
                }
            }
            return summary;
        }

        void ProcessOne(FetchedDeclaration fetched, RunSummary summary)
        {
            // Settings go into the global PropertiesData before both GTDs are built, so both
            // mechanisms see the same settings.
            if (_options.ApplyDeclarationSettings) ApplyDeclarationSettings(fetched.Declaration);

            // ДВА ЭКЗЕМПЛЯРА GTD: на одном GTD один механизм затирал бы результат второго.
            var oldGtd = BuildGtd(fetched.Declaration);
            var newGtd = BuildGtd(fetched.Declaration);
            // Total goods rows are excluded, matching the goods that CalcOld and CalcNew
            // recalculate.
            _goodsCount = oldGtd.Goodys.Count(g => !g.IsTotalGoody);

            // Старый механизм — CalcG47Lines по каждому товару.
            _stage = "старый механизм";
            _log("    валюты перед старым: " + DescribeCurrencies(oldGtd));
            CalcOld(oldGtd);

            // Новый механизм — G47RecalcOrchestrator.RecalcAsync.
            _stage = "новый механизм";
            _log("    валюты перед новым:  " + DescribeCurrencies(newGtd));
            CalcNew(newGtd);

            _stage = "сравнение";
            // The count is capped by MaxDiffsPerDeclaration, so reaching the cap prints the
            // truncation note even when exactly that many differences exist.
            var differences = G47Comparer.Compare(oldGtd, newGtd, _options.MaxDiffsPerDeclaration);
            if (differences.Count == 0) return;
            summary.WithDifferences++;
            Console.WriteLine("ДТ {0}{1}: расхождений — {2}", fetched.Reference.Id, DescribeNumber(oldGtd), differences.Count);
            foreach (var diff in differences) Console.WriteLine("    " + diff);
            if (differences.Count >= _options.MaxDiffsPerDeclaration) Console.WriteLine("    ... вывод обрезан по --max-diffs");
            Console.WriteLine();
        }

        /// <summary>DTO v1 → GTD через <see cref="LegacyDeclarationV1Mapper"/>.</summary>
        BrokerDataClasses.GTD BuildGtd(DeclarationType declaration)
        {
            return _declarationMapper.Map(declaration);
        }

        /// <summary>Диагностика: какие валюты и курсы вошли в каждый расчет.</summary>
        static string DescribeCurrencies(GTD gtd)
        {
            if (gtd.CurrencyList == null || gtd.CurrencyList.List.Count == 0) return "<нет>";
            return string.Join(", ", gtd.CurrencyList.List.Select(c => c.Code + "=" + c.Rate));
        }

        /// <summary>Применяет настройки профиля документа, пришедшие с декларацией, к <c>PropertiesData</c>.</summary>
        void ApplyDeclarationSettings(DeclarationType declaration)
        {
            // A missing or empty property array leaves the current settings untouched.
            if (declaration.Property == null || declaration.Property.Length == 0) return;
            PropertiesData.Load();
            PropertiesData.ApplyProperties(_mapper.Map<DbProperty[]>(declaration.Property), false);
        }

        static string DescribeNumber(GTD gtd)
        {
            var num = gtd.NumID;
            return string.IsNullOrEmpty(num) ? string.Empty : " [" + num + "]";
        }

        static string Describe(Exception ex)
        {
            // Walks to the innermost exception: for A wrapping B wrapping C, the text shows A and
            // C and leaves out B.
            var root = ex;
            while (root.InnerException != null) root = root.InnerException;
            return root == ex ? ex.GetType().Name + ": " + ex.Message
                              : ex.GetType().Name + ": " + ex.Message + " -> " + root.GetType().Name + ": " + root.Message;
        }

        // ------------------------------------------------------------------ ставки ---

        /// <summary>Старый механизм: CalcG47Lines по каждому товару при выключенном AutoCalcGB, который затем восстанавливается.</summary>
        static void CalcOld(GTD gtd)
        {
            // AutoCalcGB is off during the loop and restored in finally, even when a calculation
            // throws.
            var goodys = gtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
            var autoCalc = gtd.AutoCalcGB;
            gtd.AutoCalcGB = false;
            try
            {
                foreach (var goody in goodys)
                {
                    // Cleared before each goods item, so each CalcG47Lines call starts with an
                    // empty list.
                    Rates.list_autorate.Clear();
                    goody.CalcG47Lines(true);
                }
            }
            finally
            {
                gtd.AutoCalcGB = autoCalc;
            }
        }

        /// <summary>Новый механизм — пересчёт всех товаров через <see cref="G47RecalcOrchestrator"/>.</summary>
        static void CalcNew(GTD gtd)
        {
            var goodys = gtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
            // With no goods left, the orchestrator is neither created nor called.
            if (goodys.Count == 0) return;
            // Blocks the calling thread until the recalculation finishes, keeping declarations
            // sequential.
            _orchestrator.Value.RecalcAsync(goodys, false).GetAwaiter().GetResult();
        }

        // ------------------------------------------------------------------ диалог выбора ---

        /// <summary>Конфликты ставок разрешаются без окна и детерминированно: по <c>TRStr</c>, потом по <c>Comment</c>,
        /// чтобы и прогоны между собой были сопоставимы.</summary>
        sealed class ChooseRateLikeConflictResolver : IRateConflictResolver
        {
            /// <summary>
            /// For each conflict key, the candidate with the smallest TRStr is chosen, and ties go
            /// to the smaller Comment. The result is returned already completed.
            /// </summary>
            public System.Threading.Tasks.Task<RateResolution> ResolveAsync(IReadOnlyList<RateConflict> conflicts)
            {
                var rates = conflicts.ToDictionary(
                    c => c.Key,
                    c => c.Candidates.OrderBy(r => r.TRStr).ThenBy(r => r.Comment).First());
                return System.Threading.Tasks.Task.FromResult(new RateResolution(rates, null, false));
            }
        }
    }
}
