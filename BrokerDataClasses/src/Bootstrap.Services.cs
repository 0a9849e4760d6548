/*
 * Adds the document-cloud services to the Unity container that Bootstrap.CreateRoot builds, before
 * the container is returned.
 */
using BrokerDataClasses.DeclarationSyncAudit;
using BrokerDataClasses.DocCloud.Services;
using BrokerDataClasses.DocSync;
using Unity;

namespace BrokerDataClasses
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Службы облака документов: облако деклараций, пакеты отправки, заголовки синхронизации (признаки - в таблице GTD), журнал.
        /// </summary>
        private static void RegisterCloudServices(IUnityContainer container)
        {
            // RegisterType with no lifetime manager gives a new instance on every Resolve. All
            // five mappings here are transient, unlike the singleton settings-profile sync.
            container.RegisterType<IDeclarationSyncHeaderStore, SqlDeclarationSyncHeaderStore>();
            container.RegisterType<ICloudService, CloudService>();
            container.RegisterType<IShareService, CloudShareService>();
            container.RegisterType<IDeclarationHeaderSyncService, DeclarationHeaderSyncService>();
            container.RegisterType<IDeclarationAuditService, DeclarationAuditService>();
        }
    }
}
