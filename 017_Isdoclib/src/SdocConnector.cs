/*
 * Declares two contracts: IEnvProviderConnector supplies backup environment information, and
 * ISdocConnector covers gathering model data, zipping it to a file, opening a zip and importing
 * users and models. The only link between them is InitializeEnvironmentInfo, which receives an
 * IEnvProviderConnector. By signature, GetData yields IModelsInfo lists that SaveAndZip accepts,
 * OpenAndUnzip returns a backup info with such a list, and GetTupleOfUsers splits a users model
 * into the two lists that InsertJson expects.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;

namespace Isdoc_lib
{
    public interface IEnvProviderConnector
    {
        List<ExClasses.IBackupInfo> LstBackupInfo { get; set; }
        ExClasses.IBackupInfo BackupInfo { get; set; }
        ExClasses.IBackupInfo InitializeBackupInfo();
        List<ExClasses.IBackupInfo> GetClientMode();
        IEnvProviderConnector GetEnvProviderCoreClass();
    }

    public interface ISdocConnector
    {
        List<ExClasses.IModelProvider> LstModelsProvider { get; set; }
        string FolderPath { get; set; }
        string ConnectionString { get; set; }

        void InitializeEnvironmentInfo(string libraryPath, IEnvProviderConnector envProviderConnector);
        void InitializeModels();
        ExClasses.IUsers InitializeUser();
        ExClasses.IUsersExtendedModel InitializeExtendedUser();
        List<ExClasses.IModelsInfo> GetData(DateTime bd, DateTime ed);
        ExClasses.IModelsInfo SaveAndZip(List<ExClasses.IModelsInfo> lstModelsInfo, string savePath,
            string description = "Без описания", object uiControl = null);

        Tuple<ExClasses.IBackupInfo, List<ExClasses.IModelsInfo>> OpenAndUnzip(string zipPath, object uiControl = null);
        string Migrate(string extractedPath, string metadata);
        Tuple<List<ExClasses.IUsersExtendedModel>, List<ExClasses.IUsers>> GetTupleOfUsers(ExClasses.IModelsInfo usersModelInfo);

        List<ImportReportInfo> InsertJson(List<ExClasses.IUsersExtendedModel> exUsers, List<ExClasses.IUsers> users,
           List<ExClasses.IModelsInfo> modelsInfo,
           bool rewrite);
        bool BanAddNewUser();
        /// <summary>
        /// Returns a bool and also hands back text through msg; the contract does not say what msg
        /// holds when the result is true.
        /// </summary>
        bool ValidateDB(out string msg);
    }
}
