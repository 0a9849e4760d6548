/*
 * File metadata: a Guid id, file name, content type and a long Length.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationFileModel
    {
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public long Length { get; set; }
    }
}
