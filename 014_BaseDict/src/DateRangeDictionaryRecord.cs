/*
 * Dictionary record with a validity range: a BeginDate and a nullable EndDate, both saved to the
 * table and shown as grid columns. Each raises a change notification only when its value actually
 * changes.
 */
using System;
using Sector.Core;

namespace BaseDict
{
	public abstract class DateRangeDictionaryRecord : BaseDictionaryRecord
	{

		private DateTime fBeginDate;

		private DateTime? fEndDate;

		[DictionaryGridColumn(Name = "Дата начала", Width = 80.0)]
		[NeedSave]
		public DateTime BeginDate
		{
			get
			{
				return fBeginDate;
			}
			set
			{
				if (fBeginDate != value)
				{
					fBeginDate = value;
					DoPropertyChanged("BeginDate");
				}
			}
		}

		[DictionaryGridColumn(Name = "Дата окончания", Width = 100.0)]
		[NeedSave]
		public DateTime? EndDate
		{
			get
			{
				return fEndDate;
			}
			set
			{
				DateTime? dateTime = fEndDate;
				DateTime? dateTime2 = value;
				// Counts as changed when exactly one side is null, or both hold different values;
				// two nulls are equal.
				if ((!dateTime.HasValue != !dateTime2.HasValue) || (dateTime.HasValue && dateTime.GetValueOrDefault() != dateTime2.GetValueOrDefault()))
				{
					fEndDate = value;
					DoPropertyChanged("EndDate");
				}
			}
		}
	}
}
