namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Последние документы вида, загруженного последним (LastDocumentsList.Load).
        /// </summary>
        public static LastDocumentsList LastDocumentsList { get; } = new LastDocumentsList();
    }
}
