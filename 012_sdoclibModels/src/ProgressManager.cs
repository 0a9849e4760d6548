/*
 * Tracks import progress as a percentage and pushes it to an IndexControl. Initialize or Reload
 * sets the totals, UpdatePercentage advances the count, and the displayed value only ever goes up.
 * Initialize must run before the other methods, because they all write to uiControl.
 */
using ExpImpMaster.Controls;

namespace sdoc_lib.Models
{
	public class ProgressManager
	{
		public int totalCount, currentCount, percentage, _base;

		public IndexControl uiControl;
		private static ProgressManager progressManager;

		public static ProgressManager Instance()
		{
			// Creates one shared instance on the first call. The constructor is public, so other
			// instances can still be made, and they keep their own separate counts.
			return progressManager ?? (progressManager = new ProgressManager());
		}

		public ProgressManager()
		{
		}

		public void SetPreloaderText(string text, bool keepPercentage = false)
		{
			uiControl.SetCurrentProgressText(text);
			// Resends the stored percentage, so the bar shows the last value again after the text
			// changes.
			if (keepPercentage) SetPercentage(percentage);
		}

		public void Initialize(IndexControl uiControl, int total, int current, string humanNameToDisplay = null,
			int percentageBase = 100)
		{
			totalCount = total;
			currentCount = current;
			_base = percentageBase;
			percentage = ReCalcPercentage();
			// uiControl has to be assigned here, before UpdatePercentage, because that method
			// writes to it.
			this.uiControl = uiControl;
			UpdatePercentage(currentCount);

			if (!string.IsNullOrEmpty(humanNameToDisplay))
			{
				uiControl.SetCurrentProgressText("Импорт " + humanNameToDisplay + "...");
			}
		}


		public void Reload(int total, int current, IndexControl uiControl = null, string humanNameToDisplay = null,
			int percentageBase = 100)
		{
			if (uiControl != null)
			{
				Initialize(uiControl, total, current, humanNameToDisplay, percentageBase);
			}
			else
			{
				// Without a control, only the counts and percentage change, and nothing is sent to
				// the UI.
				totalCount = total;
				currentCount = current;
				percentage = ReCalcPercentage();
			}
		}

		private int ReCalcPercentage()
		{
			// Maps progress onto the range from 100 minus _base up to 100, using integer division.
			// Example: _base 80, current 5, total 10 gives 80*5/10 = 40, plus 20, which is 60.
			var percentage = (int)((_base * currentCount) / totalCount) + (100 - _base);
			return percentage;
		}

		public void UpdatePercentage(int value)
		{
			currentCount += value;
			var recalced_value = ReCalcPercentage();
			// Lower values are ignored, so the shown percentage never moves backwards.
			if (recalced_value > percentage)
			{
				percentage = recalced_value;
				uiControl.SetCurrentProgressPercentage(percentage);
			}
		}

		public void SetPercentage(int value)
		{
			uiControl.SetCurrentProgressPercentage(value);
		}
	}
}
