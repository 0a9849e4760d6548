namespace Broker.Report
{
	/// <summary>
	/// Номера печатных шаблонов (AppData.Report.GetTemplate) по видам документов.
	/// </summary>
	public static class TemplateType
	{
		/// <summary>Основной лист транзитной декларации (его же берут форма и товары ТД 022).</summary>
		public const int TransitTD = 4;
	}
}
