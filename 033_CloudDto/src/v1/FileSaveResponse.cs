/*
 * Returns the saved file's Guid and version, with its length as a long.
 */
using System;

namespace Cloud.Dto.v1
{
    public class FileSaveResponse: BaseResponse
    {
        public Guid Id { get; set; }
        public int Version { get; set; }
        public long Length { get; set; }
    }
}
