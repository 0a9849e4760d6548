namespace Sector.Core
{
	public partial class SaveObject
	{
		/// <summary>
		/// Rebuilds the text of the box (its StringValue) from its fields; a record without such a text has nothing to rebuild.
		/// </summary>
		public virtual void ReCalcStringValue()
		{
		}
	}
}
