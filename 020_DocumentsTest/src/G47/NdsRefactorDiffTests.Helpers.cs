/*
 * Builds the fixtures and reference calculations for comparing the current G47 NDS rate selection
 * with two reference implementations. Tests load each document through LoadDocument. Each run is
 * wrapped in three IDisposable scopes that overwrite, and later restore, AppData.Properties.G47,
 * UIService.SelectRatesDelegate and the private static state of NdsRatesContext. A cloned rate
 * snapshot then goes either straight to LegacyNdsOracle or into the separate static list of
 * ReducedNdsRatesContextFromCommit. Both references compute a goody's SelectedNDS from its g33
 * code, its g44 document codes and the custom-rate settings. They differ in cloning, string
 * comparison and how they make the final choice among matched rates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using UnitTests;
using BrokerDataClasses;
using BrokerDataClasses.Property;
using BrokerDataClasses.Spr;
using Cat.Desktop.SDK.Entities;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Reflection;

namespace DocumentsTest.G47
{
    partial class NdsRefactorDiffTests
    {
        /// <summary>
        /// Produces the current-logic side of the whole-document comparison. Each non-total goody
        /// of a freshly loaded document runs GetNDSRates(true), and Rates.list_autorate is emptied
        /// before each one so no goody starts from the list left by the previous goody. This
        /// matches the per-goody clearing in the test loops and in the expected-document builders.
        /// </summary>
        private static GTD BuildCurrentCalculatedGtd(string path, ScenarioDefinition scenario)
        {
            GTD gtd = LoadDocument(path, scenario);
            foreach (GTDGoody goody in gtd.Goodys.Where(g => !g.IsTotalGoody))
            {
                Rates.list_autorate.Clear();
                goody.GetNDSRates(true);
            }
            return gtd;
        }

        /// <summary>
        /// Loads the file into a new GTD and pins the calculation date to the scenario's day, so
        /// any time on 2026-01-01 becomes DateCalculate 2026-01-01 00:00. The date and AutoCalcG47
        /// are set while IsLoaded is false, and the flag is set back to true before any document
        /// code is injected. gA is optional and only gets the date when present.
        /// </summary>
        private static GTD LoadDocument(string path, ScenarioDefinition scenario)
        {
            GTD gtd = new GTD();
            gtd.LoadFromFile(path);
            gtd.IsLoaded = false;
            gtd.DateCalculate = scenario.DateCalculate.Date;
            if (gtd.gA != null)
            {
                gtd.gA.Date = scenario.DateCalculate.Date;
            }
            gtd.AutoCalcG47 = true;
            gtd.IsLoaded = true;
            // Both injections can run, and with both flags set 10051 is added before 01101. Each
            // matrix row sets at most one of them.
            if (scenario.InjectDoc10051)
            {
                EnsureDocumentCodeForAllGoods(gtd, "10051");
            }
            if (scenario.InjectDoc01101)
            {
                EnsureDocumentCodeForAllGoods(gtd, "01101");
            }
            return gtd;
        }

        /// <summary>
        /// Flattens a scenario into one log line. For example, custom_5_2026 becomes
        /// name=custom_5_2026, date=2026-01-01, customNds=True:5, fromG40=False, proc4053=False,
        /// inject10051=False, inject01101=False.
        /// </summary>
        private static string DescribeScenario(ScenarioDefinition scenario)
        {
            return $"name={scenario.Name}, date={scenario.DateCalculate:yyyy-MM-dd}, customNds={scenario.UseCustomNds}:{scenario.CustomNds}, fromG40={scenario.IsCalcFromG40}, proc4053={scenario.IsCalcFromG40Proc4053}, inject10051={scenario.InjectDoc10051}, inject01101={scenario.InjectDoc01101}";
        }

        /// <summary>
        /// Six scenarios, each run against every document. Their dates sit on either side of
        /// 2026-01-01, the day on which both GetDefaultNds references and CreateBaseRate switch
        /// from 12 to 16, so base and custom cases are checked in both periods. InjectDoc flags
        /// left out of an initializer stay false.
        /// </summary>
        private static List<ScenarioDefinition> BuildScenarioMatrix()
        {
            return new List<ScenarioDefinition>
            {
                new ScenarioDefinition
                {
                    // 2025 date without relevant reduced-rate branch
                    Name = "base_2025_no_custom",
                    DateCalculate = new DateTime(2025, 12, 31),
                    UseCustomNds = false,
                    CustomNds = 0,
                    IsCalcFromG40 = false,
                    IsCalcFromG40Proc4053 = false
                },
                new ScenarioDefinition
                {
                    // post-2026 branch with custom off
                    Name = "base_2026_no_custom",
                    DateCalculate = new DateTime(2026, 1, 1),
                    UseCustomNds = false,
                    CustomNds = 0,
                    IsCalcFromG40 = false,
                    IsCalcFromG40Proc4053 = false
                },
                new ScenarioDefinition
                {
                    // explicit custom value should override base rate
                    Name = "custom_5_2025",
                    DateCalculate = new DateTime(2025, 12, 31),
                    UseCustomNds = true,
                    CustomNds = 5,
                    IsCalcFromG40 = false,
                    IsCalcFromG40Proc4053 = false
                },
                new ScenarioDefinition
                {
                    // custom override in 2026+
                    Name = "custom_5_2026",
                    DateCalculate = new DateTime(2026, 1, 1),
                    UseCustomNds = true,
                    CustomNds = 5,
                    IsCalcFromG40 = false,
                    IsCalcFromG40Proc4053 = false
                },
                new ScenarioDefinition
                {
                    // force reduced-rate logic with injected document code
                    Name = "reduced_doc_10051_2026",
                    DateCalculate = new DateTime(2026, 1, 1),
                    UseCustomNds = false,
                    CustomNds = 0,
                    IsCalcFromG40 = false,
                    IsCalcFromG40Proc4053 = false,
                    InjectDoc10051 = true
                },
                new ScenarioDefinition
                {
                    // broad path with flags enabled
                    Name = "calc_from_g40_enabled_2026",
                    DateCalculate = new DateTime(2026, 1, 1),
                    UseCustomNds = false,
                    CustomNds = 0,
                    IsCalcFromG40 = true,
                    IsCalcFromG40Proc4053 = true,
                    InjectDoc01101 = true
                }
            };
        }

        /// <summary>
        /// Six documents from two folders, each passed through ResolveDocumentPath. That method
        /// fails the test on a missing file, so the list either comes back complete or the test
        /// stops here.
        /// </summary>
        private static List<string> ResolveDocumentPaths()
        {
            return new[]
            {
                Path.Combine("G47", "S148700000001.xd3"),
                Path.Combine("G47", "S148700000022.xd3"),
                Path.Combine("TST-100", "1.xd3"),
                Path.Combine("TST-100", "4.xd3"),
                Path.Combine("TST-100", "5.xd3"),
                Path.Combine("TST-100", "10.xd3")
            }.Select(ResolveDocumentPath).ToList();
        }

        /// <summary>
        /// Looks under BaseTest.fDocPath first. If the file is not there, it walks up from the
        /// application base directory and tests SectorTS/Addons/TestDocuments/relativePath at each
        /// level. For a base directory /a/b/c the candidates are /a/b/c/SectorTS/...,
        /// /a/b/SectorTS/..., /a/SectorTS/... and finally the root, and the nearest hit wins.
        /// </summary>
        private static string ResolveDocumentPath(string relativePath)
        {
            // 1) Первичный путь из конфигурации тестов.
            string configuredPath = Path.Combine(BaseTest.fDocPath, relativePath);
            if (File.Exists(configuredPath))
            {
                return configuredPath;
            }

            // 2) Запасной путь для запуска в CI/из IDE (BaseDir может указывать на контейнер тестов),
            //    поэтому поднимаемся вверх по каталогам и ищем тот же файл в SectorTS/Addons/TestDocuments.
            DirectoryInfo? dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Parent is null at the filesystem root, which ends the walk.
            while (dir != null)
            {
                string candidate = Path.Combine(dir.FullName, "SectorTS", "Addons", "TestDocuments", relativePath);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
                dir = dir.Parent;
            }

            // Assert.Fail throws, so the empty-string return below only completes the method and
            // is not reached.
            Assert.Fail($"Не найден тестовый документ: {relativePath}");
            return string.Empty;
        }

        /// <summary>
        /// Collects the goody's g44 document codes in list order, dropping null, empty and
        /// whitespace-only entries while keeping duplicates. A missing g44 or g44.List yields an
        /// empty array rather than null, so callers can pass the result straight to string.Join and
        /// to the HashSet-based lookups.
        /// </summary>
        private static string[] GetDocumentCodes(GTDGoody goody)
        {
            return goody.g44?.List?
                .Select(d => d.DocumentCode)
                .Where(code => !string.IsNullOrWhiteSpace(code))
                .ToArray() ?? Array.Empty<string>();
        }

        /// <summary>
        /// Adds a g44 entry with the given code to every non-total goody that lacks one. The
        /// comparison is ordinal and case-sensitive, so a second call with the same code adds
        /// nothing.
        /// </summary>
        private static void EnsureDocumentCodeForAllGoods(GTD gtd, string documentCode)
        {
            foreach (GTDGoody goody in gtd.Goodys.Where(g => !g.IsTotalGoody))
            {
                if (goody.g44?.List?.Any(d => string.Equals(d.DocumentCode, documentCode, StringComparison.Ordinal)) == true)
                {
                    continue;
                }

                // A goody reaching this point is expected to have g44 and g44.List set, since both
                // are used here without the null checks of the test above. g44 and the new item
                // are held with IsLoaded false while the code is set and the item is appended,
                // then switched back to true.
                goody.g44.IsLoaded = false;
                G44_Data item = new G44_Data(goody)
                {
                    IsLoaded = false
                };
                item.DocumentCode = documentCode;
                item.IsLoaded = true;
                goody.g44.List.Add(item);
                goody.g44.IsLoaded = true;
            }
        }

        /// <summary>
        /// Renders a nullable rate for mismatch messages. 16m prints as 16 and a missing base rate
        /// prints as &lt;null&gt;, so a null-versus-value mismatch is visible in the text.
        /// </summary>
        private static string FormatRate(decimal? rate)
        {
            return rate.HasValue ? rate.Value.ToString() : "<null>";
        }

        /// <summary>
        /// Settings for one matrix row. LoadDocument trims DateCalculate to its date.
        /// G47SettingsScope copies UseCustomNds and CustomNds into AppData.Properties.G47. The two
        /// InjectDoc flags drive EnsureDocumentCodeForAllGoods.
        /// </summary>
        private sealed class ScenarioDefinition
        {
            public string Name { get; set; }

            public DateTime DateCalculate { get; set; }

            public bool UseCustomNds { get; set; }

            public decimal CustomNds { get; set; }

            public bool IsCalcFromG40 { get; set; }

            public bool IsCalcFromG40Proc4053 { get; set; }

            public bool InjectDoc10051 { get; set; }

            public bool InjectDoc01101 { get; set; }
        }

        /// <summary>
        /// Overrides the global G47 settings for one scenario run and restores every touched value
        /// on Dispose. The same nine properties are saved and restored, so any property added to
        /// the constructor's overrides must also be captured and restored here, or it leaks into
        /// later runs.
        /// </summary>
        private sealed class G47SettingsScope : IDisposable
        {
            private readonly bool _autoCalc;
            private readonly bool _useCustomNds;
            private readonly decimal _nds;
            private readonly bool _isCalcFromG40;
            private readonly bool _isCalcFromG40Proc4053;
            private readonly bool _isCalcFromG40Proc4070;
            private readonly bool _isCalcFromG40Proc4090;
            private readonly bool _isCalcFromG40Proc4093;
            private readonly bool _isCalcFromG40Proc4096;

            public G47SettingsScope(ScenarioDefinition scenario)
            {
                // The current values are saved before anything is overwritten, so the fields hold
                // the state as it was before this scope.
                G47Property property = AppData.Properties.G47;
                _autoCalc = property.AutoCalc;
                _useCustomNds = property.UseCustomNDS;
                _nds = property.NDS;
                _isCalcFromG40 = property.IsCalcFromG40;
                _isCalcFromG40Proc4053 = property.IsCalcFromG40Proc4053;
                _isCalcFromG40Proc4070 = property.IsCalcFromG40Proc4070;
                _isCalcFromG40Proc4090 = property.IsCalcFromG40Proc4090;
                _isCalcFromG40Proc4093 = property.IsCalcFromG40Proc4093;
                _isCalcFromG40Proc4096 = property.IsCalcFromG40Proc4096;

                // AutoCalc is forced on for every scenario, and the four Proc flags that
                // ScenarioDefinition lacks are forced off. As a result, only IsCalcFromG40 and
                // IsCalcFromG40Proc4053 vary across the matrix.
                property.AutoCalc = true;
                property.UseCustomNDS = scenario.UseCustomNds;
                property.NDS = scenario.CustomNds;
                property.IsCalcFromG40 = scenario.IsCalcFromG40;
                property.IsCalcFromG40Proc4053 = scenario.IsCalcFromG40Proc4053;
                property.IsCalcFromG40Proc4070 = false;
                property.IsCalcFromG40Proc4090 = false;
                property.IsCalcFromG40Proc4093 = false;
                property.IsCalcFromG40Proc4096 = false;
            }

            public void Dispose()
            {
                G47Property property = AppData.Properties.G47;
                property.AutoCalc = _autoCalc;
                property.UseCustomNDS = _useCustomNds;
                property.NDS = _nds;
                property.IsCalcFromG40 = _isCalcFromG40;
                property.IsCalcFromG40Proc4053 = _isCalcFromG40Proc4053;
                property.IsCalcFromG40Proc4070 = _isCalcFromG40Proc4070;
                property.IsCalcFromG40Proc4090 = _isCalcFromG40Proc4090;
                property.IsCalcFromG40Proc4093 = _isCalcFromG40Proc4093;
                property.IsCalcFromG40Proc4096 = _isCalcFromG40Proc4096;
            }
        }

        /// <summary>
        /// Swaps UIService.SelectRatesDelegate for a fixed handler that returns the first offered
        /// rate, or null when the list is null or empty. Dispose puts the previous delegate back,
        /// whatever it was.
        /// </summary>
        private sealed class SelectRatesScope : IDisposable
        {
            private readonly SelectRates _previous;

            public SelectRatesScope()
            {
                _previous = UIService.SelectRatesDelegate;
                UIService.SelectRatesDelegate = (type, num, tnved, rates) =>
                {
                    if (rates is null)
                    {
                        return null;
                    }
                    return rates.FirstOrDefault();
                };
            }

            public void Dispose()
            {
                UIService.SelectRatesDelegate = _previous;
            }
        }

        /// <summary>
        /// Replaces the private static state of NdsRatesContext with four known rates for the run
        /// and restores it afterwards. The three FieldInfo lookups name private fields by string.
        /// If one is renamed, GetField returns null and the first GetValue or SetValue on it
        /// throws, failing every test that creates this scope.
        /// </summary>
        private sealed class DeterministicNdsRatesScope : IDisposable
        {
            private static readonly FieldInfo RatesField = typeof(NdsRatesContext).GetField("_rates", BindingFlags.NonPublic | BindingFlags.Static)!;
            private static readonly FieldInfo LoadedDateField = typeof(NdsRatesContext).GetField("_loadedDate", BindingFlags.NonPublic | BindingFlags.Static)!;
            private static readonly FieldInfo IsTestRatesInjectedField = typeof(NdsRatesContext).GetField("_isTestRatesInjected", BindingFlags.NonPublic | BindingFlags.Static)!;

            private readonly RateInfo[] _previousRates;
            private readonly DateTime _previousLoadedDate;
            private readonly bool _previousIsTestRatesInjected;

            public DeterministicNdsRatesScope(DateTime date)
            {
                // Only the list contents are copied by ToArray, not the rate objects. Dispose puts
                // these same objects back into the same list instance.
                List<RateInfo> rates = (List<RateInfo>)RatesField.GetValue(null)!;
                _previousRates = rates.ToArray();
                _previousLoadedDate = (DateTime)LoadedDateField.GetValue(null);
                _previousIsTestRatesInjected = (bool)IsTestRatesInjectedField.GetValue(null);

                // Clear, then four AddRate calls, then Load for the scenario day. The 7 rate for
                // 10051 has HasException 1, which every HasException filter in the reference code
                // skips. In the references, therefore, only the 5 rate for 10051 and the 8 rate
                // for 01101 can apply as reduced rates.
                NdsRatesContext.Clear();
                NdsRatesContext.AddRate(CreateBaseRate(date));
                NdsRatesContext.AddRate(CreateReducedRate(5m, "10051", 0));
                NdsRatesContext.AddRate(CreateReducedRate(8m, "01101", 0));
                NdsRatesContext.AddRate(CreateReducedRate(7m, "10051", 1));
                NdsRatesContext.Load(date.Date);
            }

            /// <summary>
            /// Copies the live rate list into new RateInfo objects through CloneRate. The oracles
            /// and ReducedNdsRatesContextFromCommit then work on separate objects, and writes they
            /// make to Comment or TRStr do not land on NdsRatesContext's entries.
            /// </summary>
            public List<RateInfo> GetRatesSnapshot()
            {
                return ((List<RateInfo>)RatesField.GetValue(null)!).Select(LegacyNdsOracle.CloneRate).ToList();
            }

            /// <summary>
            /// Restores in place. The list object is kept and refilled with the saved rates, and
            /// _loadedDate and _isTestRatesInjected get their saved values back.
            /// </summary>
            public void Dispose()
            {
                List<RateInfo> rates = (List<RateInfo>)RatesField.GetValue(null)!;
                rates.Clear();
                rates.AddRange(_previousRates);
                LoadedDateField.SetValue(null, _previousLoadedDate);
                IsTestRatesInjectedField.SetValue(null, _previousIsTestRatesInjected);
            }

            /// <summary>
            /// The single base rate, with GroupeCode %, no document codes and HasException 0, so
            /// GetBaseRate's % wildcard lets it match any code. Its tax follows the date:
            /// 2025-12-31 gives 12 and 2026-01-01 gives 16.
            /// </summary>
            private static RateInfo CreateBaseRate(DateTime date)
            {
                return new RateInfo
                {
                    ID = Guid.NewGuid(),
                    GroupeCode = "%",
                    TaxAdvalor = date.Date < new DateTime(2026, 1, 1) ? 12m : 16m,
                    ReducedNdsDocCodes = null,
                    HasException = 0,
                    Comment = "Базовая ставка НДС",
                    BeginDate = DateTime.MinValue,
                    EndDate = DateTime.MinValue
                };
            }

            /// <summary>
            /// A reduced rate with an empty GroupeCode, which every code starts with, so in
            /// GetRates only its document code decides whether it applies. A hasException of 1
            /// makes both reference contexts skip it.
            /// </summary>
            private static RateInfo CreateReducedRate(decimal taxAdvalor, string docCode, byte hasException)
            {
                return new RateInfo
                {
                    ID = Guid.NewGuid(),
                    GroupeCode = string.Empty,
                    TaxAdvalor = taxAdvalor,
                    ReducedNdsDocCodes = docCode,
                    HasException = hasException,
                    BeginDate = DateTime.MinValue,
                    EndDate = DateTime.MinValue
                };
            }
        }

        /// <summary>
        /// Reference implementation that works only on a rate list passed in, normally the snapshot
        /// from DeterministicNdsRatesScope. Every RateInfo it returns is a clone, so callers can
        /// edit results freely.
        /// </summary>
        private static class LegacyNdsOracle
        {
            private static readonly DateTime NdsChangeDate = new DateTime(2026, 1, 1);

            /// <summary>
            /// Switches on the day only: any time on 2025-12-31 gives 12, and 2026-01-01 00:00
            /// onward gives 16.
            /// </summary>
            public static decimal GetDefaultNds(DateTime date)
            {
                return date.Date >= NdsChangeDate ? 16m : 12m;
            }

            /// <summary>
            /// Prefix test against rates with no exception and a non-empty GroupeCode. Here % is a
            /// literal prefix, not a wildcard, so with the deterministic rates a code such as
            /// 8703101000 gives false. The base rate would need the code to start with %, and the
            /// reduced rates have an empty GroupeCode.
            /// </summary>
            public static bool HasRatesForTnved(string tnved, IEnumerable<RateInfo> rates)
            {
                if (string.IsNullOrEmpty(tnved))
                {
                    return false;
                }

                return rates.Any(rate =>
                    rate.HasException == 0 &&
                    !string.IsNullOrEmpty(rate.GroupeCode) &&
                    tnved.StartsWith(rate.GroupeCode, StringComparison.Ordinal));
            }

            /// <summary>
            /// Picks the most specific base rate. Rates with an exception or with document codes
            /// are skipped, and % or an empty GroupeCode matches any code with length 0. A longer
            /// matching prefix replaces a shorter one, so with % at 16 and an 8703 rate at 10, code
            /// 8703101000 gets 10. On equal length the earlier rate stays because of the &lt;=
            /// test. The winner is cloned and its Comment is set on the clone.
            /// </summary>
            public static RateInfo? GetBaseRate(string tnved, IEnumerable<RateInfo> rates)
            {
                // Null becomes empty and surrounding spaces are dropped, so a null code can still
                // match the wildcard base rate.
                string normalizedTnved = (tnved ?? string.Empty).Trim();
                RateInfo? bestMatch = null;
                int bestGroupLength = -1;

                foreach (RateInfo rate in rates)
                {
                    if (rate.HasException != 0 || rate.ReducedNdsDocCodesList.Length != 0 || !IsBaseRateMatch(normalizedTnved, rate.GroupeCode))
                    {
                        continue;
                    }

                    int groupLength = string.IsNullOrEmpty(rate.GroupeCode) || rate.GroupeCode == "%" ? 0 : rate.GroupeCode!.Length;
                    if (groupLength <= bestGroupLength)
                    {
                        continue;
                    }

                    bestMatch = CloneRate(rate);
                    bestGroupLength = groupLength;
                }

                if (bestMatch is not null)
                {
                    bestMatch.Comment = "Базовая ставка НДС";
                }

                return bestMatch;
            }

            /// <summary>
            /// Returns clones of every exception-free rate whose GroupeCode is a prefix of tnved
            /// and which, if it carries document codes, shares at least one with the goody. A null
            /// GroupeCode counts as empty and matches everything, while % is literal here. With the
            /// deterministic rates and docs [10051], the 5 rate is kept, the 7 rate fails
            /// HasException, the 8 rate has no matching code and the % base rate fails the prefix
            /// test, giving [5].
            /// </summary>
            public static IReadOnlyList<RateInfo> GetRates(string tnved, IEnumerable<string>? documentCodes, IEnumerable<RateInfo> rates)
            {
                if (string.IsNullOrEmpty(tnved))
                {
                    return Array.Empty<RateInfo>();
                }

                // Document codes must match exactly with the default case-sensitive equality. A
                // null sequence means no codes, so only rates without document codes can pass.
                HashSet<string> docCodesSet = new HashSet<string>(documentCodes ?? Enumerable.Empty<string>());
                List<RateInfo> result = new List<RateInfo>();

                foreach (RateInfo rate in rates)
                {
                    if (!tnved.StartsWith(rate.GroupeCode ?? string.Empty, StringComparison.Ordinal) || rate.HasException != 0)
                    {
                        continue;
                    }

                    string[] rateDocCodes = rate.ReducedNdsDocCodesList;
                    if (rateDocCodes.Length > 0)
                    {
                        bool reducedRateMatch = rateDocCodes.Any(docCodesSet.Contains);
                        if (!reducedRateMatch)
                        {
                            continue;
                        }
                    }

                    result.Add(CloneRate(rate));
                }

                return result;
            }

            /// <summary>
            /// Order-independent fingerprint of GetRates. Each rate becomes
            /// GroupeCode|TaxAdvalor|ReducedNdsDocCodes, and the parts are sorted ordinally and
            /// joined with |. The [5] result above gives |5|10051, and no rates gives an empty
            /// string.
            /// </summary>
            public static string GetRatesSignature(string tnved, IEnumerable<string>? documentCodes, IEnumerable<RateInfo> rates)
            {
                IReadOnlyList<RateInfo> values = GetRates(tnved, documentCodes, rates);
                if (values.Count == 0)
                {
                    return string.Empty;
                }

                return string.Join("|", values.Select(rate => $"{rate.GroupeCode}|{rate.TaxAdvalor}|{rate.ReducedNdsDocCodes}").OrderBy(value => value, StringComparer.Ordinal));
            }

            /// <summary>
            /// Predicts the goody's SelectedNDS from the given rates, starting from its current
            /// value. That value is returned unchanged when the goody is not loaded, when its main
            /// object is not a GTD, has AutoCalcG47 off, or has a Regime that is missing or not
            /// Import, and when the G40 check stops it. Otherwise the base rate, or a custom
            /// replacement, sets the value. If any rate matches the code and documents, the lowest
            /// TRStr among the matched rates plus the base wins.
            /// </summary>
            public static decimal PredictSelectedNds(
                GTDGoody goody,
                IEnumerable<RateInfo> rates,
                bool useCustomNds,
                decimal customNds,
                sprCurrency sprCurrency,
                sprUnits sprUnits)
            {
                decimal selected = goody.SelectedNDS;
                if (!goody.IsLoaded)
                {
                    return selected;
                }

                GTD? gtd = goody.MainObject as GTD;
                if (gtd is not null && gtd.AutoCalcG47 == false || gtd is null || gtd.Regime?.Direction != Direction.Import)
                {
                    return selected;
                }

                // Returns early only when ShouldUseG40NdsRate answers true and leaves g40Flag
                // false. With the flag set, the calculation continues.
                bool g40Flag = false;
                if (goody.ShouldUseG40NdsRate(ref g40Flag) && !g40Flag)
                {
                    return selected;
                }

                RateInfo? originalRate = GetBaseRate(goody.g33, rates);
                RateInfo? defaultRate = originalRate;

                // A custom rate replaces the base only when no base exists or the two differ. With
                // base 16 and custom 5, a new rate at 5 is built that keeps the base GroupeCode
                // (or % when there is no base) and clears exception and document codes. With
                // custom 16, the base itself is used.
                if (useCustomNds)
                {
                    if (originalRate is null || originalRate.TaxAdvalor != customNds)
                    {
                        defaultRate = originalRate is null ? new RateInfo() : CloneRate(originalRate);
                        defaultRate.ID = Guid.NewGuid();
                        defaultRate.GroupeCode = originalRate?.GroupeCode ?? "%";
                        defaultRate.TaxAdvalor = customNds;
                        defaultRate.Comment = "Базовая ставка НДС";
                        defaultRate.HasException = 0;
                        defaultRate.ReducedNdsDocCodes = null;
                        defaultRate.TRStr = Rates.GetRateString(defaultRate, sprCurrency, sprUnits);
                    }
                }

                // Without matching rates this is the answer: the base or custom tax, or the
                // starting SelectedNDS when neither exists.
                if (defaultRate is not null)
                {
                    selected = defaultRate.TaxAdvalor;
                }

                // The raw g33 is used here, while GetBaseRate trims its input and the test's own
                // checks pass a trimmed code.
                string[] documentCodes = GetDocumentCodes(goody);
                List<RateInfo> matchedRates = new List<RateInfo>(GetRates(goody.g33, documentCodes, rates));

                if (matchedRates.Count > 0)
                {
                    // The base or custom rate joins the candidates unless a rate without document
                    // codes at the same tax is already there. In reduced_doc_10051_2026 with docs
                    // [10051], the candidates become 5 from GetRates and 16 added here.
                    if (defaultRate is not null && !matchedRates.Any(r => r.ReducedNdsDocCodesList.Length == 0 && r.TaxAdvalor == defaultRate.TaxAdvalor))
                    {
                        matchedRates.Add(CloneRate(defaultRate)!);
                    }

                    foreach (RateInfo rate in matchedRates)
                    {
                        // Candidates without TRStr get one from Rates.GetRateString, so the
                        // ordering below compares filled strings.
                        if (string.IsNullOrEmpty(rate.TRStr))
                        {
                            rate.TRStr = Rates.GetRateString(rate, sprCurrency, sprUnits);
                        }
                    }

                    // Chooses by TRStr, then Comment, using the default string comparer. Which of
                    // 5 and 16 wins therefore depends on the strings GetRateString produces,
                    // whereas LegacyProductionBaselineFromCommit calls Rates.ChooseRate at this
                    // point.
                    var selectedRate = matchedRates
                        .OrderBy(r => r.TRStr)
                        .ThenBy(r => r.Comment)
                        .FirstOrDefault();

                    if (selectedRate is not null)
                    {
                        selected = selectedRate.TaxAdvalor;
                    }
                    else if (defaultRate is not null)
                    {
                        selected = defaultRate.TaxAdvalor;
                    }
                }

                return selected;
            }

            /// <summary>
            /// Null in, null out; otherwise a new RateInfo filled through Assign.
            /// </summary>
            public static RateInfo? CloneRate(RateInfo? source)
            {
                if (source is null)
                {
                    return null;
                }

                RateInfo clone = new RateInfo();
                clone.Assign(source);
                return clone;
            }

            /// <summary>
            /// % and a null or empty GroupeCode are wildcards for base rates only. Any other code
            /// must be an ordinal prefix of tnved.
            /// </summary>
            private static bool IsBaseRateMatch(string tnved, string? groupeCode)
            {
                if (string.IsNullOrEmpty(groupeCode) || groupeCode == "%")
                {
                    return true;
                }
                return tnved.StartsWith(groupeCode, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Second reference, which reads rates from its own static ReducedNdsRatesContextFromCommit
        /// and hands the final choice to Rates.ChooseRate. Unlike LegacyNdsOracle, it works on the
        /// stored rate objects themselves, so values written to them (Comment, TRStr) stay until
        /// the store is cleared and refilled.
        /// </summary>
        private static class LegacyProductionBaselineFromCommit
        {
            private static readonly DateTime NdsChangeDate = new DateTime(2026, 1, 1);

            /// <summary>
            /// Compares the full DateTime against midnight of 2026-01-01, which gives the same
            /// 12/16 split as the day-based check in LegacyNdsOracle.
            /// </summary>
            public static decimal GetDefaultNds(DateTime date)
            {
                return date < NdsChangeDate ? 12m : 16m;
            }

            public static decimal PredictSelectedNds(
                GTDGoody goody,
                DateTime calculatedate,
                bool useCustomNds,
                decimal customNds,
                sprCurrency sprCurrency,
                sprUnits sprUnits)
            {
                decimal selected = goody.SelectedNDS;
                if (!goody.IsLoaded)
                {
                    return selected;
                }

                GTD? gtd = goody.MainObject as GTD;
                if (gtd is not null && gtd.AutoCalcG47 == false || gtd is null || gtd.Regime?.Direction != Direction.Import)
                {
                    return selected;
                }

                // The custom value is applied before the G40 check. When that check returns early
                // with custom on, this method returns CustomNds (5 in the custom scenarios), where
                // LegacyNdsOracle would return the unchanged SelectedNDS.
                if (useCustomNds)
                {
                    selected = customNds;
                }

                bool g40Flag = false;
                if (goody.ShouldUseG40NdsRate(ref g40Flag) && !g40Flag)
                {
                    return selected;
                }

                // Load skips reloading when the day matches _loadedDate.
                // SetupLegacyProductionBaselineRates pins that date to the scenario day, and
                // LoadDocument set DateCalculate to the same day, so the seeded snapshot rates
                // stay in place instead of being replaced by AppData.RatesService data.
                ReducedNdsRatesContextFromCommit.Load(calculatedate);
                RateInfo? originalRate = ReducedNdsRatesContextFromCommit.GetBaseRate(goody.g33);
                RateInfo? defaultRate = originalRate;

                if (useCustomNds)
                {
                    if (originalRate is null || originalRate.TaxAdvalor != customNds)
                    {
                        // Same replacement rule as LegacyNdsOracle, built with Assign on a new
                        // RateInfo instead of CloneRate.
                        defaultRate = new RateInfo();
                        if (originalRate is not null)
                        {
                            defaultRate.Assign(originalRate);
                        }
                        defaultRate.ID = Guid.NewGuid();
                        defaultRate.GroupeCode = originalRate?.GroupeCode ?? "%";
                        defaultRate.TaxAdvalor = customNds;
                        defaultRate.Comment = "Базовая ставка НДС";
                        defaultRate.HasException = 0;
                        defaultRate.ReducedNdsDocCodes = null;
                        defaultRate.TRStr = Rates.GetRateString(defaultRate, sprCurrency, sprUnits);
                    }
                }

                if (defaultRate is not null)
                {
                    selected = defaultRate.TaxAdvalor;
                }

                // This filter uses IsNullOrEmpty, so whitespace-only codes are kept here but
                // dropped by GetDocumentCodes, which the test loop uses for its own signature
                // checks.
                string[] documentCodes = goody.g44?.List?.Select(d => d.DocumentCode).Where(c => !string.IsNullOrEmpty(c)).ToArray() ?? Array.Empty<string>();
                List<RateInfo> matchedRates = new List<RateInfo>(ReducedNdsRatesContextFromCommit.GetRates(goody.g33, documentCodes));

                if (matchedRates.Count > 0)
                {
                    if (defaultRate is not null)
                    {
                        if (!matchedRates.Any(r => r.ReducedNdsDocCodesList.Length == 0 && r.TaxAdvalor == defaultRate.TaxAdvalor))
                        {
                            // Adds the base or custom rate object itself. When that is the stored
                            // base rate, a TRStr filled below lands on the store's entry.
                            matchedRates.Add(defaultRate);
                        }
                    }

                    foreach (RateInfo rate in matchedRates)
                    {
                        if (string.IsNullOrEmpty(rate.TRStr))
                        {
                            rate.TRStr = Rates.GetRateString(rate, sprCurrency, sprUnits);
                        }
                    }

                    // Ключевая логика legacy-поиска ставки при наличии сопровождающих документов.
                    RateInfo? selectedRate = Rates.ChooseRate(goody, goody.GoodyNum, RateType.Rate_NDS, goody.g33, calculatedate, goody.g34.Code, Guid.Empty, new BindingList<RateInfo>(matchedRates), -1, "", "", documentCodes);
                    if (selectedRate is not null)
                    {
                        selected = selectedRate.TaxAdvalor;
                    }
                    else if (defaultRate is not null)
                    {
                        selected = defaultRate.TaxAdvalor;
                    }
                }

                return selected;
            }

            /// <summary>
            /// Static rate store for the second reference, separate from NdsRatesContext. Load
            /// fills it from AppData.RatesService once per day. The tests instead fill it through
            /// Clear, AddRate and SetLoadedDateForTests, and that order matters because Clear
            /// resets the day to MinValue.
            /// </summary>
            public static class ReducedNdsRatesContextFromCommit
            {
                /// <summary>
                /// Shared across all callers in the process. The second test repopulates it for
                /// each scenario run and again for each expected-document build.
                /// </summary>
                private static readonly List<RateInfo> _rates = new List<RateInfo>();
                private static DateTime _loadedDate = DateTime.MinValue;

                /// <summary>
                /// Works per day: the time is dropped, and nothing happens when that day is already
                /// loaded. On a new day the list is emptied first, so if the service returns null
                /// or an empty list, the store stays empty but the day is still marked as loaded.
                /// </summary>
                public static void Load(DateTime date)
                {
                    date = date.Date;

                    if (_loadedDate != date)
                    {
                        _loadedDate = date;
                        _rates.Clear();

                        List<IRate>? nds = AppData.RatesService.GetNDSRates(date);

                        if (nds != null && nds.Count > 0)
                        {
                            sprCurrency currency = (sprCurrency)AppData.Dictionarys.GetDictionary(12);
                            sprUnits units = (sprUnits)AppData.Dictionarys.GetDictionary(2);

                            RateInfoFactory factory = new RateInfoFactory(currency, units);
                            
                            // Only entries of type Rate are converted, and other IRate
                            // implementations are skipped.
                            _rates.AddRange(
                                factory.FromCatRates(
                                    nds.OfType<Rate>().ToList()
                                )
                            );
                        }
                    }
                }

                public static void Clear()
                {
                    _rates.Clear();
                    _loadedDate = DateTime.MinValue;
                }

                public static void AddRate(RateInfo rate)
                {
                    _rates.Add(rate);
                }

                /// <summary>
                /// Marks a day as loaded without fetching, so the next Load for that day keeps
                /// whatever AddRate put in.
                /// </summary>
                public static void SetLoadedDateForTests(DateTime date)
                {
                    _loadedDate = date.Date;
                }

                /// <summary>
                /// Same filter as LegacyNdsOracle.GetRates, but it returns the stored objects
                /// rather than clones. It also uses StartsWith without a StringComparison, which
                /// compares using the current culture.
                /// </summary>
                public static IReadOnlyList<RateInfo> GetRates(string tnved, IEnumerable<string>? documentCodes)
                {
                    if (string.IsNullOrEmpty(tnved))
                    {
                        return Array.Empty<RateInfo>();
                    }

                    HashSet<string> docCodesSet = new HashSet<string>(documentCodes ?? Enumerable.Empty<string>());
                    List<RateInfo> result = new List<RateInfo>();

                    foreach (var rate in _rates)
                    {
                        if (!tnved.StartsWith(rate.GroupeCode ?? "") || rate.HasException != 0)
                        {
                            continue;
                        }

                        string[] rateDocCodes = rate.ReducedNdsDocCodesList;
                        if (rateDocCodes.Length > 0)
                        {
                            bool reducedRateMatch = rateDocCodes.Any(d => docCodesSet.Contains(d));
                            if (!reducedRateMatch)
                            {
                                continue;
                            }
                        }

                        result.Add(rate);
                    }

                    return result;
                }

                /// <summary>
                /// Same longest-prefix choice as LegacyNdsOracle.GetBaseRate, but it returns the
                /// stored rate and sets Comment on it directly.
                /// </summary>
                public static RateInfo? GetBaseRate(string tnved)
                {
                    string normalizedTnved = (tnved ?? "").Trim();
                    RateInfo? bestMatch = null;
                    int bestGroupLength = -1;

                    foreach (var rate in _rates)
                    {
                        if (rate.HasException != 0 || rate.ReducedNdsDocCodesList.Length > 0)
                        {
                            continue;
                        }

                        string? groupeCode = rate.GroupeCode;
                        if (IsBaseRateMatch(normalizedTnved, groupeCode))
                        {
                            int groupLength = string.IsNullOrEmpty(groupeCode) || groupeCode == "%" ? 0 : groupeCode!.Length;
                            if (groupLength > bestGroupLength)
                            {
                                bestMatch = rate;
                                bestGroupLength = groupLength;
                            }
                        }
                    }

                    if (bestMatch != null)
                    {
                        bestMatch.Comment = "Базовая ставка НДС";
                    }

                    return bestMatch;
                }

                /// <summary>
                /// Same literal-prefix test as the oracle's HasRatesForTnved, applied to the stored
                /// list.
                /// </summary>
                public static bool HasRatesForTnved(string tnved)
                {
                    if (string.IsNullOrEmpty(tnved))
                    {
                        return false;
                    }

                    return _rates.Any(rate =>
                        rate.HasException == 0 &&
                        !string.IsNullOrEmpty(rate.GroupeCode) &&
                        tnved.StartsWith(rate.GroupeCode, StringComparison.Ordinal));
                }

                /// <summary>
                /// Fingerprint built exactly like LegacyNdsOracle.GetRatesSignature, so both tests
                /// compare NdsRatesContext output against the same string format.
                /// </summary>
                public static string GetRatesSignature(string tnved, IEnumerable<string>? documentCodes)
                {
                    IReadOnlyList<RateInfo> values = GetRates(tnved, documentCodes);
                    if (values.Count == 0)
                    {
                        return string.Empty;
                    }

                    return string.Join("|",
                        values.Select(rate => $"{rate.GroupeCode}|{rate.TaxAdvalor}|{rate.ReducedNdsDocCodes}")
                            .OrderBy(value => value, StringComparer.Ordinal));
                }

                private static bool IsBaseRateMatch(string tnved, string? groupeCode)
                {
                    if (string.IsNullOrEmpty(groupeCode) || groupeCode == "%")
                    {
                        return true;
                    }
                    return tnved.StartsWith(groupeCode, StringComparison.Ordinal);
                }
            }
        }
    }
}
