namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Отписывает ДТ от событий ее частей перед тем, как документ отбрасывается. ДТ и ее товары на
        /// события своих граф не подписываются, поэтому отписывать нечего.
        /// </summary>
        public void UnregisterEventHandlers(bool flag)
        {
        }
    }
}
