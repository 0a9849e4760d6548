/*
 * Base for dictionary records. Each record carries a language code, defaulting to 570, and a
 * back-reference to its dictionary that Load sets. After each Saved event, the owning dictionary's
 * view is rebuilt for its current language and DoReload runs. This is skipped between BeginSave
 * and EndSave.
 */
using System;
using System.Xml.Serialization;
using Sector.Core;

namespace BaseDict
{
	public abstract class BaseDictionaryRecord : SaveObject
	{
		protected bool fNotReloadAfterSaving;
		
		public abstract bool EqualsID(object obj);
		
		[XmlIgnore]
		public BaseDictionary Dictionary { get; set; }
		
		private int fLang = 570;

		public virtual int Lang
		{
			get
			{
				return fLang;
			}
			set
			{
				fLang = value;
			}
		}
		
		public BaseDictionaryRecord() : base()
		{
			Saved += BaseDictionaryRecord_Saving;

			fNotReloadAfterSaving = false;
		}
		
		~BaseDictionaryRecord()
		{
		    Dictionary = null;
		    GC.SuppressFinalize(this);
		}

		public void BeginSave()
		{
			fNotReloadAfterSaving = true;
		}

		public void EndSave()
		{
			fNotReloadAfterSaving = false;
		}
		
		private void BaseDictionaryRecord_Saving(object sender, EventArgs e)
		{
			BaseDictionaryRecord br = sender as BaseDictionaryRecord;
			if (br == null)
			{
				return;
			}
			
			if (Dictionary != null)
			{
				if (!br.fNotReloadAfterSaving)
				{
					int oldLang = Dictionary.Language;
					// Zeroing fLanguage defeats SetLanguage's same-language check, so the view is
					// rebuilt.
					Dictionary.fLanguage = 0;
					Dictionary.SetLanguage(oldLang);
					Dictionary.DoReload();
				}
			}
		}
	}
}
