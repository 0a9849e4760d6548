/*
 * Compares an old and a new snapshot and keeps only the differences. Goods are paired by GoodyNum
 * and lines by key, through dictionaries built from the new side. Each matched entry is removed
 * from its dictionary, so whatever is left afterwards exists only in the new snapshot and is
 * reported as extra.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Сравнение двух снимков гр.47: товары по номеру, строки гр.47 по ключу (вид платежа#номер), поля по имени.
    /// </summary>
    public static class G47ShadowComparer
    {
        public static G47SnapshotCompare Compare(G47DocSnapshot old, G47DocSnapshot neu)
        {
            // GoodsCount counts only the old snapshot's goods. Goods found only on the new side
            // add diffs but do not add to this count. A GoodyNum that repeats in the new snapshot
            // makes ToDictionary throw.
            var result = new G47SnapshotCompare { GoodsCount = old.Goods.Count };
            var newGoods = neu.Goods.ToDictionary(g => g.GoodyNum);
            foreach (G47GoodySnapshot oldGoody in old.Goods)
            {
                var diff = new GoodyDiff { GoodyNum = oldGoody.GoodyNum };
                if (!newGoods.TryGetValue(oldGoody.GoodyNum, out G47GoodySnapshot newGoody))
                {
                    // A good missing from the new snapshot is reported as one pseudo-field "товар"
                    // (есть/нет), and its lines are not compared.
                    diff.GoodyFields.Add(new G47FieldDiff { Field = "товар", Old = "есть", New = "нет" });
                    result.Goods.Add(diff);
                    continue;
                }
                newGoods.Remove(oldGoody.GoodyNum);
                diff.GoodyFields.AddRange(CompareFields(oldGoody.Fields, newGoody.Fields));
                var newLines = newGoody.Lines.ToDictionary(l => l.Key);
                foreach (G47LineSnapshot oldLine in oldGoody.Lines)
                {
                    if (!newLines.TryGetValue(oldLine.Key, out G47LineSnapshot newLine))
                    {
                        diff.Lines.Add(new G47LineDiff { Key = oldLine.Key, Kind = G47LineDiffKind.Missing });
                        continue;
                    }
                    newLines.Remove(oldLine.Key);
                    var lineDiff = new G47LineDiff { Key = oldLine.Key, Kind = G47LineDiffKind.Changed };
                    lineDiff.Fields.AddRange(CompareFields(oldLine.Fields, newLine.Fields));
                    // A paired line is recorded as Changed only when at least one field differs;
                    // identical lines leave no entry.
                    if (lineDiff.Fields.Count > 0)
                        diff.Lines.Add(lineDiff);
                }
                foreach (G47LineSnapshot extra in newLines.Values)
                    diff.Lines.Add(new G47LineDiff { Key = extra.Key, Kind = G47LineDiffKind.Extra });
                // GoodsMatched counts paired goods that have no field or line difference.
                if (diff.GoodyFields.Count > 0 || diff.Lines.Count > 0)
                    result.Goods.Add(diff);
                else
                    result.GoodsMatched++;
            }
            foreach (G47GoodySnapshot extra in newGoods.Values)
            {
                var diff = new GoodyDiff { GoodyNum = extra.GoodyNum };
                diff.GoodyFields.Add(new G47FieldDiff { Field = "товар", Old = "нет", New = "есть" });
                result.Goods.Add(diff);
            }
            return result;
        }

        private static IEnumerable<G47FieldDiff> CompareFields(Dictionary<string, string> old, Dictionary<string, string> neu)
        {
            // Walks the union of names, so a field present on one side only shows as null on the
            // other. A field stored as null and an absent field therefore compare as equal. Values
            // are compared by ordinal string equality.
            foreach (string name in old.Keys.Union(neu.Keys))
            {
                old.TryGetValue(name, out string oldValue);
                neu.TryGetValue(name, out string newValue);
                if (oldValue != newValue)
                    yield return new G47FieldDiff { Field = name, Old = oldValue, New = newValue };
            }
        }
    }
}
