/*
 * Downloads declarations from the cloud in parallel and hands them to one consumer through a
 * bounded queue. Start launches a background task that creates a fetch for every reference. Each
 * fetch waits on a semaphore, so no more fetches run at once than the configured parallelism. Each
 * result, declaration or exception, is wrapped in a FetchedDeclaration and added to the queue,
 * which blocks producers while it is full. When all fetches have finished, the queue is marked
 * complete so the consumer's enumeration ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using Cloud.Dto.v1;
using Unity;


namespace G47DiffRunner
{
    /// <summary>
    /// Итог сетевой стадии для одной декларации: либо декларация, либо ошибка.
    /// Ошибка буферизуется, чтобы сетевой поток запроса освобождался сразу, а не ждал расчета — расчет синхронный.
    /// </summary>
    sealed class FetchedDeclaration
    {
        public DeclarationRef Reference;
        public DeclarationType Declaration;
        /// <summary>
        /// FetchOneAsync sets exactly one of Declaration and Error; consumers check Error first.
        /// </summary>
        public Exception Error;
    }

    /// <summary>
    /// Конвейер загрузки: семафором ограничивается ОДНА стадия (загрузка), очередь ограничивает память и закрывается
    /// по завершении всех запросов. Запросы идут через <see cref="LegacyCloudV1Client"/> с токеном из Login.
    /// </summary>
    sealed class CloudDeclarationFetcher
    {
        readonly LegacyCloudV1Client _client;
        /// <summary>
        /// Bounds both the number of concurrent downloads and the queue capacity.
        /// </summary>
        readonly int _parallelism;

        public CloudDeclarationFetcher(int parallelism)
        {
            var tokenProvider = Bootstrap.Container.Resolve<IAccessTokenProviderService>();
            _client = new LegacyCloudV1Client(tokenProvider);
            _parallelism = parallelism;
        }

        /// <summary>Принудительно запрашивает токен к CloudAPI и возвращает его срок.</summary>
        public DateTime? WarmUpAccessToken()
        {
            var token = Bootstrap.Container.Resolve<IAccessTokenProviderService>()
                .GetCloudAccessToken(false).GetAwaiter().GetResult();
            if (string.IsNullOrWhiteSpace(token))
                throw new InvalidOperationException(
                    "Login не выдал access token к CloudAPI. Проверьте лицензию (профиль, рабочее место, право CLD).");
            // A token that is not a readable JWT yields null instead of an error; DiffRunner logs
            // a warning for that case.
            try { return new JwtSecurityToken(token).ValidTo; }
            catch { return null; }
        }

        public BlockingCollection<FetchedDeclaration> Start(IReadOnlyList<DeclarationRef> references)
        {
            // Capacity is twice the parallelism but at least 2: parallelism 4 allows 8 waiting
            // declarations, while parallelism 0 or 1 gives a bound of 2.
            var queue = new BlockingCollection<FetchedDeclaration>(Math.Max(2, _parallelism * 2));
            // Not awaited: the queue is returned at once so the caller can start consuming while
            // downloads run.
            Task.Run(async () =>
            {
                try
                {
                    // All fetch tasks are created up front; the semaphore, not the Select, limits
                    // how many run at once.
                    using (var gate = new SemaphoreSlim(_parallelism))
                        await Task.WhenAll(references.Select(reference => FetchOneAsync(reference, gate, queue))
                            .ToList()).ConfigureAwait(false);
                }
                finally
                {
                    // In finally so that CompleteAdding runs even if WhenAll throws; otherwise the
                    // consumer's GetConsumingEnumerable would wait forever.
                    queue.CompleteAdding();
                }
            });
            return queue;
        }

        async Task FetchOneAsync(DeclarationRef reference, SemaphoreSlim gate, BlockingCollection<FetchedDeclaration> queue)
        {
            // The slot is taken before the try, so the Release in finally always matches a
            // successful wait.
            await gate.WaitAsync().ConfigureAwait(false);
            try
            {
                // A missing version becomes an error for this item only; other declarations are
                // still fetched.
                if (reference.Version == null)
                    throw new InvalidOperationException(
                        "Не известна версия ДТ. CloudAPI не умеет отдавать последнюю версию (при version = null " +
                        "падает в NullReferenceException), а запрос заголовка требует пользовательский токен, " +
                        "которого у инструмента нет. Добавьте версию: вторую колонку в --decl-query либо " +
                        "«guid;версия» в --ids.");
                var declaration = await _client.GetDeclarationAsync(reference.Id, reference.Version.Value).ConfigureAwait(false);
                // Add blocks while the queue is full and keeps the semaphore slot meanwhile, so a
                // slow consumer also slows the downloads.
                queue.Add(new FetchedDeclaration { Reference = reference, Declaration = declaration });
            }
            catch (Exception ex)
            {
                queue.Add(new FetchedDeclaration { Reference = reference, Error = ex });
            }
            finally
            {
                gate.Release();
            }
        }
    }
}
