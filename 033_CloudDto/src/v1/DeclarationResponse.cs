/*
 * Returns a declaration model together with its version number.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationResponse: BaseResponse
    {
        public DeclarationType Declaration { get; set; }
        public int Version { get; set; }
    }
}
