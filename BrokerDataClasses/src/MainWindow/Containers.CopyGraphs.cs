namespace BrokerDataClasses
{
    public partial class Containers
    {
        /// <summary>
        /// Вид контейнеров графы 31.
        /// </summary>
        public string ContainerType { get; set; }
    }
}
