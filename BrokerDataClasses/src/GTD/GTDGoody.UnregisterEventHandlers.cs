namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Отписывает товар от событий его граф перед удалением из ДТ; товар на них не подписывается,
        /// поэтому отписывать нечего.
        /// </summary>
        public void UnregisterEventHandlers()
        {
        }
    }
}
