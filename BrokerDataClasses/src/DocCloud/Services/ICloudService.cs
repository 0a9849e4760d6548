using System;
using System.Threading.Tasks;

namespace BrokerDataClasses.DocCloud.Services
{
    /// <summary>
    /// Облако документов (декларации пользователя Портала).
    /// </summary>
    public partial interface ICloudService
    {
        /// <summary>
        /// Снимает пометку удаления с декларации в облаке.
        /// </summary>
        Task RecoverDeclaration(Guid declarationId);

        /// <summary>
        /// Помечает декларацию в облаке удаленной.
        /// </summary>
        Task DeleteDeclaration(Guid declarationId);
    }
}
