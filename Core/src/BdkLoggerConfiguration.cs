namespace BrokerDataClasses
{
	/// <summary>
	/// Настройки журнала программы (LoggerFactory.Initialize); журнал пишется в файл LoggerFactory.
	/// </summary>
	public class BdkLoggerConfiguration
	{
	}
}
