namespace BaseDict
{
	/// <summary>
	/// The cell editor a dictionary grid column gets; None leaves the grid's default.
	/// </summary>
	public enum GridColumnEditor
	{
		None,
		MemoEditSettings,
		MultilineText
	}
}
