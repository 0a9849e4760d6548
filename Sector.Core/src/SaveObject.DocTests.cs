using System.Collections.Generic;

namespace Sector.Core
{
	public partial class SaveObject
	{
		private string fStringValue;
		private HashSet<string> fChangedProperties;

		/// <summary>
		/// The text of the box, built by ReCalcStringValue. A rebuild still waiting in
		/// StringValueRecalcScheduler is done on reading, so the text read is never stale.
		/// It is saved with the document.
		/// </summary>
		public string StringValue
		{
			get
			{
				if (StringValueRecalcScheduler.TakePending(this))
				{
					ReCalcStringValue();
				}
				return fStringValue;
			}
			set { fStringValue = value; }
		}

		/// <summary>
		/// Whether the document's XML writes StringValue (XmlSerializer asks it); a record whose text is built from its saved fields says no.
		/// </summary>
		public virtual bool ShouldSerializeStringValue()
		{
			return true;
		}

		/// <summary>
		/// A property of the record changed: it is marked changed, PropertyChanged is raised and the
		/// text is rebuilt (at once, or later by the StringValueRecalcScheduler when it defers).
		/// </summary>
		protected void DoOnPropertyChange(string propertyName)
		{
			if (fChangedProperties == null)
			{
				fChangedProperties = new HashSet<string>();
			}
			fChangedProperties.Add(propertyName);
			DoPropertyChanged(propertyName);
			StringValueRecalcScheduler.Schedule(this);
		}

		/// <summary>
		/// Whether the property was changed through DoOnPropertyChange.
		/// </summary>
		public bool IsPropertyChanged(string propertyName)
		{
			return fChangedProperties != null && fChangedProperties.Contains(propertyName);
		}
	}
}
