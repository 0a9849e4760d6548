/*
 * Response adding a version number and a partial-save flag to the base status fields.
 */
using System;

namespace Cloud.Dto.v1
{
    public class AllowPartialSaveDocumentResponse: BaseResponse
    {
        public int Version { get; set; }
        public bool AllowPartialSave { get; set; }
    }
}
