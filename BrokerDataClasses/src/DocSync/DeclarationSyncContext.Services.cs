namespace BrokerDataClasses.DocSync
{
    public partial class DeclarationSyncContext
    {
        /// <summary>
        /// Декларация синхронизируется одна, без открытых при ней форм.
        /// </summary>
        public static DeclarationSyncContext NoContext { get; } = new DeclarationSyncContext(null, null, null, null, null);
    }
}
