#region

using System.ServiceModel;

#endregion

namespace CommonLib.TorlaTor
{
    [ServiceContract]
    public interface
        IRestorePoint //Serves to transfer data to the server from client machines and perform client restorepoint redo.
    {
        /// <summary>
        /// Sets the backup directory to the specified path.
        /// </summary>
        /// <param name="directory">The path of the directory to use for storing backup files.</param>
        [OperationContract]
        void SetBackupDirectory(string directory);

        /// <summary>
        /// Gets the current backup directory path.
        /// </summary>
        /// <returns>The path of the directory where backups are stored.</returns>
        [OperationContract]
        string GetBackupDirectory();

        [OperationContract]
        bool FileExists(string filePath);

        [OperationContract]
        void DeleteFile(string filePath);

        [OperationContract]
        int GetPeriod();
        
        [OperationContract]
        bool RemoteRestore();
        
        /// <summary>
        /// OpenFile and CreateFile return the integer id that GetBuffer, SetBuffer, GetEOF,
        /// GetFileSize and CloseFile take. Each opened or created file should end with CloseFile.
        /// </summary>
        [OperationContract]
        int OpenFile(string filePath);
        
        [OperationContract]
        int CreateFile(string filePath);
        
        /// <summary>
        /// Data moves as one byte array per call, and GetEOF reports when reading has finished.
        /// </summary>
        [OperationContract]
        byte[] GetBuffer(int fileId);

        [OperationContract]
        void SetBuffer(int fileId, byte[] buffer);
        
        [OperationContract]
        bool GetEOF(int fileId);
        
        [OperationContract]
        long GetFileSize(int fileId);

        [OperationContract]
        void CloseFile(int fileId);
    }
}
