/*
 * Lists the reasons a document version is saved. CloudService.ToCloud folds them into fewer cloud
 * save kinds; Manual, SaveDoc, Update and PriorityChange are all sent as Save.
 */
namespace BrokerDataClasses
{
    /// <summary>
    /// Причина сохранения версии документа в облаке.
    /// </summary>
    public enum DeclarationSaveAction
    {
        Manual,
        SaveDoc,
        Update,
        BeforeFLK,
        CheckAndEl,
        AccessAccepting,
        DocCountrolRights,
        DecNumberPopulating,
        CloudSync,
        VersionRestore,
        BeforeVersionRestore,
        BranchOrRecover,
        MoveAsNew,
        PriorityChange
    }
}
