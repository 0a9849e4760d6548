using Cloud.Dto.v1;

namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Ответ на запрос версий декларации (с родительской версией и действием каждой).
    /// </summary>
    public class CloudDeclarationVersionsResponse : BaseResponse
    {
        public DeclarationVersionInfo[] Versions { get; set; }
    }
}
