/*
 * Captures a document's gr.47 result as plain strings, so that two calculations can be compared
 * field by field. Take walks the goods, reads the GoodyFields of each good and the LineFields of
 * each of its gr.47 lines, and formats every value without culture. Each line gets a key made of
 * its payment mode code and its running number among the lines with that code. G47ShadowComparer
 * uses that key to pair the lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrokerDataClasses.KTS;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Снимок результата расчёта гр.47 документа: по товару его поля и строки гр.47 (значения строкой).
    /// </summary>
    public class G47DocSnapshot
    {
        /// <summary>
        /// Goody-level fields to record. The name becomes the key in the snapshot's Fields and the
        /// Field of any diff.
        /// </summary>
        private static readonly KeyValuePair<string, Func<GTDGoody, object>>[] GoodyFields =
        {
            Field<GTDGoody>("гр.45", g => g.g45),
            Field<GTDGoody>("гр.45 очищена", g => g.Is_g45_clear),
            Field<GTDGoody>("НДС ст.", g => g.SelectedNDS)
        };

        /// <summary>
        /// Adding a field here adds it to every line snapshot. Both sides of a comparison read the
        /// same list, so their field names always match.
        /// </summary>
        private static readonly KeyValuePair<string, Func<G47Item, object>>[] LineFields =
        {
            Field<G47Item>("Тип строки", x => x.ItemType),
            Field<G47Item>("Тип платежа", x => x.PaymentType),
            Field<G47Item>("СП", x => x.PaymentCode),
            Field<G47Item>("Сумма", x => x.PaymentAmount),
            Field<G47Item>("Валюта суммы", x => x.PaymentCurrencyCode),
            Field<G47Item>("Основа", x => x.TaxBase),
            Field<G47Item>("Основа спец.", x => x.TaxBaseSpec),
            Field<G47Item>("Ставка", x => x.Rate),
            Field<G47Item>("Ставка спец.", x => x.RateSpec),
            Field<G47Item>("Вид ставки", x => x.RateTypeCode),
            Field<G47Item>("Валюта ставки", x => x.RateCurrencyCode),
            Field<G47Item>("Сумма адв. ставки", x => x.RateTotal),
            Field<G47Item>("Сумма спец. ставки", x => x.RateTotal2),
            Field<G47Item>("Номер строки гр.40", x => x.LineNumber)
        };

        public List<G47GoodySnapshot> Goods { get; } = new List<G47GoodySnapshot>();

        /// <summary>
        /// Снимок товаров ДТ (КДТ, КДТ КТС); итоговые товары списков - только с includeTotals.
        /// </summary>
        public static G47DocSnapshot Take(GTD gtd, bool includeTotals)
        {
            return Take(gtd.Goodys, includeTotals);
        }

        public static G47DocSnapshot Take(KTS2 kts, bool includeTotals)
        {
            return Take(kts.Goodys, includeTotals);
        }

        private static G47DocSnapshot Take(IEnumerable<GTDGoody> goodys, bool includeTotals)
        {
            var snapshot = new G47DocSnapshot();
            // Total goods of lists are dropped unless includeTotals is set; the shadow comparison
            // passes false.
            foreach (GTDGoody goody in goodys.Where(g => includeTotals || !g.IsTotalGoody))
            {
                var item = new G47GoodySnapshot { GoodyNum = goody.GoodyNum };
                foreach (var field in GoodyFields)
                    item.Fields[field.Key] = Format(field.Value(goody));
                var counts = new Dictionary<string, int>();
                // A good with no g47 object gives a snapshot with no lines instead of an error.
                foreach (G47Item line in goody.g47 == null ? Enumerable.Empty<G47Item>() : goody.g47.List)
                {
                    string code = line.PaymentModeCode ?? "";
                    // Counts lines per payment mode code. Two lines with code "1010" get the keys
                    // "1010#1" and "1010#2", and a null code counts under "", giving "#1". Because
                    // of this, keys depend on the order of lines within each code.
                    counts[code] = counts.TryGetValue(code, out int count) ? count + 1 : 1;
                    var lineItem = new G47LineSnapshot { Key = code + "#" + counts[code] };
                    foreach (var field in LineFields)
                        lineItem.Fields[field.Key] = Format(field.Value(line));
                    item.Lines.Add(lineItem);
                }
                snapshot.Goods.Add(item);
            }
            return snapshot;
        }

        private static KeyValuePair<string, Func<T, object>> Field<T>(string name, Func<T, object> read)
        {
            return new KeyValuePair<string, Func<T, object>>(name, read);
        }

        /// <summary>
        /// Значение строкой без культуры; у десятичных без хвостовых нулей (1.0 и 1.00 равны).
        /// </summary>
        private static string Format(object value)
        {
            if (value == null)
                return null;
            // Dividing by one with many decimal places drops trailing zeros: 1.50m and 1.5m both
            // become "1.5", and 2.00m becomes "2". Otherwise equal amounts stored with different
            // scales would show as diffs.
            if (value is decimal)
                return ((decimal)value / 1.000000000000000000000000000000000m).ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
