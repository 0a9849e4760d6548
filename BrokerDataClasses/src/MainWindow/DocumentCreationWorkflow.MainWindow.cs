using System;

namespace BrokerDataClasses.Service
{
    public static partial class DocumentCreationWorkflow
    {
        /// <summary>
        /// The creation dialog the program registers at start (Broker: NewDocumentCreatorWindow): the resolution
        /// chosen for the new declaration, null when the user cancelled.
        /// </summary>
        public static Func<DtResolution?> AskResolution { get; set; }
    }
}
