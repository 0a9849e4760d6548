/*
 * Returns a version number and the partial-save flag on top of the base result fields.
 */
namespace Cloud.SDK.Responses
{
    public class AllowPartialSaveDocumentResponse : BaseResponse
    {
        public int Version { get; set; }
        public bool AllowPartialSave { get; set; }
    }
}
