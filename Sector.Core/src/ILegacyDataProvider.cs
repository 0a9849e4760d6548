using System.Collections;

namespace Sector.Core
{
	/// <summary>
	/// Supplies the records of a table instead of SQL, for the tables it can handle.
	/// </summary>
	public interface ILegacyDataProvider
	{
		bool CanHandle(string table);

		IEnumerable GetData(string table);
	}
}
