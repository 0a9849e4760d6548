using System;

namespace Core
{
	public static partial class ExceptionUtils
	{
		/// <summary>
		/// The message of the innermost exception (the cause), for messages to the user.
		/// </summary>
		public static string GetLastExceptionMessage(this Exception exception)
		{
			Exception last = exception;
			while (last.InnerException != null)
			{
				last = last.InnerException;
			}
			return last.Message;
		}
	}
}
