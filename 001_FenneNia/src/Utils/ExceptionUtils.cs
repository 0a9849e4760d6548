/*
 * Turns an AggregateException into text by flattening it and walking each inner exception's
 * InnerException chain.
 */
using System;

namespace FenneNia.Utils
{
	internal static class ExceptionUtils
	{
		public static string UnwrapAggregateException(AggregateException exception)
		{
			if (exception == null)
			{
				throw new ArgumentNullException("null argement passed, expected: AggregateException");
			}
			// Each non-empty message is added with its Source on the following line. Every piece
			// starts with "\n", so the result either begins with a newline or is empty.
			string text = string.Empty;
			foreach (Exception innerException in exception.Flatten().InnerExceptions)
			{
				Exception ex = innerException;
				do
				{
					if (!string.IsNullOrEmpty(ex.Message))
					{
						text = text + "\n" + ex.Message;
						text = text + "\n" + ex?.Source;
					}
					ex = ex.InnerException;
				}
				while (ex != null);
			}
			return text;
		}

		public static string UnwrapAggregateExceptionStackTrace(AggregateException exception)
		{
			if (exception == null)
			{
				throw new ArgumentNullException("null argement passed, expected: AggregateException");
			}
			// Follows the same walk as above but collects stack traces, skipping exceptions that
			// have none.
			string text = string.Empty;
			foreach (Exception innerException in exception.Flatten().InnerExceptions)
			{
				Exception ex = innerException;
				do
				{
					if (!string.IsNullOrEmpty(ex.StackTrace))
					{
						text = text + "\n" + ex.StackTrace;
					}
					ex = ex.InnerException;
				}
				while (ex != null);
			}
			return text;
		}
	}
}
