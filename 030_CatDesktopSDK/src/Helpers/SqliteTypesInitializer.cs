/*
 * Supplies three Dapper type handlers for SQLite: Guid is stored as text, decimal is read from
 * whatever numeric or string form the column returns, and Version is stored as its string.
 * SqliteTypesInitializer.Initialize registers them in Dapper's global SqlMapper behind a static
 * flag, and it must run before queries map these types.
 */
using Dapper;
using System;
using System.Data;
using System.Globalization;

namespace Cat.Desktop.SDK.Helpers
{
    public class GuidTypeHandler : SqlMapper.TypeHandler<Guid>
    {
        public override Guid Parse(object value)
        {
            if (value == null)
            {
                return Guid.Empty;
            }

            // SQLite returns text columns as string, so this is the usual path; Guid.Parse accepts
            // the hyphenated form SetValue writes.
            if (value is string strValue)
                return Guid.Parse(strValue);
            return (Guid)value;
        }

        public override void SetValue(IDbDataParameter parameter, Guid value)
        {
            parameter.Value = value.ToString();
        }
    }

    public class DecimalTypeHandler : SqlMapper.TypeHandler<decimal>
    {
        public override decimal Parse(object value)
        {
            if (value == null)
            {
                // A null column value reads as 0, not as an error.
                return 0;
            }

            if (value is decimal decValue)
                return decValue;
            // SQLite REAL arrives as double; e.g. REAL 0.46 comes back as a double, and
            // Convert.ToDecimal gives 0.46m.
            if (value is double dblValue)
                return Convert.ToDecimal(dblValue);
            if (value is float fltValue)
                return Convert.ToDecimal(fltValue);
            // Invariant culture keeps "0.46" parsing the same on systems whose decimal separator
            // is a comma.
            if (value is string strValue)
                return decimal.Parse(strValue, CultureInfo.InvariantCulture);
            // Other values, such as the long that SQLite returns for INTEGER columns, go through
            // Convert.ToDecimal.
            return Convert.ToDecimal(value);
        }

        public override void SetValue(IDbDataParameter parameter, decimal value)
        {
            parameter.Value = value;
        }
    }

    public class VersionTypeHandler : SqlMapper.TypeHandler<Version>
    {
        public override Version Parse(object value)
        {
            if (value == null)
            {
                return null;
            }

            // Expects text such as "1.2.3"; a null column gives a null Version.
            return Version.Parse((string)value);
        }

        public override void SetValue(IDbDataParameter parameter, Version value)
        {
            parameter.Value = value?.ToString();
        }
    }

    public static class SqliteTypesInitializer
    {
        /// <summary>
        /// Becomes true after the first call, so later calls return without registering again.
        /// </summary>
        private static bool _isInitialized = false;

        public static void Initialize()
        {
            if (_isInitialized)
                return;

            SqlMapper.AddTypeHandler(new GuidTypeHandler());
            SqlMapper.AddTypeHandler(new DecimalTypeHandler());
            SqlMapper.AddTypeHandler(new VersionTypeHandler());

            _isInitialized = true;
        }
    }
}
