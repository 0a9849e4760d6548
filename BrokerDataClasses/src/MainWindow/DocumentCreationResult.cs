namespace BrokerDataClasses.Service
{
    /// <summary>
    /// The outcome of DocumentCreationWorkflow.CreateDeclaration: its status and the resolution chosen for the new declaration.
    /// </summary>
    public class DocumentCreationResult
    {
        public DocumentCreationStatus Status { get; set; }

        public DtResolution? Resolution { get; set; }

        /// <summary>
        /// The resolution as GTD.Resolution holds it (0 when none was chosen).
        /// </summary>
        public int IntResolution
        {
            get { return Resolution.HasValue ? (int)Resolution.Value : 0; }
        }
    }
}
