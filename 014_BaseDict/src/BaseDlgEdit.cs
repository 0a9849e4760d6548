/*
 * Base WPF edit dialog holding the SaveObject it edits; the record constructor rejects null.
 */
using System;
using System.Windows;
using Sector.Core;

namespace BaseDict
{
	public class BaseDlgEdit: Window
	{
		protected SaveObject fRec;

		public BaseDlgEdit()
		{

		}
		public BaseDlgEdit(SaveObject aRec) : this()
		{
			if(aRec == null)
			{
				throw new Exception("BaseDlgEdit.BaseDlgEdit вызвал исключение: параметр aRec не может быть null.");
			}
			fRec = aRec;
		}
	}
}
