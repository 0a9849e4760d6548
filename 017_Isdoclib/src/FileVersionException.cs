/*
 * Exception that carries an ErrorType code besides its message; the code is Unspecified (-1)
 * unless the thrower passes one.
 */
using System;

namespace Isdoc_lib
{
    public class FileVersionException : Exception
    {
        /// <summary>
        /// No member has the value 0, so default(ErrorType) is not a named value.
        /// </summary>
        public enum ErrorType
        {
            Unspecified = -1,
            IncompatibleVersion = 1,
            OldVersionFormat = 2,
            MigrationFailed = 3
        }

        public ErrorType ErrorCode { get; set; }

        public FileVersionException(string message, ErrorType errorCode = ErrorType.Unspecified) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
