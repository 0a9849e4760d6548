namespace BrokerDataClasses.Service
{
    public static partial class GTDService
    {
        /// <summary>
        /// Вид декларации (Resolution) по решению 2.
        /// </summary>
        public const int Resolution2 = 2;
    }
}
