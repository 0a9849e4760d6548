/*
 * Returns the Guid of the saved file.
 */
using System;

namespace Cloud.SDK.Responses
{
    public class FileSaveResponse : BaseResponse
    {
        public Guid Id { get; set; }
    }
}
