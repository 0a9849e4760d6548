/*
 * Compares the gr.47 payment lines of two declarations good by good and turns each mismatch into a
 * readable text line. It also supplies two helpers for running without a UI: a dialog stub that
 * answers prompts automatically, and a client that loads a declaration from CloudAPI v1. Compare
 * is the entry point. It pairs goods by position after dropping total goods, and CompareGoody adds
 * context, optional line dumps and per-field differences to one shared list whose size is checked
 * against a limit. Values are printed through Format with the invariant culture, so the output
 * does not depend on the machine locale.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.Dialogs;
using BrokerDataClasses.Service.G47Recalc;
using Cloud.Dto.v1;
using Flurl;
using Flurl.Http;
using STS.Info;

namespace G47DiffRunner
{
    /// <summary>
    /// Сравнение строк гр.47 всех товаров двух деклараций (старой и новой).
    /// Возвращает список текстовых описаний расхождений с контекстом товара.
    /// </summary>
    internal static class G47Comparer
    {
        private const int DetailedDumpMaxLines = 40; // на более крупных расхождениях выводим только сами отличающиеся строки, без полного дампа

        /// <summary>
        /// Pairs a caption for the output with a getter that boxes one G47Item property, so every
        /// field can be compared with object.Equals in a single loop.
        /// </summary>
        private sealed class FieldSpec
        {
            public string Label;
            public Func<G47Item, object> Read;
            public FieldSpec(string label, Func<G47Item, object> read) { Label = label; Read = read; }
        }

        /// <summary>
        /// Differing fields of one line are reported in the order of this table; when the budget
        /// runs out mid-line, the later fields of that line are skipped.
        /// </summary>
        private static readonly FieldSpec[] Fields = new[]
        {
            new FieldSpec("Тип строки", x => x.ItemType),
            new FieldSpec("Тип платежа", x => x.PaymentType),
            new FieldSpec("Вид платежа", x => x.PaymentModeCode),
            new FieldSpec("СП", x => x.PaymentCode),
            new FieldSpec("Сумма", x => x.PaymentAmount),
            new FieldSpec("Валюта суммы", x => x.PaymentCurrencyCode),
            new FieldSpec("Основа", x => x.TaxBase),
            new FieldSpec("Основа спец.", x => x.TaxBaseSpec),
            new FieldSpec("Валюта основы", x => x.TaxBaseCurrencyCode),
            new FieldSpec("Ставка", x => x.Rate),
            new FieldSpec("Ставка спец.", x => x.RateSpec),
            new FieldSpec("Вид ставки", x => x.RateTypeCode),
            new FieldSpec("Валюта ставки", x => x.RateCurrencyCode),
            new FieldSpec("Ед.изм. ставки", x => x.RateTNVEDQualifierCode),
            new FieldSpec("Вес. коэффициент", x => x.WeightingFactor),
            new FieldSpec("Тип ставки", x => x.RateType),
            new FieldSpec("Сумма адв. ставки", x => x.RateTotal),
            new FieldSpec("Сумма спец. ставки", x => x.RateTotal2),
            new FieldSpec("Знак операции", x => x.OperationsSign),
            new FieldSpec("Результат сравнения", x => x.ComparisonResult),
            new FieldSpec("Тарифный коэффициент", x => x.TariffRate),
            new FieldSpec("Дней", x => x.NumberDays),
            new FieldSpec("Этапов", x => x.NumberStages),
            new FieldSpec("Месяцев", x => x.NumberMonths),
            new FieldSpec("Номер строки гр.40", x => x.LineNumber),
        };

        /// <summary>
        /// Goods are paired by index, not by number or code, so a reordered declaration shows up as
        /// field differences on every shifted good. limit stops new goods from being started,
        /// because the loop checks diffs.Count before each one.
        /// </summary>
        public static List<string> Compare(GTD oldGtd, GTD newGtd, int limit)
        {
            var diffs = new List<string>();
            // Total goods are excluded on both sides before counting, so a declaration that only
            // gains or loses its total good is not reported as having a different number of goods.
            var oldGoodys = oldGtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
            var newGoodys = newGtd.Goodys.Where(g => !g.IsTotalGoody).ToList();
            // With differing counts the index pairing has no meaning, so a single message is
            // returned and no lines are compared.
            if (oldGoodys.Count != newGoodys.Count)
            {
                diffs.Add($"разное число товаров: старый={oldGoodys.Count}, новый={newGoodys.Count}");
                return diffs;
            }

            for (int i = 0; i < oldGoodys.Count && diffs.Count < limit; i++)
                CompareGoody(oldGoodys[i], newGoodys[i], diffs, limit);
            return diffs;
        }

        /// <summary>
        /// Appends to diffs in place: either a count-mismatch block or, when line counts match,
        /// context lines followed by per-field differences; nothing is added when every field of
        /// every line is equal.
        /// </summary>
        private static void CompareGoody(GTDGoody oldGoody, GTDGoody newGoody, List<string> diffs, int limit)
        {
            // A missing g47 block is treated like an empty list, so null on one side and zero
            // lines on the other count as equal.
            var oldLines = oldGoody.g47 == null ? null : oldGoody.g47.List;
            var newLines = newGoody.g47 == null ? null : newGoody.g47.List;
            int oldCount = oldLines == null ? 0 : oldLines.Count;
            int newCount = newLines == null ? 0 : newLines.Count;
            string goodyInfo = DescribeGoody(oldGoody);

            // This block is written without checking the remaining budget, so it can carry diffs
            // past limit.
            if (oldCount != newCount)
            {
                diffs.Add($"{goodyInfo}: разное число строк гр.47 — старый={oldCount}, новый={newCount}");
                diffs.Add("      " + DescribeGoodyContext(oldGoody, newGoody));
                diffs.Add("      старый: " + DescribeLines(oldLines));
                diffs.Add("      новый:  " + DescribeLines(newLines));
                // Example: 3 old and 45 new lines give a maximum of 45, which is above 40, so only
                // the one-line summaries are written.
                if (Math.Max(oldCount, newCount) <= DetailedDumpMaxLines)
                {
                    for (int lineIndex = 0; lineIndex < oldCount; lineIndex++)
                        diffs.Add("        стар." + DescribeLineDetails(lineIndex + 1, oldLines[lineIndex]));
                    for (int lineIndex = 0; lineIndex < newCount; lineIndex++)
                        diffs.Add("        нов. " + DescribeLineDetails(lineIndex + 1, newLines[lineIndex]));
                }
                return;
            }

            var lineDiffs = new List<string>();
            // Only field-difference lines count against the budget; the context and dump lines
            // added afterwards do not, so the list can end longer than limit. Example: limit 50
            // with 46 entries already present allows 4 field differences for this good.
            int budget = limit - diffs.Count;
            for (int lineIndex = 0; lineIndex < oldCount && lineDiffs.Count < budget; lineIndex++)
            {
                var oldLine = oldLines[lineIndex];
                var newLine = newLines[lineIndex];
                // The tag uses the old line's payment mode code, since lines are paired by
                // position and the new line's code may differ.
                string line = $"{goodyInfo} строка {lineIndex + 1} [{oldLine.PaymentModeCode}]";
                foreach (var field in Fields)
                {
                    if (lineDiffs.Count >= budget)
                        break;
                    var oldValue = field.Read(oldLine);
                    var newValue = field.Read(newLine);
                    // object.Equals on boxed decimals compares numerically, so 1.0 and 1.00 count
                    // as equal even though Format prints them differently; null equals only null.
                    if (!object.Equals(oldValue, newValue))
                    {
                        string text = $"{line}: {field.Label} — старый={Format(oldValue)}, новый={Format(newValue)}";
                        // The delta is old minus new: old 150.25 and new 100 give Δ=50.25.
                        if (oldValue is decimal && newValue is decimal)
                            text += $" (Δ={Format((decimal)oldValue - (decimal)newValue)})";
                        lineDiffs.Add(text);
                    }
                }
            }
            // Context is written only when at least one field differs, which keeps equal goods out
            // of the output.
            if (lineDiffs.Count == 0)
                return;

            diffs.Add("      " + DescribeGoodyContext(oldGoody, newGoody));
            diffs.Add("      старый: " + DescribeLines(oldLines));
            diffs.Add("      новый:  " + DescribeLines(newLines));
            // Counts are equal here, so old and new lines are dumped interleaved, pair by pair,
            // for side-by-side reading.
            if (oldCount <= DetailedDumpMaxLines)
            {
                for (int lineIndex = 0; lineIndex < oldCount; lineIndex++)
                {
                    diffs.Add("        стар." + DescribeLineDetails(lineIndex + 1, oldLines[lineIndex]));
                    diffs.Add("        нов.  " + DescribeLineDetails(lineIndex + 1, newLines[lineIndex]));
                }
            }
            // Field differences go last, after the context that explains them.
            diffs.AddRange(lineDiffs);
        }

        /// <summary>
        /// number is 1-based and right-aligned to two characters. The dump also prints TaxSign,
        /// RateCurrencyCode2 and TotalSbor, which are shown but never compared.
        /// </summary>
        private static string DescribeLineDetails(int number, G47Item line)
        {
            return $"{number,2} [{line.PaymentModeCode}/{line.PaymentCode}] тип={line.PaymentType} TaxSign={line.TaxSign} " +
                $"осн={Format(line.TaxBase)} ставка={Format(line.Rate)} осн.спец={Format(line.TaxBaseSpec)} ставка спец={Format(line.RateSpec)} " +
                $"вал.ставки={Format(line.RateCurrencyCode2)} адв={Format(line.RateTotal)} спец={Format(line.RateTotal2)} сбор={Format(line.TotalSbor)} сумма={Format(line.PaymentAmount)}";
        }

        /// <summary>
        /// Each part shows the old value and appends " / новый" with the new value only when the
        /// two differ; gr.37 is taken from the old good alone. DescribeCurrencies runs up to three
        /// times here, once per side for the comparison and again for the new text.
        /// </summary>
        private static string DescribeGoodyContext(GTDGoody oldGoody, GTDGoody newGoody)
        {
            return $"гр.45={Format(oldGoody.g45)}{(oldGoody.g45 == newGoody.g45 ? "" : " / новый " + Format(newGoody.g45))}; " +
                $"гр.45 очищена={oldGoody.Is_g45_clear}{(oldGoody.Is_g45_clear == newGoody.Is_g45_clear ? "" : " / новый " + newGoody.Is_g45_clear)}; " +
                $"гр.37={oldGoody.g37.G37_1}/{oldGoody.g37.G37_2}; " +
                $"НДС ст.={Format(oldGoody.SelectedNDS)}{(oldGoody.SelectedNDS == newGoody.SelectedNDS ? "" : " / новый " + Format(newGoody.SelectedNDS))}; " +
                DescribePrefs(oldGoody, newGoody) + "; " +
                "валюты ДТ: " + DescribeCurrencies(oldGoody) + (DescribeCurrencies(oldGoody) == DescribeCurrencies(newGoody) ? "" : " / новый " + DescribeCurrencies(newGoody));
        }

        /// <summary>
        /// Lists the four gr.36 preferences in a fixed order: fee, duty, excise, VAT.
        /// </summary>
        private static string DescribePrefs(GTDGoody oldGoody, GTDGoody newGoody)
        {
            string result = "гр.36 " + string.Join(" ",
                Pref("сбор", oldGoody.g36.Tax, newGoody.g36.Tax),
                Pref("пошл", oldGoody.g36.Duty, newGoody.g36.Duty),
                Pref("акциз", oldGoody.g36.Excise, newGoody.g36.Excise),
                Pref("НДС", oldGoody.g36.NDS, newGoody.g36.NDS));
            return result;
        }

        /// <summary>
        /// Compares the rendered text rather than the objects, so two distinct preference objects
        /// with the same code and coefficient count as equal.
        /// </summary>
        private static string Pref(string label, g36Item oldPref, g36Item newPref)
        {
            string text = label + "=" + Describe(oldPref);
            if (Describe(oldPref) != Describe(newPref))
                text += "/нов." + Describe(newPref);
            return text;
        }

        /// <summary>
        /// Example: code "X" with coefficient 0.5 gives "X:0.5", and an empty code gives
        /// "&lt;пусто&gt;:0.5"; the coefficient is appended as is, not through Format.
        /// </summary>
        private static string Describe(g36Item pref)
        {
            return pref == null ? "<null>" : (string.IsNullOrEmpty(pref.Code) ? "<пусто>" : pref.Code) + ":" + pref.Koef;
        }

        /// <summary>
        /// Reads the currency list of the declaration that owns the good. A good not attached to a
        /// GTD, or a declaration with no currencies, gives "&lt;нет&gt;". A zero Base is omitted:
        /// rate 2.5 with base 0 prints "X=2.5", and with base 100 it prints "X=2.5/100".
        /// </summary>
        private static string DescribeCurrencies(GTDGoody goody)
        {
            var gtd = goody.MainObject as GTD;
            if (gtd == null || gtd.CurrencyList == null || gtd.CurrencyList.List.Count == 0)
                return "<нет>";
            return string.Join(", ", gtd.CurrencyList.List.Select(c => c.Code + "=" + Format(c.Rate) + (c.Base == 0 ? "" : "/" + Format(c.Base))));
        }

        private static string DescribeGoody(GTDGoody goody)
        {
            string strategy = SafeStrategy(goody);
            string hsCode = goody.g33;
            return $"товар #{goody.GoodyNum} ({strategy}{(string.IsNullOrEmpty(hsCode) ? "" : ", ТНВЭД " + hsCode)})";
        }

        /// <summary>
        /// Any exception from resolving the strategy becomes "?", so labelling a good cannot abort
        /// the comparison.
        /// </summary>
        private static string SafeStrategy(GTDGoody goody)
        {
            try
            {
                return G47RecalcStrategyResolver.Resolve(goody).ToString();
            }
            catch
            {
                return "?";
            }
        }

        /// <summary>
        /// A short summary of payment mode code and amount per line, joined by " | "; null and
        /// empty lists look the same.
        /// </summary>
        private static string DescribeLines(IList<G47Item> lines)
        {
            if (lines == null || lines.Count == 0)
                return "<нет строк>";
            return string.Join(" | ", lines.Select(l => l.PaymentModeCode + ":" + Format(l.PaymentAmount)));
        }

        /// <summary>
        /// Decimals print with their stored scale in invariant form, so 1.50 stays "1.50". Other
        /// values go through Convert.ToString with the invariant culture, and an empty result is
        /// shown as "&lt;пусто&gt;" so it can be told apart from null.
        /// </summary>
        private static string Format(object value)
        {
            if (value == null)
                return "<null>";
            if (value is decimal)
                return ((decimal)value).ToString(CultureInfo.InvariantCulture);
            string s = Convert.ToString(value, CultureInfo.InvariantCulture);
            return s.Length == 0 ? "<пусто>" : s;
        }
    }

    /// <summary>
    /// Заглушка диалогов для прогона без оконной подсистемы. На вопросы с кнопками Да/Нет возвращает Yes, иначе OK;
    /// из вариантов выбора возвращает вариант по умолчанию, а если его нет — первый.
    /// </summary>
    internal sealed class HeadlessDialogService : IDialogService
    {
        /// <summary>
        /// Answers Yes whenever the buttons offer Yes, otherwise OK, regardless of message or icon.
        /// </summary>
        public DialogResult ShowMessage(string message, string title, DialogButtons buttons, DialogIcon icon)
        {
            return buttons == DialogButtons.YesNo || buttons == DialogButtons.YesNoCancel ? DialogResult.Yes : DialogResult.Ok;
        }

        /// <summary>
        /// Does nothing; informational messages are discarded.
        /// </summary>
        public void ShowCustomInfoMessage(string title, string message, DialogIcon icon = DialogIcon.Information)
        {
        }

        public T ShowOptions<T>(string title, string message, params DialogOption<T>[] options)
        {
            return ShowOptions(title, message, null, options);
        }

        public T ShowOptions<T>(string title, string message, DialogOptionsSettings settings, params DialogOption<T>[] options)
        {
            // Returns default(T) when there are no options, otherwise the first option marked as
            // default, or failing that the first option.
            if (options == null || options.Length == 0) return default(T);
            return (options.FirstOrDefault(o => o.IsDefault) ?? options[0]).Value;
        }

        /// <summary>
        /// Accepts ordinary confirmations and declines destructive ones, so an unattended run never
        /// agrees to a destructive step.
        /// </summary>
        public bool Confirm(string title, string message, bool isDestructive = false)
        {
            return !isDestructive;
        }
    }

    /// <summary>
    /// Клиент CloudAPI v1: получение таможенной декларации запросом GET <c>api/v1/declaration</c>.
    /// </summary>
    internal sealed class LegacyCloudV1Client
    {
        private const int TimeoutSeconds = 60;
        private const string CloudUrlEnvironmentVariable = "STS_CLOUD_V1_URL";

        /// <summary>
        /// Provides the bearer token, which is requested anew on every call.
        /// </summary>
        private readonly IAccessTokenProviderService _accessTokenProviderService;

        public LegacyCloudV1Client(IAccessTokenProviderService accessTokenProviderService)
        {
            _accessTokenProviderService = accessTokenProviderService;
        }

        public async Task<DeclarationType> GetDeclarationAsync(Guid declarationId, int version)
        {
            // The relative path starts with "/", so it replaces any path in the base address: a
            // base ending in /app/ still resolves to /api/v1/declaration at the host root.
            var url = new Uri(new Uri(GetCloudUrl()), "/api/v1/declaration")
                .WithTimeout(TimeoutSeconds)
                .SetQueryParam("declarationId", declarationId, NullValueHandling.Ignore)
                .SetQueryParam("version", version, NullValueHandling.Ignore);
            string token = await _accessTokenProviderService.GetCloudAccessToken(false);
            // The checks below turn an empty body, an unsuccessful result (with the server's
            // message) and a missing declaration into InvalidOperationException, so callers get a
            // declaration or an exception, never null.
            var response = await url.WithOAuthBearerToken(token).GetJsonAsync<DeclarationResponse>().ConfigureAwait(false);
            if (response == null)
                throw new InvalidOperationException("Пустой ответ CloudAPI.");
            if (!response.Success)
                throw new InvalidOperationException("CloudAPI: " + response.Message);
            if (response.Declaration == null)
                throw new InvalidOperationException("CloudAPI вернул ответ без декларации.");
            return response.Declaration;
        }

        /// <summary>
        /// The base address comes from Urls.CloudUrl.
        /// </summary>
        private static string GetCloudUrl()
        {
            return Urls.CloudUrl;
        }
    }

}
