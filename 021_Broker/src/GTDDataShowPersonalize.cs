/*
 * Handles the current user's own declarations for the main window: moving a declaration into them,
 * opening one under a document lock with cloud sync, making a copy, and loading the two document
 * lists from SQL. MoveToMyDocuments loads the declaration and may ask the user to confirm through
 * the dialog service. It then clears the cloud sync state and gives the document a new ID before
 * saving it to the cloud. OpenMyDocument takes the lock and lets the sync service cancel the open
 * or switch to another ID, releasing the lock on cancel, switch or error. FillMyDocDataList and
 * FillDocDataList query the gtd table with the same user and owner BIN parameters but mirrored
 * filters, and the two grid setup methods rebuild the columns while keeping one named column.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Broker.Services;
using BrokerDataClasses;
using BrokerDataClasses.DocCloud.Services;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.Dialogs;
using Core;
using DevExpress.Xpf.Grid;
using Sector.Core;
using STS.Info;
using BrokerDataClasses.DocSync;
using CommonLib.Services;
using static Core.Ambient;
using System.Text.RegularExpressions;
using BrokerDataClasses.DocCloud.Models;
using Metrics = Broker.Services.Metrics;

namespace Broker;

internal class GTDDataShowPersonalize : GTDDataShow
{
    /// <summary>
    /// Built once per instance from the main window; only OpenMyDocument uses it, to reconcile the
    /// declaration with the cloud before it is loaded.
    /// </summary>
    private DeclarationSyncService _syncService;
    private readonly MainWindow _mainForm;
    public GTDDataShowPersonalize(MainWindow AfMainForm) : base(AfMainForm)
    {
        _syncService = new DeclarationSyncService(AfMainForm);
        _mainForm = AfMainForm;
    }

    /// <summary>
    /// Returns false when the user declines either confirmation, and then nothing is saved. Returns
    /// true after the cloud save. The new owner and status reach the database only at the Save call
    /// below.
    /// </summary>
    public override async Task<bool> MoveToMyDocuments(Guid id, IDialogService dialogService)
    {
        var doc = new BrokerDataClasses.GTD {ID = id};
        doc.IsLoaded = false;
        doc.Load();
        doc.SetGoodsKeys();
        // Ownership moves to the current user here, but it is written only by Save, after all
        // prompts have passed.
        doc.UserID = AppData.UserID;

        // Если ФИО заявителя в гр. 54 у текущего пользователя не совпадают, то спросить
        // Подтвердить перенос документа в свои
        if (!GTDService.IsFillerMatchCurrentRemoteUser(doc.g50_g54.FillerName, doc.g50_g54.FillerSurname, doc.g50_g54.FillerMiddleName))
        {
            // ShowOptions returns the bool of the chosen option: true to move anyway (the
            // default), false on cancel.
            var result = dialogService.ShowOptions("Обратите внимание", "В графе 54 ФИО не совпадают с вашими данными", new DialogOptionsSettings
            {
                Icon = DialogIcon.Warning,
                Layout = new DialogLayoutOptions
                {
                    PrimaryPlacement = PrimaryPlacement.Left,
                    CancelOnRight = true
                }
            }, new DialogOption<bool>("Всё равно перенести ДТ", true, isDefault: true), DialogOption<bool>.Cancel("Отменить перенос", false));

            if (!result) return false;
        }

        using (var scope = Bootstrap.Container.CreateScope())
        {
            var cloudService = scope.Resolve<ICloudService>();
            // The cloud duplicate lookup needs the InRegistry status, a customs office code of
            // exactly five digits and a number of exactly seven digits. For example, TO "12345"
            // with Num "0001234" is checked, while a null TO or "1234" skips the lookup.
            var canCheckDuplicate = doc.Status == (int)DocStatusEnum.InRegistry &&
                                    doc.gA.TO != null &&
                                    Regex.IsMatch(doc.gA.TO, @"^\d{5}$") &&
                                    doc.gA.Num != null &&
                                    Regex.IsMatch(doc.gA.Num, @"^\d{7}$");
            if (doc.Status == (int)DocStatusEnum.InRegistry)
            {
                // When the check cannot run, duplicateInfo is null, so no prompt is shown and the
                // document keeps its InRegistry status.
                var duplicateInfo = canCheckDuplicate ? await cloudService.CheckRegistrationNumber(doc.gA.TO, doc.gA.Date.Date, doc.gA.Num) : null;
                if (duplicateInfo != null)
                {
                    var retainStatus = dialogService.ShowOptions("Обратите внимание",
                        $"ДТ с регистрационным номером {doc.gA.TO}/{doc.gA.Date:ddMMyy}/{doc.gA.Num} уже сохранена в облачном хранилище организации.\r\n" +
                        $"Перенести ДТ №{doc.NumID} в Мои ДТ со статусом \"в работе\"?",
                        new DialogOptionsSettings
                        {
                            Icon = DialogIcon.Warning,
                            Layout = new DialogLayoutOptions
                            {
                                PrimaryPlacement = PrimaryPlacement.Left,
                                CancelOnRight = true
                            }
                        }, new DialogOption<bool>("Да", true, isDefault: true), DialogOption<bool>.Cancel("Нет", false));

                    if (!retainStatus) return false;

                    // The user agreed to move a registration number that already exists in the
                    // cloud, so the moved document is stored as in work instead of in registry.
                    doc.Status = (int)DocStatusEnum.InWork;
                }
                
                // Set for every document that started as InRegistry, including one just changed to
                // InWork above.
                doc.Released = true;
            }

            // Saved under the old ID first. The steps below clear the cloud versions and sync
            // status, then move the record to a fresh ID so that the MoveAsNew cloud save treats
            // it as a new declaration.
            doc.Save();

            var newId = Guid.NewGuid();
            await doc.SetSyncStatus(CloudSyncStatus.NoSync);
            await doc.UpdateDocumentCloudVersion(0);
            await doc.UpdateSyncDocumentCloudVersion(0);
            await doc.ChangeId(newId);
            // The instance takes the new ID only after ChangeId has run, so ChangeId still
            // operates while the instance holds the old ID.
            doc.ID = newId;

            await cloudService.SaveDeclaration(doc, DeclarationSaveAction.MoveAsNew);
        }

        return true;
    }

    /// <summary>
    /// If the declaration is already open, the method only switches to the declaration view.
    /// Otherwise it needs the lock, except in Sector dialog builds for Sector organizations, where
    /// locking is skipped and treated as success.
    /// </summary>
    public override async Task OpenMyDocument(Guid id)
    {
        if (fMainForm.GTDAlreadyOpened(id))
        {
            fMainForm.OpenGTDMain();
        }
        else
        {
            // Filled by DocLocker.Open and shown only in the "document busy" message. In the
            // skip-lock branch they stay empty.
            string userName = "";
            string pcName = "";

            bool success;
            if (AppData.BuildType == BuildType.SectorDialog && AppData.IsSectorOgranization)
            {
                success = true;
            }
            else
            {
                success = DocLocker.Open(id, DocumentType.GTD, out userName, out pcName);
            }

            if (success)
            {
                if (AppData.IsAuthorized)
                {
                    try
                    {
                        // Runs only for authorized users. The result can cancel the open or name a
                        // different declaration ID to open instead.
                        var syncOpenResult = await _syncService.SyncOverOpen(id);

                        if (syncOpenResult.CancelOpening)
                        {
                            DocLocker.Close(id, DocumentType.GTD);
                            return;
                        }

                        // Releases the lock on the original ID before recursing; the recursive
                        // call takes its own lock on the new ID.
                        if (syncOpenResult.DeclarationIdToUse != id)
                        {
                            DocLocker.Close(id, DocumentType.GTD);
                            await OpenMyDocument(syncOpenResult.DeclarationIdToUse);
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs the error and releases the lock before rethrowing, so a failed sync
                        // does not leave the document locked while the caller still sees the
                        // exception.
                        LoggerFactory.GetLogger().LogException(e);

                        DocLocker.Close(id, DocumentType.GTD);

                        throw;
                    }
                }

                fMainForm.LoadGTD(id);
                fMainForm.LastOpenedDocument = id;

                // When nothing was loaded into Data, the status and permission warnings are
                // skipped.
                if (fMainForm.Data != null)
                {
                    if (fMainForm.Data.Status == (int)DocStatusEnum.InRegistry)
                        System.Windows.MessageBox.Show("Документ имеет статус в реестре.\nСохранить изменения будет невозможно!", "Внимание",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);

                    string message;
                    // If the CreateDeclaration function is blocked, the document still opens, but
                    // saving is disabled for it.
                    if (!BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out message))
                    {
                        System.Windows.MessageBox.Show("Документ не будет сохранен.\r\n\r\n" + message, "Внимание!",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                        fMainForm.Data.IsSaveDisabled = true;
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show(string.Format("Открываемый документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", userName, pcName), "Внимание!",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
        }
    }
    
    

    /// <summary>
    /// Exits silently unless the creation workflow succeeds, because its resolution drives the
    /// copy. For an authorized user whose local header is out of sync, it first pulls the cloud
    /// version and saves it locally, so the copy is made from that data.
    /// </summary>
    public override async Task CreateCopyAsync(Guid id)
    {
        var workflow = DocumentCreationWorkflow.CreateDeclaration();
        if (workflow.Status != DocumentCreationStatus.Success)
            return;

        if (AppData.IsAuthorized)
        {
            using (var scope = Bootstrap.Container.CreateScope())
            {
                var cloudService = scope.Resolve<ICloudService>();
                var declarationSyncService = scope.Resolve<IDeclarationHeaderSyncService>();

                var syncHeader = await declarationSyncService.GetSyncHeader(id);
                var syncState = syncHeader.ToDeclarationSyncState();
                if (syncState == DeclarationSyncState.OutOfSync)
                {
                    // Loaded at the header's SyncDocumentCloudVersion. Both local version fields
                    // are then set to that same value, with status Success and IsCloudOnly false,
                    // marking the local record as matching the cloud.
                    var declaration = await cloudService.LoadDeclaration(id, actualDocumentCloudVersion: syncHeader.SyncDocumentCloudVersion);

                    // The local save runs on a thread-pool thread and is awaited before the
                    // version fields are updated.
                    await Task.Run(() =>
                    {
                        declaration.GTD.Save();
                    });

                    await declaration.GTD.UpdateDocumentCloudVersion(syncHeader.SyncDocumentCloudVersion);
                    await declaration.GTD.UpdateSyncDocumentCloudVersion(syncHeader.SyncDocumentCloudVersion);
                    await declaration.GTD.SetSyncStatus(CloudSyncStatus.Success);
                    await declaration.GTD.SetIsCloudOnly(false);
                }
            }
        }


        Metrics.Inc("DT_copy");
        // Both ambient slots are active only while CreateCopy runs and are ended when the using
        // blocks dispose.
        using (Slot<MainWindow.Resolution2ConversionCopyMarker>.Begin(MainWindow.Resolution2ConversionCopyMarker.Enabled))
        using (Slot<DtResolution>.Begin(workflow.Resolution.Value))
        {
            fMainForm.CreateCopy(id);
        }
        
        // Records the source id that was passed in.
        fMainForm.LastOpenedDocument = id;
        fMainForm.SetResolution(workflow.IntResolution);
        fMainForm.AutoFillG44DocPriznacIfNeeded();

        fMainForm?.ApplyIpoRegistryDefaultsForKeden();
    }

    /// <summary>
    /// Lists the current user's declarations (DocTypeID 2, not deleted) whose owner BIN equals the
    /// active key profile's BIN or is null, newest NumID first. The sync columns are selected so
    /// that each row's state can be computed from its GTDSyncHeader.
    /// </summary>
    public override void FillMyDocDataList()
    {
        string sSQL = @"select gtd.ID,gtd.NumID,VTO_sign,gtd.Comment,gtd.CreateDate,gtd.ReportDate,gtd.Direction,gtd.[Proc], 
gtd.forwarder,gtd.consignee,gtd.CountGoody,gtd.KDTReport, gtd.GTDDate,gtd.KeyNum,gtd.Num,gtd.DopInfo, 
gtd.UserID,gtd.DTuslovnijvipusk,u.Name as [User], gtd.[Status], gtd.[GoodDescription], 
gtd.[TotalCustomsCost], gtd.[TotalWeightNetto], gtd.[TotalWeightBrutto], gtd.Status, gtd.g37,  g7_str, G9_STR , DT_Anylirovana, IIN, gtd.[ContainersDescription],
                    DTSExists, KDTExists, PGCExists,
                    gtd.DocumentCloudVersion, gtd.SyncDocumentCloudVersion, gtd.SyncDocumentCloudDateModified, gtd.IsCloudOnly, gtd.IsLocalChangedOnly, IsDeleted, DeleteDate, DateModified, SyncStatus, gtd.Resolution
                from gtd left join users u on u.id=gtd.UserID
                where 
                    gtd.DocTypeID = 2 
                    and IsDeleted = 0 
                    and gtd.UserID = @userId 
                    and (gtd.OwnerBIN = @ownerBIN or gtd.OwnerBIN is null)
                order by NumID Desc";

        using (var cmd = new System.Data.SqlClient.SqlCommand(sSQL, MSSQLUtils.Connection))
        {
            cmd.Parameters.AddWithValue("@userId", AppData.UserID);
            var ownerBIN = AppData.ActiveKey?.Profile?.BIN;
            // With no active key, profile or BIN, the value is DBNull. SQL "OwnerBIN = NULL" is
            // never true, so then only rows with a null OwnerBIN match.
            cmd.Parameters.AddWithValue("@ownerBIN", (object)ownerBIN ?? DBNull.Value);

            // Read once before loading and applied to every row's state.
            var noInternet = MyDocState == MyDocumentsState.NoInternet;

            System.Collections.Generic.List<BrokerDataClasses.DocData> data = GTDDocDataLoader.Load(cmd, (r, d) =>
            {
                var header = GTDSyncHeader.FromDataReader(r);
                d.State = header.ToDocState(noInternet);
            });

            MyDocList = new System.ComponentModel.BindingList<BrokerDataClasses.DocData>(data);
        }
    }
    
    /// <summary>
    /// Catalog of other users' declarations, plus the current user's declarations tied to a
    /// different non-null BIN, excluding cloud-only rows. With a null BIN, "OwnerBIN &lt;&gt; NULL"
    /// is never true, so only other users' rows appear.
    /// </summary>
    public override void FillDocDataList()
    {
        string sSQL = @"select gtd.ID,gtd.NumID,VTO_sign,gtd.Comment,gtd.CreateDate,gtd.ReportDate,gtd.Direction,gtd.[Proc], 
gtd.forwarder,gtd.consignee,gtd.CountGoody,gtd.KDTReport, gtd.GTDDate,gtd.KeyNum,gtd.Num,gtd.DopInfo, 
gtd.UserID,gtd.DTuslovnijvipusk,u.Name as [User], gtd.[Status], gtd.[GoodDescription], 
gtd.[TotalCustomsCost], gtd.[TotalWeightNetto], gtd.[TotalWeightBrutto], gtd.Status, gtd.g37,  g7_str, G9_STR , DT_Anylirovana, IIN, gtd.[ContainersDescription],
                    DTSExists, KDTExists, PGCExists,
                    u.IsRemote as [IsUserRemote],  gtd.Resolution
                from gtd left join users u on u.id=gtd.UserID
                where 
                    gtd.DocTypeID = 2 
                    and IsDeleted = 0  
                    and gtd.IsCloudOnly = 0
                    and (
                        gtd.UserID <> @userId
                        or (gtd.UserID = @userId and gtd.OwnerBIN <> @ownerBIN and gtd.OwnerBIN is not null)
                    )
                order by NumID Desc";


        using (var cmd = new System.Data.SqlClient.SqlCommand(sSQL, MSSQLUtils.Connection))
        {
            cmd.Parameters.AddWithValue("@userId", AppData.UserID);
            var ownerBIN = AppData.ActiveKey?.Profile?.BIN;
            cmd.Parameters.AddWithValue("@ownerBIN", (object) ownerBIN ?? DBNull.Value);

            System.Collections.Generic.List<BrokerDataClasses.DocData> data = GTDDocDataLoader.Load(cmd, (r,d) =>
            {
                // Rows owned by the user named "Admin" show a dash instead of the name.
                if (d.User == "Admin")
                    d.User = "—";
            });

            DocList = new System.ComponentModel.BindingList<BrokerDataClasses.DocData>(data);
        }
    }
    

    
    /// <summary>
    /// Настраивает колонки в таблице МОИ ДТ
    /// </summary>
    public void SetupMyDocumentsGridColumns(GridControl grid)
    {
        // Keeps only the clmMyState column; CreateGridColumns then adds the rest again.
        var toRemove = grid.Columns.Where(p => p.Name != "clmMyState").ToList();
        foreach (var c in toRemove)
        {
            grid.Columns.Remove(c);
        }

        CreateGridColumns(grid, false);
    }

    
    /// <summary>
    /// Настраивает колонки в таблице ВСЕ ДТ
    /// </summary>
    public override void SetupDocumentsCatalogGridColumns(GridControl grid)
    {
        // Keeps only the clmUser column before CreateGridColumns adds the rest again.
        var toRemove = grid.Columns.Where(p => p.Name != "clmUser").ToList();
        foreach (var c in toRemove)
        {
            grid.Columns.Remove(c);
        }

        CreateGridColumns(grid, false);
    }
}
