/*
 * Groups the contracts shared by model, backup and user handling, nested inside ExClasses,
 * together with Filter, the only type here with code. IModelProvider returns IModelsInfo objects
 * from GetSqlData and GetJsonData, serializes and deserializes them, keeps counters in
 * string-keyed dictionaries and holds a Filter. Each IModelsInfo points back to a provider through
 * ModelAccess. IBackupInfo carries environment values and an XML description, and
 * GenerateXmlFromObj and GenerateObjFromXml move it to and from a string. The user interfaces
 * describe plain and extended user records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Isdoc_lib
{
    public class ExClasses
    {
            public class Filter
            {
                /// <summary>
                /// All three properties start non-null, so callers can add Guids or columns without
                /// null checks; List begins as a bare object that any value may replace.
                /// </summary>
                public Filter()
                {
                    IdGuids = new List<Guid>();
                    List = new object();
                    Columns = new List<Column>();
                }

                public List<Guid> IdGuids { get; set; }
                public object List { get; set; }
                public List<Column> Columns { get; set; }

                public class Column
                {
                    public string FieldName { get; set; }
                    public string Binding { get; set; }
                }
            }

        public interface IBackupInfo
        {
            #region Environment properties

            int FileVersion { get; set; }
            string ProgramDir { get; set; }
            string ProgId { get; set; }
            string ProgramName { get; set; }
            bool IsUdlExist { get; set; }
            string DatabaseName { get; set; }
            string ServerConnectionString { get; set; }
            string ProgramConnectionString { get; set; }
            /// <summary>
            /// Set-only members stand beside read/write ones with similar names; the interface does
            /// not tie each pair together, so that is left to the implementer.
            /// </summary>
            string SetProgramConnectionString { set; }
            string DatabaseVersion { get; set; }
            string SetDatabaseVersion { set; }
            string ProgramVersion { get; set; }
            string SetProgramVersion { set; }
            string SqlServerVersion { get; set; }
            string SetSqlServerVersion { set; }
            string ThisBackupPath { get; set; }

            #endregion

            #region XML description

            string XmlDescription { get; set; }
            string XmlBackupType { get; set; }
            string XmlSbuCenterVersion { get; set; }
            string XmlDbSchemeVersion { get; set; }
            string XmlCompabilityInfo { get; set; }
            string XmlGenerationDate { get; set; }
            string GenerateXmlFromObj(string description, string backupType);
            void GenerateObjFromXml(string xmlString);

            #endregion
        }

        public interface IModelProvider
        {
            IModelsInfo GetSqlData(params object[] parameters);
            /// <summary>
            /// Returns a pair made of a Guid list and a string; savePath may be omitted.
            /// </summary>
            Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath = "");
            IModelsInfo GetJsonData(string jsonFolderPath);
            object[] Deserialize(params object[] parameters);
            int GetModelType();
            void GetExportReport(IModelsInfo modelsInfo);
            string Name { get; }
            string ModelName { get; }
            /// <summary>
            /// The four counter dictionaries map a string key to a number, one each for counted,
            /// inserted, updated and skipped entries.
            /// </summary>
            Dictionary<string, int> DeserializeCount { get; }
            Dictionary<string, int> DeserializeInserted { get; }
            Dictionary<string, int> DeserializeUpdated { get; }
            Dictionary<string, int> DeserializeSkiped { get; }

            Filter Filter { get; set; }

            void InitFilter(object[] parameters);
            void SetFilter(List<object> list, bool ismart);
        }

        public interface IModelsInfo : INotifyPropertyChanged
        {
            int ErrorCount { get; set; }
            int SuccessCount { get; set; }
            int ModelType { get; set; }
            string ModelName { get; set; }
            string HumanName { get; set; }
            int Count { get; set; }
            IModelProvider ModelAccess { get; set; }
            bool IsSelected { get; set; }
            /// <summary>
            /// C# is case-sensitive, so IsSelected and isSelected are two separate members, and an
            /// implementer must supply both.
            /// </summary>
            bool isSelected { get; set; }
            /// <summary>
            /// Redeclares the event already inherited from INotifyPropertyChanged; one public event
            /// in an implementing class satisfies both declarations.
            /// </summary>
            event PropertyChangedEventHandler PropertyChanged;
            void NotifyPropertyChanged(string propertyName = "");
            List<string> Values { get; }
            List<string> FailedEntriesErrorDescriptionList { get; set; }
            
        }

        public interface IProperties
        {
            Guid PropertyId { get; set; }
            Guid UserId { get; set; }
            string Value { get; set; }
            string DataType { get; set; }
        }

        public interface ISelecteble
        {
            bool IsSelected { get; set; }
        }

        public interface IUsers
        {
            string Name { get; set; }
            string Password { get; set; }
            string Parameters { get; set; }
            Guid Id { get; set; }
            string Login { get; set; }
            bool Blocked { get; set; }
            string Version { get; set; }
            int? RoleId { get; set; }
            string Comment { get; set; }
            bool IsRemote { get; set; }
        }

        public interface IUsersAndDocsIds
        {
            Guid UserId { get; set; }
            Guid DocId { get; set; }
        }

        /// <summary>
        /// Has every member of IUsers plus SqlUserName, NewId and DocumentSet, but does not inherit
        /// IUsers, so a value of one type cannot be used as the other.
        /// </summary>
        public interface IUsersExtendedModel
        {
            string Name { get; set; }
            string SqlUserName { get; set; }
            string Password { get; set; }
            string Parameters { get; set; }
            Guid Id { get; set; }
            Guid NewId { get; set; }
            string Login { get; set; }
            bool Blocked { get; set; }
            string Version { get; set; }
            int? RoleId { get; set; }
            string Comment { get; set; }
            bool IsRemote { get; set; }
            List<string> DocumentSet { get; set; }
        }
    }
}
