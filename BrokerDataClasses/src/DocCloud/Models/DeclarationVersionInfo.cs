using System;

namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Версия декларации в облаке: от какой версии она ответвлена (ParentVersion) и каким действием сохранена.
    /// </summary>
    public class DeclarationVersionInfo
    {
        public int Version { get; set; }

        public int? ParentVersion { get; set; }

        public DeclarationSaveAction Action { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
