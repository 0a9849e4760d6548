namespace BaseDict
{
	/// <summary>
	/// How the auto-filter value of a dictionary grid column matches.
	/// </summary>
	public enum GridColumnFilter
	{
		Like,
		StartsWith,
		Contains,
		Equals
	}
}
