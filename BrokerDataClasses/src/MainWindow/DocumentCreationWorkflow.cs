namespace BrokerDataClasses.Service
{
    /// <summary>
    /// The steps before a new declaration is created (new, copy, from a template, import): the creation dialog
    /// (AskResolution) asks the declaration's resolution; closing it without a choice cancels the creation.
    /// </summary>
    public static partial class DocumentCreationWorkflow
    {
        public static DocumentCreationResult CreateDeclaration()
        {
            if (AskResolution == null)
                return new DocumentCreationResult { Status = DocumentCreationStatus.Failed };
            DtResolution? resolution = AskResolution();
            if (!resolution.HasValue)
                return new DocumentCreationResult { Status = DocumentCreationStatus.Cancelled };
            return new DocumentCreationResult { Status = DocumentCreationStatus.Success, Resolution = resolution };
        }
    }
}
