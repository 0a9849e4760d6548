namespace BaseDict
{
	public enum GridColumnSort
	{
		None,
		Ascending,
		Descending
	}
}
