/*
 * Dictionary whose view holds only the records valid on a chosen day that also pass an optional
 * extra predicate. The day comes from the first parameter and defaults to today.
 */
using System;
using System.ComponentModel;
using BaseDict;

namespace BaseDict
{
	public abstract class DateRangeDictionary : PredicateFilteredDictionary
	{
		protected DateTime fDate;
		
		public override object[] Parameters
		{
			get
			{
				return base.Parameters;
			}
			set
			{
				DateTime newDate = ProcessDateParameter(value);
				Predicate<BaseDictionaryRecord> newPredicate = ProcessPredicateParameter(value);
				
				bool isDateChanged = (newDate.Date != fDate.Date);
				bool isPredicateChanged = (newPredicate != fExtraPredicate);
				// True when the original list has records but the view is empty; in that case a
				// date change alone does not refilter here.
				bool isCurrentListEmpty = (fOriginalList?.Count > 0) && (fList?.Count == 0);
				
				fDate = newDate;
				base.Parameters = value;
				
				if (isDateChanged && !isPredicateChanged && !isCurrentListEmpty)
				{
					SetFilter();
				}
			}
		}

		protected virtual DateTime ProcessDateParameter(object[] parameters)
		{
			// A missing or non-date first parameter, or DateTime.MinValue, yields today. A given
			// date keeps its time part, which filtering ignores.
			if (parameters == null || parameters.Length == 0 || !(parameters[0] is DateTime date) || date == DateTime.MinValue)
			{
				return DateTime.Today;
			}

			return (DateTime)parameters[0];
		}

		protected override void SetFilter()
		{
			SetFilter(fDate);
		}

		protected virtual void SetFilter(DateTime date)
		{
			ModifyList(delegate(IBindingList list)
			{
				list.Clear();
				foreach (DateRangeDictionaryRecord item in fOriginalList)
				{
					// Both bounds are inclusive and compared by date only, and a null EndDate
					// leaves the range open.
					if (item.BeginDate.Date <= date.Date && (!item.EndDate.HasValue || date.Date <= item.EndDate.Value.Date) && (fExtraPredicate == null || fExtraPredicate(item)))
					{
						list.Add(item);
					}
				}
			});
		}
	}
}
