using Cloud.Dto.v1;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Ответ на запрос заголовка декларации; Header = null - в облаке её нет.
    /// </summary>
    public class CloudDeclarationHeaderResponse : BaseResponse
    {
        public CloudDeclarationHeader Header { get; set; }
    }
}
