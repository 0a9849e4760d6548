/*
 * Identifies a declaration, a user and a BIN to check before assigning an author.
 */
using System;

namespace Cloud.Dto.v1
{
    public class DeclarationCheckForAuthorAssigningRequest
    {
        public Guid DeclarationId { get; set; }
        public Guid UserId { get; set; }
        public string BIN { get; set; }
    }
}
