// Stand-in for DevExpress.Data.Filtering.CriteriaOperator: a grid filter kept as its filter string.
namespace DevExpress.Data.Filtering
{
	public class CriteriaOperator
	{
		private readonly string fText;

		protected CriteriaOperator(string text)
		{
			fText = text;
		}

		/// <summary>
		/// Both conditions; a null side is no condition.
		/// </summary>
		public static CriteriaOperator operator &(CriteriaOperator left, CriteriaOperator right)
		{
			if (ReferenceEquals(left, null))
			{
				return right;
			}
			if (ReferenceEquals(right, null))
			{
				return left;
			}
			return new CriteriaOperator(left.fText + " And " + right.fText);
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
