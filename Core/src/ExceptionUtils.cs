using System;
using System.Text;

namespace Core
{
	/// <summary>
	/// Texts of exceptions for messages to the user.
	/// </summary>
	public static partial class ExceptionUtils
	{
		/// <summary>
		/// The messages of the exception and of each inner exception, outermost first, one a line.
		/// </summary>
		public static string JoinExceptionMessage(Exception exception)
		{
			StringBuilder text = new StringBuilder();
			for (Exception e = exception; e != null; e = e.InnerException)
			{
				if (text.Length > 0)
				{
					text.AppendLine();
				}
				text.Append(e.Message);
			}
			return text.ToString();
		}
	}
}
