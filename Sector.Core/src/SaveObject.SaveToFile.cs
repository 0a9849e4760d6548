using System;

namespace Sector.Core
{
	public partial class SaveObject
	{
		/// <summary>
		/// Writes the document's file (.xd3 and the other kinds of FileType). A record that is no
		/// document has no file of its own: the documents override this.
		/// </summary>
		public virtual void SaveToFile(string fileName, FileType fileType)
		{
			throw new NotSupportedException(GetType().Name + " не сохраняется в файл");
		}
	}
}
