namespace BrokerDataClasses.ElDoc
{
    /// <summary>
    /// Режим, в котором формируется электронная копия (ElDocSave.CreateDocument, secretTags): отладочный — 1, как его передают другие вызовы.
    /// </summary>
    public enum ProgramMode : byte
    {
        Debug = 1
    }
}
