// Stand-in for DevExpress.Data.CustomSummaryEventArgs: one stage of a custom summary (Start, then
// Calculate for each row with its FieldValue, then Finalize); the handler sets TotalValue.
using System;

namespace DevExpress.Data
{
	public class CustomSummaryEventArgs : EventArgs
	{
		public CustomSummaryEventArgs(object item, CustomSummaryProcess summaryProcess, int rowHandle, object row, object fieldValue, object totalValue)
		{
			Item = item;
			SummaryProcess = summaryProcess;
			RowHandle = rowHandle;
			Row = row;
			FieldValue = fieldValue;
			TotalValue = totalValue;
		}

		public object Item { get; }

		public CustomSummaryProcess SummaryProcess { get; }

		public int RowHandle { get; }

		public object Row { get; }

		public object FieldValue { get; }

		public object TotalValue { get; set; }

		/// <summary>The stand-in computes total summaries only.</summary>
		public bool IsTotalSummary
		{
			get { return true; }
		}
	}
}
