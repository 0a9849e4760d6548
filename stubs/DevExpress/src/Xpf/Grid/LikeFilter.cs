// Part of the DevExpress grid stand-in: reads a FilterString of Like terms joined by And/Or,
// such as "Code like '01%'" or "[Name] Like '%a%' Or [Name] Like '%b%'" (% any text, _ one
// character, '' a quote; case ignored; terms taken left to right).
using System.Text.RegularExpressions;

namespace DevExpress.Xpf.Grid
{
	internal static class LikeFilter
	{
		private const string Term = @"\[?(?<f>\w+)\]?\s+like\s+'(?<v>(?:[^']|'')*)'";

		private static readonly Regex Expression = new Regex(@"^\s*" + Term + @"(?:\s+(?<op>and|or)\s+" + Term + @")*\s*$", RegexOptions.IgnoreCase);

		/// <summary>
		/// False when the filter is not of this form; else result tells whether the row passes.
		/// </summary>
		public static bool TryMatch(string filter, object row, out bool result)
		{
			result = true;
			Match match = Expression.Match(filter ?? string.Empty);
			if (!match.Success)
			{
				return false;
			}
			for (int i = 0; i < match.Groups["f"].Captures.Count; i++)
			{
				object value = new GridColumn { FieldName = match.Groups["f"].Captures[i].Value }.GetCellValue(row);
				string pattern = "^" + Regex.Escape(match.Groups["v"].Captures[i].Value.Replace("''", "'")).Replace("%", ".*").Replace("_", ".") + "$";
				bool term = Regex.IsMatch(value?.ToString() ?? string.Empty, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
				result = i == 0 ? term : string.Equals(match.Groups["op"].Captures[i - 1].Value, "and", System.StringComparison.OrdinalIgnoreCase) ? result && term : result || term;
			}
			return true;
		}
	}
}
