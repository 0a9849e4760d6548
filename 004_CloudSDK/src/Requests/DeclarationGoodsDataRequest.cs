/*
 * Selects one goods entry by index in a declaration, with an optional version.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class DeclarationGoodsDataRequest
    {
        public Guid DeclarationId { get; set; }
        public int GoodsIndex { get; set; }
        public int? Version { get; set; }
    }
}
