/*
 * Owner-bound request naming a file by its Guid.
 */
using System;

namespace Cloud.Dto.v1
{
    public class FileRequest: BaseOwnerRequest
    {
        public Guid Id { get; set; }
    }
}
