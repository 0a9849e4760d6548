/*
 * Turns the CData blob on catalogue records into ordinary fields. DecryptToMap decodes the Base64
 * string, has IEncryptionService decrypt it, passes the bytes through CompressHelper.TryDecompress
 * and reads a MessagePack map, which is copied with case-insensitive keys. Each Decrypt overload
 * reads its known keys through GetValue, then sets CData to null and returns the same instance it
 * was given, so a record can be decrypted only once.
 */
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Entities;
using Cat.Desktop.SDK.Services;
using Cat.Sync.SDK.Helpers;
using MessagePack;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Cat.Desktop.SDK.Helpers
{
    public static class СatalogDencryptionHelper
    {
        // Распаковывает блоб зашифрованных колонок таблицы Rates в свойства записи; CData очищается, чтобы колонки не сохранялись обратно.
        public static Rate Decrypt(this Rate value, IEncryptionService service)
        {
            var map = DecryptToMap(value.CData, service);
            // TaxesCalc and TaxSign are read as byte and widened to short; a stored value above
            // 255 makes Convert.ChangeType throw OverflowException.
            value.TaxesCalc = GetValue<byte>(map, "TaxesCalc");
            // A missing key or a nil value gives the type's default: 0 for decimal fields, null
            // for the nullable ones.
            value.TaxSpecific = GetValue<decimal>(map, "TaxSpecific");
            value.TaxSign = GetValue<byte>(map, "TaxSign");
            value.TaxUnitId2 = GetValue<Guid?>(map, "TaxUnitId2");
            value.TaxSpecific2 = GetValue<decimal?>(map, "TaxSpecific2");
            value.TaxSign2 = GetValue<byte?>(map, "TaxSign2");
            value.TaxCurrencyId2 = GetValue<Guid?>(map, "TaxCurrencyId2");
            value.TaxAdvalor2 = GetValue<decimal?>(map, "TaxAdvalor2");
            value.TaxAdvalor = GetValue<decimal>(map, "TaxAdvalor");
            value.TaxBase = GetValue<decimal>(map, "TaxBase");
            value.TaxUnitId = GetValue<Guid?>(map, "TaxUnitId");
            value.TaxCurrencyId = GetValue<Guid?>(map, "TaxCurrencyId");
            value.TaxBase2 = GetValue<decimal?>(map, "TaxBase2");

            value.CData = null;
            return value;
        }

        // Распаковывает Name/TreeName дерева ТНВЭД из CData и очищает CData.
        public static T Decrypt<T>(this T value, IEncryptionService service) where T : TnvedDescriptionDto
        {
            var map = DecryptToMap(value.CData, service);
            value.TreeName = GetValue<string>(map, "TreeName");
            value.Name = GetValue<string>(map, "Name");

            value.CData = null;
            return value;
        }

        // Распаковывает ставки сбора (TaxAdvalor, TaxSpecific, TaxCurrencyId) из CData и очищает её.
        public static RateSborDto Decrypt(this RateSborDto value, IEncryptionService service)
        {
            var map = DecryptToMap(value.CData, service);
            value.TaxAdvalor = GetValue<decimal>(map, "TaxAdvalor");
            value.TaxSpecific = GetValue<decimal>(map, "TaxSpecific");
            value.TaxCurrencyId = GetValue<Guid?>(map, "TaxCurrencyId");
            value.CData = null;
            return value;
        }

        // CData: Base64 -> расшифровка -> распаковка -> словарь MessagePack; ключи сравниваются без учёта регистра.
        private static Dictionary<string, object> DecryptToMap(string cdata, IEncryptionService service)
        {
            // Values arrive as plain objects: integers, doubles, strings and so on, depending on
            // what was packed.
            var deserialize = MessagePackSerializer.Deserialize<Dictionary<string, object>>(
                CompressHelper.TryDecompress(service.Decrypt(Convert.FromBase64String(cdata))));
            // Example: a stored key "taxadvalor" still matches "TaxAdvalor"; two keys that differ
            // only in case make this constructor throw ArgumentException.
            return new Dictionary<string, object>(deserialize, StringComparer.OrdinalIgnoreCase);
        }

        // Convert.ChangeType ломается на десятичных-как-строках (GUID, "0.46"), поэтому разбор идёт по типу.
        private static T GetValue<T>(IDictionary<string, object> map, string name)
        {
            if (!map.TryGetValue(name, out var raw) || raw == null)
            {
                return default;
            }

            // For decimal? this yields decimal, because Convert.ChangeType cannot target a
            // Nullable type directly.
            var underlying = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (raw is string text)
            {
                if (underlying == typeof(string))
                    return (T)raw;
                // E.g. "0.46" becomes 0.46m under the invariant culture, whatever the system
                // culture.
                if (underlying == typeof(decimal))
                    return (T)(object)decimal.Parse(text, CultureInfo.InvariantCulture);
                if (underlying == typeof(Guid))
                    return (T)(object)Guid.Parse(text);
            }

            // A boxed value of the exact type matches here, including a boxed decimal when T is
            // decimal?.
            if (raw is T typed)
            {
                return typed;
            }

            // Numbers of another type are converted, e.g. an int 5 read as decimal gives 5m, and
            // an int 3 read as byte gives 3.
            return (T)Convert.ChangeType(raw, underlying, CultureInfo.InvariantCulture);
        }
    }
}
