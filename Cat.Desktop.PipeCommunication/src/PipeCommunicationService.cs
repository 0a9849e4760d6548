/*
 * Two-way messaging with another program over named pipes, one JSON line per message. Initialize
 * registers handlers and starts a single background Listen loop, which accepts a connection on
 * ListenPipeName, reads lines and passes each to Dispatch. Dispatch routes responses to waiting
 * requests through Pending and everything else to the handlers. Sending uses one shared client
 * stream on SendPipeName, reconnected on demand and serialized by SendLock. SendAndWaitForResponse
 * joins the two sides by correlation id and a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cat.Desktop.SDK;

namespace Cat.Desktop.PipeCommunication
{
    /// <summary>
    /// Обмен сообщениями с другой программой по именованным каналам: приём — в канале ListenPipeName,
    /// отправка — в канал SendPipeName. Каждое сообщение — одна строка JSON (MessageSerializer).
    /// Ответ на запрос — MessageWrapper с IsResponse и тем же CorrelationId.
    /// </summary>
    public static class PipeCommunicationService
    {
        /// <summary>
        /// Guards handler registration and the starting and stopping of the listening loop.
        /// </summary>
        private static readonly object Sync = new object();
        /// <summary>
        /// Allows one writer at a time, so lines from concurrent sends never interleave and the
        /// shared client isn't replaced mid-write.
        /// </summary>
        private static readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Requests awaiting a reply, keyed by correlation id. SendAndWaitForResponse adds entries,
        /// and Dispatch completes them from the listening loop.
        /// </summary>
        private static readonly ConcurrentDictionary<string, TaskCompletionSource<BaseMessage>> Pending =
            new ConcurrentDictionary<string, TaskCompletionSource<BaseMessage>>();

        private static Action<MessageWrapper> _onMessage;
        private static Action _onDisconnected;
        /// <summary>
        /// Non-null while the listening loop runs; Initialize starts a loop only when it is null.
        /// </summary>
        private static CancellationTokenSource _listening;
        /// <summary>
        /// Shared outgoing connection and its writer, created lazily by Send and cleared by
        /// CloseClient.
        /// </summary>
        private static NamedPipeClientStream _client;
        private static StreamWriter _writer;

        public static string ListenPipeName { get; set; } = PipeNames.ToSTS;

        public static string SendPipeName { get; set; } = PipeNames.ToGTM;

        /// <summary>
        /// Сколько ждать подключения к другой программе; нет её — сообщение не отправляется.
        /// </summary>
        public static int ConnectTimeoutMilliseconds { get; set; } = 500;

        /// <summary>
        /// Сколько ждать ответа; не дождались — ответ null.
        /// </summary>
        public static int ResponseTimeoutMilliseconds { get; set; } = 3000;

        public static void Initialize(Action<MessageWrapper> onMessage, Action onDisconnected)
        {
            lock (Sync)
            {
                // Removing before adding keeps a repeated Initialize with the same delegate from
                // subscribing it twice.
                _onMessage -= onMessage;
                _onMessage += onMessage;
                _onDisconnected -= onDisconnected;
                _onDisconnected += onDisconnected;
                if (_listening == null)
                {
                    _listening = new CancellationTokenSource();
                    // The token is captured before Task.Run so the loop keeps it even after Stop
                    // sets the field to null.
                    CancellationToken token = _listening.Token;
                    Task.Run(() => Listen(token));
                }
            }
        }

        /// <summary>
        /// Отписывает обработчики; без обработчиков приём прекращается.
        /// </summary>
        public static void Stop(Action<MessageWrapper> onMessage, Action onDisconnected)
        {
            lock (Sync)
            {
                _onMessage -= onMessage;
                _onDisconnected -= onDisconnected;
                // The loop is cancelled only when no message handler remains; disconnect handlers
                // alone don't keep it running. Closing the client also drops the outgoing
                // connection.
                if (_onMessage == null && _listening != null)
                {
                    _listening.Cancel();
                    _listening = null;
                    CloseClient();
                }
            }
        }

        /// <summary>
        /// Отправляет сообщение (не MessageWrapper оборачивается); false — другой программы нет.
        /// </summary>
        public static async Task<bool> Send(BaseMessage message)
        {
            // Plain messages are wrapped without a correlation id. Serialization happens before
            // the lock is taken.
            MessageWrapper wrapper = message as MessageWrapper ?? new MessageWrapper { Message = message };
            string line = MessageSerializer.Serialize(wrapper);
            await SendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // Two attempts: if the cached connection is broken, the first failure closes it
                // and the second attempt reconnects. If the second attempt also fails, the method
                // returns false.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    try
                    {
                        if (_client == null || !_client.IsConnected)
                        {
                            CloseClient();
                            NamedPipeClientStream client = new NamedPipeClientStream(".", SendPipeName, PipeDirection.Out, PipeOptions.Asynchronous);
                            // Blocks for up to ConnectTimeoutMilliseconds (500 ms by default) and
                            // throws TimeoutException when nobody listens. The catch turns that
                            // into a retry or a false result.
                            client.Connect(ConnectTimeoutMilliseconds);
                            _client = client;
                            // AutoFlush sends every line at once, and the BOM-less UTF-8 encoding
                            // puts no byte-order mark before the first JSON line.
                            _writer = new StreamWriter(client, new UTF8Encoding(false)) { AutoFlush = true };
                        }
                        await _writer.WriteLineAsync(line).ConfigureAwait(false);
                        return true;
                    }
                    catch (Exception ex) when (ex is IOException || ex is TimeoutException || ex is ObjectDisposedException)
                    {
                        // Drops the broken connection so the next attempt reconnects. Exception
                        // types not listed reach the caller, after the lock is released.
                        CloseClient();
                    }
                }
                return false;
            }
            finally
            {
                SendLock.Release();
            }
        }

        /// <summary>
        /// Отправляет запрос и ждёт ответ того же типа; null — нет другой программы, ответа или
        /// ответ другого типа.
        /// </summary>
        public static async Task<T> SendAndWaitForResponse<T>(BaseMessage request) where T : BaseMessage
        {
            string correlationId = Guid.NewGuid().ToString("N");
            // RunContinuationsAsynchronously stops the awaiting code from running inside
            // TrySetResult on the listener thread, which would stall reading.
            TaskCompletionSource<BaseMessage> response = new TaskCompletionSource<BaseMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Registered before sending, so a fast reply cannot arrive before its entry exists.
            Pending[correlationId] = response;
            try
            {
                if (!await Send(new MessageWrapper { CorrelationId = correlationId, Message = request }).ConfigureAwait(false))
                {
                    return null;
                }
                // With the default 3000 ms, a reply after three seconds is ignored. A reply of
                // another type also yields null through the as cast.
                Task done = await Task.WhenAny(response.Task, Task.Delay(ResponseTimeoutMilliseconds)).ConfigureAwait(false);
                return done == response.Task ? response.Task.Result as T : null;
            }
            finally
            {
                // Always removed, so a late reply finds no entry and goes to the message handlers
                // instead.
                Pending.TryRemove(correlationId, out _);
            }
        }

        private static async Task Listen(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Each pass of the loop serves one connection: it waits, reads lines until the
                    // other end closes, then disposes the server and creates a new one.
                    using (NamedPipeServerStream server = new NamedPipeServerStream(ListenPipeName, PipeDirection.In,
                        NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        // Cancelling the token throws OperationCanceledException here, which ends
                        // the loop.
                        await server.WaitForConnectionAsync(token).ConfigureAwait(false);
                        using (StreamReader reader = new StreamReader(server, Encoding.UTF8))
                        {
                            string line;
                            // ReadLineAsync returns null when the writer closes. It takes no
                            // token, so cancellation is noticed only after the next line or after
                            // the disconnect.
                            while (!token.IsCancellationRequested && (line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
                            {
                                Dispatch(line);
                            }
                        }
                    }
                    // The other program closed its end.
                    if (!token.IsCancellationRequested)
                    {
                        _onDisconnected?.Invoke();
                    }
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (IOException)
                {
                    // A broken pipe is reported as a disconnect, and the loop then waits for a new
                    // connection.
                    if (!token.IsCancellationRequested)
                    {
                        _onDisconnected?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Ответ передаётся ожидающему запросу, остальное — обработчикам; строка, которая не
        /// является сообщением, пропускается.
        /// </summary>
        private static void Dispatch(string line)
        {
            MessageWrapper wrapper;
            try
            {
                wrapper = MessageSerializer.Deserialize(line) as MessageWrapper;
            }
            catch (Exception)
            {
                return;
            }
            if (wrapper == null)
            {
                return;
            }
            // A response is matched only while its request is still pending. An unmatched or
            // timed-out response falls through to the handlers like any other message.
            if (wrapper.IsResponse && wrapper.CorrelationId != null && Pending.TryGetValue(wrapper.CorrelationId, out TaskCompletionSource<BaseMessage> response))
            {
                response.TrySetResult(wrapper.Message);
                return;
            }
            // Handlers run on the listening loop, so a slow handler delays reading of the
            // following lines.
            _onMessage?.Invoke(wrapper);
        }

        private static void CloseClient()
        {
            try
            {
                // The writer is disposed first because it flushes into the client stream. An
                // IOException while closing a broken pipe is ignored, so the fields are still
                // reset.
                _writer?.Dispose();
                _client?.Dispose();
            }
            catch (IOException)
            {
            }
            _writer = null;
            _client = null;
        }
    }
}
