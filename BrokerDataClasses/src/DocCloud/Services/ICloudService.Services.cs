using System;
using System.Threading.Tasks;
using BrokerDataClasses.DocCloud.Models;

namespace BrokerDataClasses.DocCloud.Services
{
    public partial interface ICloudService
    {
        /// <summary>
        /// Выгружает декларацию новой версией; версия облака записывается в документ и его строку.
        /// </summary>
        Task SaveDeclaration(GTD gtd, DeclarationSaveAction action);

        /// <summary>
        /// Декларация заданной версии из облака.
        /// </summary>
        Task<GTDInfo> LoadDeclaration(Guid declarationId, int actualDocumentCloudVersion);

        /// <summary>
        /// Проверка последней версии декларации в облаке.
        /// </summary>
        Task<ValidationResult[]> Validate(Guid declarationId);

        /// <summary>
        /// Новая версия декларации с содержимым версии versionFrom; возвращает её номер.
        /// </summary>
        Task<int?> BranchFromVersion(Guid declarationId, int versionFrom);

        /// <summary>
        /// Все версии декларации в облаке.
        /// </summary>
        Task<DeclarationVersionInfo[]> GetVersions(Guid declarationId);
    }
}
