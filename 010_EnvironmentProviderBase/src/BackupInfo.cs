/*
 * Describes one backup: the program's identity, database name and connection strings, the two
 * versions, and the description fields a backup carries. GenerateXmlFromObj stamps the
 * description, type and current time, then writes a fixed list of elements into an XML string.
 * GenerateObjFromXml reads the same element names back. The two version getters query the
 * program's database once through ReadVersions. They share the versionsKnown flag with their
 * setters, so setting a version or reading a backup's XML prevents that query.
 */
using System;
using System.Data.SqlClient;
using System.Xml.Linq;
using static Isdoc_lib.ExClasses;

namespace EnvironmentProvider.Base
{
    /// <summary>
    /// What a backup tells of the program that made it; the zip's comment carries it as XML
    /// (GenerateXmlFromObj), without the connection strings and folders of the machine.
    /// </summary>
    public class BackupInfo : IBackupInfo
    {
        private string databaseVersion;
        private string sqlServerVersion;
        /// <summary>
        /// Becomes true once a version is set or a read has been tried. After that ReadVersions
        /// never queries again, even if the read failed.
        /// </summary>
        private bool versionsKnown;

        public int FileVersion { get; set; }
        public string ProgramDir { get; set; }
        public string ProgId { get; set; }
        public string ProgramName { get; set; }
        public bool IsUdlExist { get; set; }
        public string DatabaseName { get; set; }
        public string ServerConnectionString { get; set; }
        public string ProgramConnectionString { get; set; }
        /// <summary>
        /// Write-only alias of ProgramConnectionString.
        /// </summary>
        public string SetProgramConnectionString { set { ProgramConnectionString = value; } }
        /// <summary>
        /// Read from the program's database when first asked (at export, by GenerateXmlFromObj), unless
        /// set or read from a backup; empty when the database can't be reached.
        /// </summary>
        public string DatabaseVersion
        {
            get { ReadVersions(); return databaseVersion; }
            // Setting one version also marks the other as known. The other is then never read from
            // the database and stays null until it is set.
            set { databaseVersion = value; versionsKnown = true; }
        }
        public string SetDatabaseVersion { set { DatabaseVersion = value; } }
        public string ProgramVersion { get; set; }
        public string SetProgramVersion { set { ProgramVersion = value; } }
        public string SqlServerVersion
        {
            get { ReadVersions(); return sqlServerVersion; }
            set { sqlServerVersion = value; versionsKnown = true; }
        }
        public string SetSqlServerVersion { set { SqlServerVersion = value; } }
        public string ThisBackupPath { get; set; }

        public string XmlDescription { get; set; }
        public string XmlBackupType { get; set; }
        public string XmlSbuCenterVersion { get; set; }
        public string XmlDbSchemeVersion { get; set; }
        public string XmlCompabilityInfo { get; set; }
        /// <summary>
        /// "yyyy-MM-dd HH-mm-ss": the date in the first ten characters, the time from the twelfth, as
        /// ThumbFullControlIe reads it.
        /// </summary>
        public string XmlGenerationDate { get; set; }

        public string GenerateXmlFromObj(string description, string backupType)
        {
            XmlDescription = description;
            XmlBackupType = backupType;
            // The local time, with hyphens between hours, minutes and seconds.
            XmlGenerationDate = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
            // Reading DatabaseVersion and SqlServerVersion here can open a database connection. A
            // null value becomes an empty element, which reads back as an empty string.
            return new XElement("BackupInfo",
                new XElement("FileVersion", FileVersion),
                new XElement("ProgId", ProgId),
                new XElement("ProgramName", ProgramName),
                new XElement("ProgramVersion", ProgramVersion),
                new XElement("DatabaseName", DatabaseName),
                new XElement("DatabaseVersion", DatabaseVersion),
                new XElement("SqlServerVersion", SqlServerVersion),
                new XElement("Description", XmlDescription),
                new XElement("BackupType", XmlBackupType),
                new XElement("SbuCenterVersion", XmlSbuCenterVersion),
                new XElement("DbSchemeVersion", XmlDbSchemeVersion),
                new XElement("CompabilityInfo", XmlCompabilityInfo),
                new XElement("GenerationDate", XmlGenerationDate)).ToString();
        }

        public void GenerateObjFromXml(string xmlString)
        {
            XElement xml = XElement.Parse(xmlString);
            // A missing element gives 0. An element with non-numeric text makes the int conversion
            // throw.
            FileVersion = (int?)xml.Element("FileVersion") ?? 0;
            ProgId = (string)xml.Element("ProgId");
            ProgramName = (string)xml.Element("ProgramName");
            ProgramVersion = (string)xml.Element("ProgramVersion");
            DatabaseName = (string)xml.Element("DatabaseName");
            // Goes through the setter, so an imported backup never triggers a database query. A
            // missing element sets null.
            DatabaseVersion = (string)xml.Element("DatabaseVersion");
            SqlServerVersion = (string)xml.Element("SqlServerVersion");
            XmlDescription = (string)xml.Element("Description");
            XmlBackupType = (string)xml.Element("BackupType");
            XmlSbuCenterVersion = (string)xml.Element("SbuCenterVersion");
            XmlDbSchemeVersion = (string)xml.Element("DbSchemeVersion");
            XmlCompabilityInfo = (string)xml.Element("CompabilityInfo");
            XmlGenerationDate = (string)xml.Element("GenerationDate");
        }

        private void ReadVersions()
        {
            if (versionsKnown)
                return;
            // Set before the query, so a failing database is tried only once.
            versionsKnown = true;
            databaseVersion = sqlServerVersion = "";
            // Without a connection string both versions stay empty.
            if (string.IsNullOrEmpty(ProgramConnectionString))
                return;
            try
            {
                using (SqlConnection connection = new SqlConnection(ProgramConnectionString))
                {
                    connection.Open();
                    sqlServerVersion = connection.ServerVersion;
                    // ExecuteScalar returns the first column of the first row. When there is no
                    // row or the value is DBNull, Convert.ToString yields an empty string.
                    using (SqlCommand command = new SqlCommand("SELECT [Value] FROM [DB_PROPERTY] WHERE [Name] = @name", connection))
                    {
                        command.Parameters.AddWithValue("@name", "DBVersion");
                        // If the query throws, sqlServerVersion keeps the value already read while
                        // databaseVersion stays empty.
                        databaseVersion = Convert.ToString(command.ExecuteScalar());
                    }
                }
            }
            catch (Exception)
            {
                // The versions only describe the backup; the library's own calls report the fault.
            }
        }
    }
}
