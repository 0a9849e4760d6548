namespace BrokerDataClasses.Service
{
    /// <summary>
    /// The steps before a new declaration is created (new, copy, from a template, import).
    /// Stand-in: the creation dialog (the choice of the declaration's resolution) is not in the repository,
    /// so it asks nothing and creates in the second resolution (V2, the form copies are converted to).
    /// </summary>
    public static class DocumentCreationWorkflow
    {
        public static DocumentCreationResult CreateDeclaration()
        {
            return new DocumentCreationResult { Status = DocumentCreationStatus.Success, Resolution = DtResolution.V2 };
        }
    }
}
