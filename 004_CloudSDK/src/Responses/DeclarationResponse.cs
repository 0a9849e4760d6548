/*
 * Returns a declaration together with its version number.
 */
using Cloud.SDK.Models.Declaration;

namespace Cloud.SDK.Responses
{
    public class DeclarationResponse : BaseResponse
    {
        public DeclarationType Declaration { get; set; }
        public int Version { get; set; }
    }
}
