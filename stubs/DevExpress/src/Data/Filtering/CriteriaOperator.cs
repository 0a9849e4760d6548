// Stand-in for DevExpress.Data.Filtering.CriteriaOperator: a grid filter kept as its filter string.
namespace DevExpress.Data.Filtering
{
	public class CriteriaOperator
	{
		private readonly string fText;

		private CriteriaOperator(string text)
		{
			fText = text;
		}

		/// <summary>
		/// Null for an empty filter string.
		/// </summary>
		public static CriteriaOperator Parse(string text)
		{
			return string.IsNullOrWhiteSpace(text) ? null : new CriteriaOperator(text);
		}

		public override string ToString()
		{
			return fText;
		}
	}
}
