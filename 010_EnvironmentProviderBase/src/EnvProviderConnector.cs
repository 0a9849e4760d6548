using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using Isdoc_lib;
using static Isdoc_lib.ExClasses;

namespace EnvironmentProvider.Base
{
    /// <summary>
    /// The environment the export/import library works in: the program folder, its default.udl and
    /// the connection the launcher passes (which wins over the .udl).
    /// </summary>
    public class EnvProviderConnector : IEnvProviderConnector
    {
        /// <summary>
        /// The program's id in a backup; the library takes the program with this id.
        /// </summary>
        public const string ProgId = "1";

        /// <summary>
        /// The backup format the library writes; it refuses files below it.
        /// </summary>
        public const int FileVersion = 2;

        private readonly string programDir;
        private readonly string connectionString;

        public EnvProviderConnector(string programDir, string connectionString)
        {
            this.programDir = programDir;
            this.connectionString = connectionString;
        }

        public List<IBackupInfo> LstBackupInfo { get; set; }
        public IBackupInfo BackupInfo { get; set; }

        public IBackupInfo InitializeBackupInfo() => new BackupInfo();

        public IEnvProviderConnector GetEnvProviderCoreClass() => this;

        /// <summary>
        /// The one program of this folder: its launcher's name and version, and its database (whose
        /// versions BackupInfo reads when first asked).
        /// </summary>
        public List<IBackupInfo> GetClientMode()
        {
            string udl = Path.Combine(programDir, "default.udl");
            string launcher = Path.Combine(programDir, DSectorUtils.ProcessName + ".exe");
            BackupInfo info = new BackupInfo
            {
                FileVersion = FileVersion,
                ProgId = ProgId,
                ProgramName = DSectorUtils.ProcessName,
                ProgramDir = programDir,
                IsUdlExist = File.Exists(udl),
                ProgramVersion = (File.Exists(launcher)
                    ? AssemblyName.GetAssemblyName(launcher)
                    : typeof(EnvProviderConnector).Assembly.GetName()).Version.ToString()
            };
            info.SetProgramConnectionString = string.IsNullOrEmpty(connectionString) && info.IsUdlExist
                ? Udl.GetConnectionString(udl)
                : connectionString;
            if (string.IsNullOrEmpty(info.ProgramConnectionString))
            {
                throw new Exception("Не задано подключение к базе: нет ни параметра /Connection=, ни файла " + udl);
            }

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(info.ProgramConnectionString);
            info.DatabaseName = builder.InitialCatalog;
            builder.Remove("Initial Catalog");
            info.ServerConnectionString = builder.ConnectionString;

            return new List<IBackupInfo> { info };
        }
    }
}
