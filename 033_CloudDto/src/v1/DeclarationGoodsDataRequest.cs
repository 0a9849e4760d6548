/*
 * Selects one goods entry by index; Version is nullable and may be left unset.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationGoodsDataRequest
    {
        public Guid DeclarationId { get; set; }
        public int GoodsIndex { get; set; }
        public int? Version { get; set; }
    }
}
