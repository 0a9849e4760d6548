using System;
using System.IO;
using BrokerDataClasses;
using Core;

namespace STS.Info
{
	/// <summary>
	/// Выдаёт журнал программы: файл %LOCALAPPDATA%\Sector\Logs\yyyy-MM-dd.log.
	/// </summary>
	public static class LoggerFactory
	{
		/// <summary>
		/// Настройки журнала, заданные программой при запуске.
		/// </summary>
		public static BdkLoggerConfiguration Configuration { get; private set; }

		public static void Initialize(BdkLoggerConfiguration configuration)
		{
			Configuration = configuration;
		}

		public static Logger GetLogger()
		{
			string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sector", "Logs");
			return new Logger(Path.Combine(directory, DateTime.Today.ToString("yyyy-MM-dd") + ".log"));
		}
	}
}
