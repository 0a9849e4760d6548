/*
 * Turns cell text into a typed value for an import parameter, for string, int, long, double,
 * decimal, DateTime, DateTimeOffset and bool and their nullable forms. Each type has its own
 * branch, chosen by comparing typeof(T). Numbers and dates follow Russian culture rules, and
 * booleans are found by lookup in two word sets. Blank text returns true with the parameter's
 * default, and a failed parse returns false with it. A type with no branch throws
 * InvalidCastException.
 */
namespace Broker.Excel.Services;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Core;
using Models;

public class ImportTypeConverter : IImportTypeConverter
{
    /// <summary>
    /// Integers and dates are parsed with ru-RU, so a comma is the decimal separator and numeric
    /// dates put the day before the month.
    /// </summary>
    private readonly CultureInfo _ruCulture = CultureInfo.GetCultureInfo("ru-RU");

    //Да - Нет
    //Истина - Ложь
    //1 - 0
    private static readonly HashSet<string> TrueBooleanLikeValues = new(StringComparer.OrdinalIgnoreCase)
    {
        "истина",
        "1",
        "да",
        "true",
        "отмечен"
    };

    /// <summary>
    /// Both sets compare ignoring case. A word found in neither set makes the conversion fail
    /// rather than fall back to false.
    /// </summary>
    private static readonly HashSet<string> FalseBooleanLikeValues = new(StringComparer.OrdinalIgnoreCase)
    {
        "ложь",
        "0",
        "нет",
        "false",
        "не отмечен"
    };

    public bool TryConvertByType<T>(string value, IExcelImportIncludeParameter parameter, out T result)
    {
        // The default is cast before any parsing because it is the result for blank input and for
        // every failed parse. The parameter's value must therefore be castable to T.
        var defaultValue = (T) parameter.GetDefaultValue();

        // Whitespace-only text counts as blank and succeeds with the default, so a blank cell is
        // never an error here.
        if (string.IsNullOrWhiteSpace(value))
        {
            result = defaultValue;
            return true;
        }

        // 1. If T is string
        if (typeof(T) == typeof(string))
        {
            // Unsafe.As reinterprets the variable as T without boxing. This is valid only because
            // the typeof check above proved that T is exactly this type; the same pattern repeats
            // in every branch.
            result = Unsafe.As<string, T>(ref value);
            return true;
        }

        // 2. Int32 | int?
        if (typeof(T) == typeof(int))
        {
            // NumberStyles.Any accepts a sign, grouping, a currency symbol, an exponent and a
            // comma decimal part. A whole value with zeros after the comma, such as "12,00", gives
            // 12, while "12,5" fails.
            if (int.TryParse(value, NumberStyles.Any, _ruCulture, out var n))
            {
                result = Unsafe.As<int, T>(ref n);
                return true;
            }

            result = defaultValue;
            return false;
        }

        if (typeof(T) == typeof(int?))
        {
            if (int.TryParse(value, NumberStyles.Any, _ruCulture, out var n))
            {
                // The parsed int is placed in an int? local first, so Unsafe.As reinterprets a
                // real Nullable<int> rather than a bare int.
                int? result_ = n;
                result = Unsafe.As<int?, T>(ref result_);
                return true;
            }

            result = defaultValue;
            return false;
        }

        // 3. Int64 | long?
        if (typeof(T) == typeof(long))
        {
            if (long.TryParse(value, NumberStyles.Any, _ruCulture, out var l))
            {
                result = Unsafe.As<long, T>(ref l);
                return true;
            }

            result = defaultValue;
            return false;
        }

        if (typeof(T) == typeof(long?))
        {
            if (long.TryParse(value, NumberStyles.Any, _ruCulture, out var l))
            {
                long? result_ = l;
                result = Unsafe.As<long?, T>(ref result_);
                return true;
            }

            result = defaultValue;
            return false;
        }

        // 4. Double | double?
        if (typeof(T) == typeof(double))
        {
            if (NumberParser.TryParseDouble(value, out var parsedValue))
            {
                // Rounding to 10 fractional digits removes binary noise: 0.30000000000000004
                // becomes 0.3.
                parsedValue = Math.Round(parsedValue, 10);
                result = Unsafe.As<double, T>(ref parsedValue);
                return true;
            }

            result = defaultValue;
            return false;
        }

        if (typeof(T) == typeof(double?))
        {
            if (NumberParser.TryParseDouble(value, out var parsedValue))
            {
                double? result_ = Math.Round(parsedValue, 10);
                result = Unsafe.As<double?, T>(ref result_);
                return true;
            }

            result = defaultValue;
            return false;
        }

        // 5. Decimal | decimal?
        if (typeof(T) == typeof(decimal))
        {
            if (NumberParser.TryParseDecimal(value, out var parsedValue))
            {
                // Decimals get the same 10-digit rounding, so 1.23456789012345 becomes
                // 1.2345678901.
                parsedValue = Math.Round(parsedValue, 10);
                result = Unsafe.As<decimal, T>(ref parsedValue);
                return true;
            }

            result = defaultValue;
            return false;
        }

        if (typeof(T) == typeof(decimal?))
        {
            if (NumberParser.TryParseDecimal(value, out var parsedValue))
            {
                decimal? result_ = Math.Round(parsedValue, 10);
                result = Unsafe.As<decimal?, T>(ref result_);
                return true;
            }

            result = defaultValue;
            return false;
        }

        // 6. DateTime | DateTime?
        if (typeof(T) == typeof(DateTime))
        {
            // Under ru-RU, numeric dates are read day first, and text without a time gives
            // midnight.
            if (DateTime.TryParse(value, _ruCulture, DateTimeStyles.None, out var dt))
            {
                result = Unsafe.As<DateTime, T>(ref dt);
                return true;
            }

            result = defaultValue;
            return false;
        }

        if (typeof(T) == typeof(DateTime?))
        {
            if (DateTime.TryParse(value, _ruCulture, DateTimeStyles.None, out var dt))
            {
                DateTime? result_ = dt;
                result = Unsafe.As<DateTime?, T>(ref result_);
                return true;
            }

            result = defaultValue;
            return false;
        }

        // 7. DateTimeOffset | DateTimeOffset?
        if (typeof(T) == typeof(DateTimeOffset))
        {
            if (DateTimeOffset.TryParse(value, _ruCulture, DateTimeStyles.None, out var dto))
            {
                result = Unsafe.As<DateTimeOffset, T>(ref dto);
                return true;
            }

            result = defaultValue;
            return false;
        }

        if (typeof(T) == typeof(DateTimeOffset?))
        {
            if (DateTimeOffset.TryParse(value, _ruCulture, DateTimeStyles.None, out var dto))
            {
                DateTimeOffset? result_ = dto;
                result = Unsafe.As<DateTimeOffset?, T>(ref result_);
                return true;
            }

            result = defaultValue;
            return false;
        }

        // 8. bool | bool?
        if (typeof(T) == typeof(bool))
        {
            // The text is trimmed before lookup, so " Да " counts as true. "не отмечен" keeps its
            // inner space and matches the false set.
            if (TrueBooleanLikeValues.Contains(value.Trim().ToLower()))
            {
                bool result_ = true;
                result = Unsafe.As<bool, T>(ref result_);
                return true;
            }

            if (FalseBooleanLikeValues.Contains(value.Trim().ToLower()))
            {
                bool result_ = false;
                result = Unsafe.As<bool, T>(ref result_);
                return true;
            }

            // Text found in neither set, such as "yes", fails with the default.
            result = defaultValue;
            return false;
        }

        if (typeof(T) == typeof(bool?))
        {
            if (TrueBooleanLikeValues.Contains(value.Trim().ToLower()))
            {
                bool? result_ = true;
                result = Unsafe.As<bool?, T>(ref result_);
                return true;
            }

            if (FalseBooleanLikeValues.Contains(value.Trim().ToLower()))
            {
                bool? result_ = false;
                result = Unsafe.As<bool?, T>(ref result_);
                return true;
            }

            result = defaultValue;
            return false;
        }

        // 9. если тип не реализован, пробрасываем исключение
        throw new InvalidCastException("ImportTypeConverter: тип " + typeof(T).FullName + " не реализован в конвертере");
    }
}
