/*
 * Builds one sync-journal event for a declaration. A factory captures the source, the event time
 * and the starting state; one of the result setters fills ToState; SaveWrapped hands the aggregate
 * to a supplied save delegate. Each result setter overwrites the previous one, so the last call
 * before saving wins. HasResult reports whether a result was set, and IsSaved whether saving was
 * attempted.
 */
using System;
using System.Threading.Tasks;
using BrokerDataClasses.DeclarationSyncAudit.Enums;
using BrokerDataClasses.DeclarationSyncAudit.Models;
using BrokerDataClasses.DocSync;
using Core;

namespace BrokerDataClasses.DeclarationSyncAudit
{
    /// <summary>
    /// Собирает одно событие журнала синхронизации: состояние до (заголовок при начале) и итог; сохраняется один раз.
    /// </summary>
    public class DeclarationAuditModelBuilder
    {
        private readonly DeclarationAuditAggregateModel model;
        private bool saved;

        private DeclarationAuditModelBuilder(DeclarationAuditSource source, Guid declarationId, DeclarationAuditStateModel fromState)
        {
            // EventDate is taken here, so the event time is when the builder was created, not when
            // the result is set or saved.
            model = new DeclarationAuditAggregateModel
            {
                Audit = new DeclarationAuditModel { EventDate = DateTime.Now, Source = source, DeclarationId = declarationId },
                FromState = fromState
            };
        }

        public static DeclarationAuditModelBuilder ForSource(DeclarationAuditSource source, DeclarationSyncHeader header)
        {
            // The starting state copies the header's sync fields and has no description.
            return new DeclarationAuditModelBuilder(source, header.Id, FromHeader(header, DeclarationAuditStateType.SyncHeader, null));
        }

        /// <summary>
        /// Событие для локальной копии, появившейся при разрешении конфликта с облачной декларацией cloudNumId.
        /// </summary>
        public static DeclarationAuditModelBuilder ForConflictResult(DeclarationAuditSource source, Guid localId, string cloudNumId)
        {
            // A conflict copy has no header to start from, so its starting state is a plain Ok
            // with a text naming the cloud declaration.
            return new DeclarationAuditModelBuilder(source, localId, new DeclarationAuditStateModel
            {
                StateType = DeclarationAuditStateType.Ok,
                StateDescription = $"Локальная копия после конфликта с облачной ДТ {cloudNumId}"
            });
        }

        public void SetUpToDateResult() => SetOk("Декларация актуальна");

        public void SetDeletedResult() => SetOk("Декларация удалена в облаке");

        public void SetRecoveredResult() => SetOk("Декларация восстановлена в облаке");

        /// <summary>
        /// Offline and server-error outcomes are recorded as Ok states whose text carries the
        /// reason. Only SetExceptionResult uses the Exception state type.
        /// </summary>
        public void SetCloudOnlyResult() => SetOk("Нет подключения к интернету");

        public void SetServerErrorResult() => SetOk("Ошибка сервера облака");

        public void SetConflictResolvedResult(string localNumId) => SetOk($"Конфликт разрешен, локальные изменения - ДТ {localNumId}");

        public void SetResult(DeclarationSyncHeader header)
        {
            // The end state is a new snapshot of the header's values, read at this call.
            model.ToState = FromHeader(header, DeclarationAuditStateType.SyncHeader, null);
        }

        public void SetExceptionResult(Exception ex)
        {
            // The description is the exception type's short name, followed by its message and
            // stack trace. The stack trace is null for an exception that was never thrown.
            model.ToState = new DeclarationAuditStateModel
            {
                StateType = DeclarationAuditStateType.Exception,
                StateDescription = ex.GetType().Name,
                ExceptionMessage = ex.Message,
                ExceptionStackTrace = ex.StackTrace
            };
        }

        public bool HasResult() => model.ToState != null;

        public bool IsSaved() => saved;

        /// <summary>
        /// Сохраняет событие; ошибка записи журнала только пишется в лог.
        /// </summary>
        public async Task SaveWrapped(Func<DeclarationAuditAggregateModel, Task> save)
        {
            // The flag is set before the save runs, so IsSaved is true even when saving throws. A
            // failed write is only logged, not rethrown, so the calling flow goes on.
            saved = true;
            try
            {
                await save(model);
            }
            catch (Exception ex)
            {
                STS.Info.LoggerFactory.GetLogger().LogException(ex);
            }
        }

        private void SetOk(string description)
        {
            model.ToState = new DeclarationAuditStateModel { StateType = DeclarationAuditStateType.Ok, StateDescription = description };
        }

        private static DeclarationAuditStateModel FromHeader(DeclarationSyncHeader header, DeclarationAuditStateType type, string description)
        {
            return new DeclarationAuditStateModel
            {
                StateType = type,
                StateDescription = description,
                LastSyncState = header.ToDeclarationSyncState(),
                DeclarationNumId = header.NumId,
                SyncStatus = header.SyncStatus,
                DocumentCloudVersion = header.DocumentCloudVersion,
                SyncDocumentCloudVersion = header.SyncDocumentCloudVersion,
                IsLocalChangedOnly = header.IsLocalChangedOnly,
                IsCloudOnly = header.IsCloudOnly,
                DateModified = header.DateModified,
                SyncDocumentCloudDateModified = header.SyncDocumentCloudDateModified
            };
        }
    }
}
