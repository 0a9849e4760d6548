/*
 * Writes timestamped lines through a lazily created shared instance to one log file per run under
 * the user's documents folder. LogText stamps a message and passes it to Append, which opens,
 * appends to and closes the file for each entry. LogException builds a sectioned report and passes
 * it through LogText, so it also obeys IsEnabled.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace FenneNia.Utils
{
	public class FileLogger
	{
		private readonly string filePath;

		private readonly string fileName;

		public string FilePath => filePath;

		public bool IsEnabled { get; set; } = true;


		private static FileLogger logger;

		public static FileLogger GetLogger()
		{
			return logger ?? (logger = new FileLogger());
		}

		public FileLogger()
		{
			// If building the path or creating the folder fails, the error is swallowed. Later
			// writes then fail inside LogText's catch and are dropped.
			try
			{
				filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Sector\\автосохранения\\log_fennenia\\";
				// The name is fixed once from the creation time, so every entry from this instance
				// goes to the same file.
				fileName = string.Format("setup_{0:hh.mm.ss-dd.MM.yyyy}.log", DateTime.Now);
				Directory.CreateDirectory(filePath);
			}
			catch
			{
			}
		}

		private readonly object disableLog = new object();

		public void LogText(string msg)
		{
			if (!IsEnabled)
			{
				return;
			}
			// Append takes the same lock again. Monitor locks are reentrant on one thread, so this
			// does not block.
			lock (disableLog)
			{
				try
				{
					StringBuilder stringBuilder = new StringBuilder(msg.Length + 16);
					StringBuilder stringBuilder2 = stringBuilder.Append('[');
					DateTime now = DateTime.Now;
					now = now.ToLocalTime();
					stringBuilder2.Append(now.ToString("HH:mm:ss", DateTimeFormatInfo.InvariantInfo)).Append("]\t: ").Append(msg);
					Append(stringBuilder.ToString());
				}
				catch
				{
				}
			}
		}

		public void LogException(Exception ex)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// An AggregateException contributes every nested message and stack trace. Any other
			// exception gives its own message and only its direct inner exception's stack trace.
			string text = ((ex is AggregateException) ? ExceptionUtils.UnwrapAggregateException(ex as AggregateException) : ex?.Message);
			string text2 = ((ex is AggregateException) ? ExceptionUtils.UnwrapAggregateExceptionStackTrace(ex as AggregateException) : ((ex.InnerException != null) ? ex.InnerException.StackTrace : ""));
			stringBuilder.Append("Ошибка\t----версия\t").Append("1.0").AppendLine().Append("--------------------------------------------------")
				.AppendLine()
				.Append(text)
				.AppendLine()
				.Append("--------------------------------------------------")
				.AppendLine()
				.Append(ex.StackTrace)
				.AppendLine()
				.Append("--------------------------------------------------")
				.AppendLine()
				.Append(text2)
				.AppendLine()
				.AppendLine()
				.Append("****************************************************************************************************")
				.Append("****************************************************************************************************");
			LogText(stringBuilder.ToString());
		}

		private void Append(string msg)
		{
			lock (disableLog)
			{
				using (StreamWriter streamWriter = new StreamWriter(filePath + fileName, append: true, Encoding.UTF8))
				{
					streamWriter.Write(msg + Environment.NewLine);
				}
			}
		}
	}
}
