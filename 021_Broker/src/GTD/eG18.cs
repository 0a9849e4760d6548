namespace Broker.GTD
{
	/// <summary>
	/// Редактор графы 18 ДТ (транспорт при отправлении/прибытии): графы 18 и 21 - записи одного типа
	/// (BrokerDataClasses.G18), графа 18 правится тем же редактором, что и графа 21.
	/// </summary>
	public class eG18 : eG21
	{
		public eG18()
		{
			Title.Text = "18";
		}
	}
}
