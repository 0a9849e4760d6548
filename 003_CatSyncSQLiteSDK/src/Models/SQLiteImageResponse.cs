/*
 * The result of an image request. IsSucceed depends only on State being Ok, not on ErrorMessage,
 * and the other states name the kind of failure.
 */
using System;

namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteImageResponse
    {
        public int Version { get; set; }
        public string FilePath { get; set; }
        public ResponseState State { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsSucceed => this.State == ResponseState.Ok;

        public enum ResponseState
        {
            Ok,
            NoInternetAccess,
            LowDiskSpace,
            UnexpectedError
        }
    }
}
