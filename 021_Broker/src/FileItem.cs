/*
 * File entry for a list, holding the file, its size text and a deletion flag. It also serves as
 * its own equality comparer, matching items by full path.
 */
using System.Collections.Generic;
using System.IO;

namespace Broker
{
    public class FileItem : IEqualityComparer<FileItem>
    {
        public readonly byte type;
        private bool _canDelete = true;

        public FileItem(byte type = 0)
        {
            this.type = type;
        }

        public bool IsMainDocPdf { get; set; }

        public string FileName { get; set; }
        public FileInfo FileInfo { get; set; }

        /// <summary>
        /// Length is divided by 1024 in integer arithmetic, so 1500 bytes shows as 1. Without a
        /// FileInfo the number part is empty.
        /// </summary>
        public string Size => $" размер - {FileInfo?.Length / 1024:### ##0.### 'KB'}";

        public int ID { get; set; }

        public bool CanDelete
        {
            get
            {
                return _canDelete;
            }
            set
            {
                this._canDelete = value;
            }
        }

        public bool Equals(FileItem x, FileItem y)
        {
            // Null items and items without a FileInfo compare as an empty path, so any two such
            // items are equal.
            return (x?.FileInfo?.FullName ?? "") == (y?.FileInfo?.FullName ?? "");
        }

        public int GetHashCode(FileItem obj)
        {
            if (FileInfo?.Exists == true)
            {
                return FileInfo.GetHashCode();
            }
            else
            {
                return -1;
            }
        }
    }
}
