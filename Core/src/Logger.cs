using System;
using System.IO;
using System.Text;

namespace Core
{
	/// <summary>
	/// Журнал программы: дописывает записи в текстовый файл.
	/// </summary>
	public class Logger
	{
		private static readonly object Sync = new object();

		public Logger(string fileName)
		{
			FileName = fileName;
		}

		public string FileName { get; }

		/// <summary>
		/// Записывает строку текста; ошибка записи журнала не выходит наружу.
		/// </summary>
		public void LogText(string text)
		{
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [INFO] {1}{2}", DateTime.Now, text, Environment.NewLine);
			try
			{
				lock (Sync)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(FileName));
					File.AppendAllText(FileName, line, Encoding.UTF8);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Записывает исключение со всеми вложенными; ошибка записи журнала не выходит наружу.
		/// </summary>
		public void LogException(Exception ex)
		{
			if (ex == null)
			{
				return;
			}
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [ERROR] {1}{2}", DateTime.Now, ex, Environment.NewLine);
			try
			{
				lock (Sync)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(FileName));
					File.AppendAllText(FileName, line, Encoding.UTF8);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
