namespace BrokerDataClasses
{
    public partial class Containers
    {
        /// <summary>
        /// Сообщает привязкам об изменении свойства (ContainerInfo после импорта из Excel).
        /// </summary>
        public new void DoPropertyChanged(string propertyName)
        {
            base.DoPropertyChanged(propertyName);
        }
    }
}
