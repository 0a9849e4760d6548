// Stand-in for DevExpress.Data.Filtering.BinaryOperator: "[Field] op value" as a filter string.
using System;
using System.Globalization;

namespace DevExpress.Data.Filtering
{
	public class BinaryOperator : CriteriaOperator
	{
		public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
			: base(string.Format("[{0}] {1} {2}", propertyName, Sign(type), Literal(value)))
		{
		}

		private static string Sign(BinaryOperatorType type)
		{
			switch (type)
			{
				case BinaryOperatorType.NotEqual: return "<>";
				case BinaryOperatorType.Greater: return ">";
				case BinaryOperatorType.Less: return "<";
				case BinaryOperatorType.LessOrEqual: return "<=";
				case BinaryOperatorType.GreaterOrEqual: return ">=";
				default: return "=";
			}
		}

		private static string Literal(object value)
		{
			if (value is DateTime date)
			{
				// This drops the time of day; DevExpress writes the time into the literal when it
				// is not midnight.
				return "#" + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "#";
			}
			return value is string text ? "'" + text.Replace("'", "''") + "'" : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
