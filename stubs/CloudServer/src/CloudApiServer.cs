// Stand-in for the document cloud server (CloudAPI v1 declarations, validator, tickets and file storage of the share API).
// Keeps everything in memory: declarations with their versions, uploaded files and tickets; the check runs the program's FLK (023).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BrokerDataClasses;
using BrokerDataClasses.DocCloud;
using Cloud.Dto.v1;
using Cloud.SDK.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    /// <summary>
    /// HTTP-сервер облака документов на 127.0.0.1: маршруты RoutesHelper (CloudAPI v1) и пакетов отправки, ответы в
    /// конверте {Success, Message, ...}. Ошибки: 400 - неверный запрос или устаревшая версия, 404 - нет документа,
    /// 409 - документ другой организации.
    /// </summary>
    public class CloudApiServer : IDisposable
    {
        private readonly object sync = new object();
        private readonly Dictionary<Guid, StoredDeclaration> declarations = new Dictionary<Guid, StoredDeclaration>();
        private readonly Dictionary<Guid, StoredFile> files = new Dictionary<Guid, StoredFile>();
        private readonly Dictionary<Guid, TicketModel> tickets = new Dictionary<Guid, TicketModel>();
        private HttpListener listener;
        private long rowId;

        public string BaseUrl { get; private set; }

        /// <summary>
        /// Свободный порт на 127.0.0.1.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "CloudServer" }.Start();
        }

        public void Dispose()
        {
            listener?.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            object answer;
            try
            {
                answer = Route(context.Request);
            }
            catch (CloudError error)
            {
                status = error.Status;
                answer = new BaseResponse { Success = false, Message = error.Message };
            }
            catch (Exception ex)
            {
                status = 500;
                answer = new BaseResponse { Success = false, Message = ex.Message };
            }
            try
            {
                context.Response.StatusCode = status;
                if (answer is byte[] bytes)
                {
                    context.Response.ContentType = "application/octet-stream";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
            catch (Exception)
            {
                // клиент закрыл соединение
            }
        }

        private object Route(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string method = request.HttpMethod;
            if (path.StartsWith("/s3/"))
            {
                Guid fileId = Guid.Parse(path.Substring(4));
                return method == "PUT" ? PutFile(fileId, request) : (object)GetFile(fileId);
            }
            switch (method + " " + path)
            {
                case "POST " + RoutesHelper.Declaration.BASE:
                    return Save(Body<DeclarationSaveRequest>(request));
                case "GET " + RoutesHelper.Declaration.BASE:
                    return Load(Guid.Parse(request.QueryString["declarationId"]), int.TryParse(request.QueryString["version"], out int v) ? v : 0);
                case "GET " + RoutesHelper.Declaration.VERSIONS:
                    return Versions(Guid.Parse(request.QueryString["documentId"]));
                case "POST " + RoutesHelper.Declaration.BASE + "/branch":
                    return Branch(Body<DeclarationRequest>(request));
                case "GET " + RoutesHelper.Declaration.BASE + "/header":
                    return Header(Guid.Parse(request.QueryString["id"]));
                case "POST " + RoutesHelper.Declaration.BASE + "/sync":
                    return SyncHeaders(Body<DeclarationSyncRequest>(request));
                case "POST " + RoutesHelper.Declaration.BASE + "/delete":
                    return SetDeleted(Body<DeclarationDeleteRequest>(request).Id, true);
                case "POST " + RoutesHelper.Declaration.BASE + "/recover":
                    return SetDeleted(Body<DeclarationRecoveryRequest>(request).Id, false);
                case "POST " + RoutesHelper.Declaration.BASE + "/checknumber":
                    return CheckNumber(Body<DeclarationCheckNumberRequest>(request));
                case "POST " + RoutesHelper.Validator.EXECUTE:
                    return Validate(Body<ValidationRequest>(request));
                case "POST " + RoutesHelper.Ticket.BASE + "/file/upload":
                    return CreateUpload(Body<TicketFileUploadRequest>(request));
                case "POST " + RoutesHelper.Ticket.BASE + "/file/accept":
                    return AcceptFile(Body<TicketRequest>(request).Id);
                case "POST " + RoutesHelper.Ticket.BASE + "/file/download":
                    return DownloadUrls(Body<TicketFileDownloadUrlsRequest>(request));
                case "POST " + RoutesHelper.Ticket.BASE:
                    return CreateTicket(Body<TicketCreateRequest>(request));
                case "GET " + RoutesHelper.Ticket.BASE:
                    return GetTicket(Guid.Parse(request.QueryString["id"]));
                case "POST " + RoutesHelper.Ticket.SEND_TO_BUH:
                    return SendToBuh(Body<TicketSendToBuhRequest>(request));
                default:
                    throw new CloudError(404, "Нет маршрута " + method + " " + path);
            }
        }

        private object Save(DeclarationSaveRequest request)
        {
            if (request.Declaration == null)
                throw new CloudError(400, "Нет декларации");
            lock (sync)
            {
                Guid id = request.Declaration.Id;
                if (!declarations.TryGetValue(id, out StoredDeclaration stored))
                {
                    stored = new StoredDeclaration { Id = id, OwnerBIN = request.OwnerBIN };
                }
                if (stored.OwnerBIN != null && stored.OwnerBIN != request.OwnerBIN)
                    throw new CloudError(409, $"Декларация {id} принадлежит организации {stored.OwnerBIN}");
                if (stored.IsDeleted)
                    throw new CloudError(400, $"Декларация {id} удалена");
                if (request.VersionFrom != stored.LastVersion)
                    throw new CloudError(400, $"Версия {request.VersionFrom} устарела: в облаке версия {stored.LastVersion}");
                declarations[id] = stored;
                StoredVersion version = stored.Add(JsonConvert.SerializeObject(request.Declaration),
                    stored.LastVersion == 0 ? (int?)null : stored.LastVersion, Reason(request.Action), ++rowId);
                return new DeclarationResponse { Success = true, Declaration = request.Declaration, Version = version.Number };
            }
        }

        private object Load(Guid id, int version)
        {
            lock (sync)
            {
                StoredDeclaration stored = Find(id);
                StoredVersion found = version == 0 ? stored.Versions.Last() : stored.Versions.FirstOrDefault(x => x.Number == version);
                if (found == null)
                    throw new CloudError(404, $"Нет версии {version} декларации {id}");
                return new DeclarationResponse { Success = true, Declaration = found.Declaration(), Version = found.Number };
            }
        }

        private object Versions(Guid id)
        {
            lock (sync)
            {
                StoredDeclaration stored = Find(id);
                return new JObject
                {
                    ["Success"] = true,
                    ["Versions"] = new JArray(stored.Versions.Select(x => new JObject
                    {
                        ["Version"] = x.Number,
                        ["ParentVersion"] = x.Parent,
                        ["Action"] = x.Reason.ToString(),
                        ["CreatedAt"] = x.Created
                    }))
                };
            }
        }

        /// <summary>
        /// Новая последняя версия с содержимым выбранной; её родитель - выбранная версия.
        /// </summary>
        private object Branch(DeclarationRequest request)
        {
            lock (sync)
            {
                StoredDeclaration stored = Find(request.DeclarationId);
                StoredVersion from = stored.Versions.FirstOrDefault(x => x.Number == request.Version)
                    ?? throw new CloudError(404, $"Нет версии {request.Version} декларации {request.DeclarationId}");
                StoredVersion version = stored.Add(from.Json, from.Number, DeclarationSaveAction.VersionRestore, ++rowId);
                return new DeclarationResponse { Success = true, Declaration = version.Declaration(), Version = version.Number };
            }
        }

        private object Header(Guid id)
        {
            lock (sync)
            {
                declarations.TryGetValue(id, out StoredDeclaration stored);
                return new JObject { ["Success"] = true, ["Header"] = stored == null ? null : HeaderOf(stored) };
            }
        }

        private object SyncHeaders(DeclarationSyncRequest request)
        {
            const int portion = 100;
            lock (sync)
            {
                List<StoredDeclaration> owned = declarations.Values.Where(d => request.BIN == null || d.OwnerBIN == request.BIN).ToList();
                List<StoredDeclaration> page = owned.Where(d => d.RowId > request.StartRowId).OrderBy(d => d.RowId).Take(portion).ToList();
                return new JObject
                {
                    ["Success"] = true,
                    ["Headers"] = new JArray(page.Select(HeaderOf)),
                    ["PortionSize"] = portion,
                    ["TotalCount"] = owned.Count(d => d.RowId > request.StartRowId),
                    ["MaxRowId"] = page.Count == 0 ? request.StartRowId : page.Max(d => d.RowId)
                };
            }
        }

        private object SetDeleted(Guid id, bool deleted)
        {
            lock (sync)
            {
                StoredDeclaration stored = Find(id);
                stored.IsDeleted = deleted;
                stored.RowId = ++rowId;
                return new BaseResponse { Success = true };
            }
        }

        /// <summary>
        /// Проверка последней версии декларации правилами ФЛК программы (023, функция ДТ).
        /// </summary>
        private object Validate(ValidationRequest request)
        {
            DeclarationType declaration;
            lock (sync)
            {
                declaration = Find(request.Id).Versions.Last().Declaration();
            }
            GTD gtd = DeclarationCloudMapper.ToGTD(declaration);
            List<FLKResult> results = AppData.FLK.GetFunction(0).Exec(gtd);
            return new JObject
            {
                ["Success"] = true,
                ["Interrupted"] = false,
                ["Result"] = new JArray(results.Select(r => new JObject
                {
                    ["ImportanceLevel"] = (int)(r.Status == FLKStatus.Error || r.Status == FLKStatus.CrashError ? ImportanceLevel.Error
                        : r.Status == FLKStatus.Warning ? ImportanceLevel.Warning : ImportanceLevel.Attention),
                    ["Code"] = r.ErrorType.ToString(),
                    ["Message"] = r.Description,
                    ["GoodsNumber"] = r.GoodyIndex,
                    ["Box"] = (int)r.Box
                }))
            };
        }

        private object CreateUpload(TicketFileUploadRequest request)
        {
            lock (sync)
            {
                var file = new StoredFile { Id = Guid.NewGuid(), Info = request };
                files[file.Id] = file;
                return new TicketFileUploadUrlResponse { Success = true, Id = file.Id, Url = BaseUrl + "/s3/" + file.Id };
            }
        }

        /// <summary>
        /// Загрузка файла: длина и SHA-256 (заголовок x-amz-checksum-sha256 и hex из запроса адреса) должны совпасть.
        /// </summary>
        private object PutFile(Guid id, HttpListenerRequest request)
        {
            byte[] content;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                content = memory.ToArray();
            }
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(content);
            }
            lock (sync)
            {
                StoredFile file = files.TryGetValue(id, out StoredFile f) ? f : throw new CloudError(404, "Нет файла " + id);
                string hex = string.Concat(hash.Select(b => b.ToString("x2")));
                if (content.Length != file.Info.Length || request.Headers["x-amz-checksum-sha256"] != Convert.ToBase64String(hash)
                    || !string.Equals(hex, file.Info.SHA256, StringComparison.OrdinalIgnoreCase))
                    throw new CloudError(400, "Длина или хеш файла не совпадают с заявленными");
                file.Content = content;
                return new BaseResponse { Success = true };
            }
        }

        private byte[] GetFile(Guid id)
        {
            lock (sync)
            {
                return files.TryGetValue(id, out StoredFile file) && file.Content != null ? file.Content : throw new CloudError(404, "Нет файла " + id);
            }
        }

        private object AcceptFile(Guid id)
        {
            lock (sync)
            {
                if (!files.TryGetValue(id, out StoredFile file) || file.Content == null)
                    throw new CloudError(400, "Файл " + id + " не загружен");
                file.Accepted = true;
                return new BaseResponse { Success = true };
            }
        }

        private object DownloadUrls(TicketFileDownloadUrlsRequest request)
        {
            lock (sync)
            {
                return new TicketFileDownloadUrlsResponse
                {
                    Success = true,
                    FileUrls = (request.FileIds ?? new Guid[0]).Select(id => new TicketFileUrl
                    {
                        Id = id,
                        Url = BaseUrl + "/s3/" + id,
                        Exists = files.TryGetValue(id, out StoredFile file) && file.Content != null
                    }).ToArray()
                };
            }
        }

        private object CreateTicket(TicketCreateRequest request)
        {
            lock (sync)
            {
                Guid[] ids = request.FileIds ?? new Guid[0];
                foreach (Guid id in ids)
                {
                    if (!files.TryGetValue(id, out StoredFile file) || !file.Accepted)
                        throw new CloudError(400, "Файл " + id + " не подтвержден");
                }
                var ticket = new TicketModel
                {
                    Id = Guid.NewGuid(),
                    ForSupport = request.ForSupport,
                    Message = request.Message,
                    BIN = request.OwnerBIN,
                    Workplace = request.Workplace,
                    DocumentType = request.DocumentType,
                    DocumentNumber = request.DocumentNumber,
                    DeclarationId = request.DeclarationId,
                    IsRelationDocumentExists = request.IsRelationDocumentExists,
                    Version = request.Version,
                    DateCreated = DateTime.Now,
                    Files = ids.Select(id => new TicketFileModel
                    {
                        Id = id,
                        FileName = files[id].Info.FileName,
                        ContentType = files[id].Info.ContentType,
                        Length = files[id].Content.Length
                    }).ToArray()
                };
                tickets[ticket.Id] = ticket;
                return new TicketCreateResponse { Success = true, Id = ticket.Id };
            }
        }

        private object GetTicket(Guid id)
        {
            lock (sync)
            {
                return new TicketResponse { Success = true, Ticket = tickets.TryGetValue(id, out TicketModel t) ? t : throw new CloudError(404, "Нет тикета " + id) };
            }
        }

        private object SendToBuh(TicketSendToBuhRequest request)
        {
            lock (sync)
            {
                TicketModel ticket = tickets.TryGetValue(request.Id, out TicketModel t) ? t : throw new CloudError(404, "Нет тикета " + request.Id);
                ticket.EmailTo = request.Email;
                ticket.IsBuhMailSent = true;
                return new BaseResponse { Success = true };
            }
        }

        /// <summary>
        /// Неудалённая декларация организации (BIN) с этим регистрационным номером в последней версии.
        /// </summary>
        private object CheckNumber(DeclarationCheckNumberRequest request)
        {
            lock (sync)
            {
                foreach (StoredDeclaration stored in declarations.Values)
                {
                    if (stored.IsDeleted || (request.BIN != null && stored.OwnerBIN != request.BIN))
                        continue;
                    DeclarationType last = stored.Versions.Last().Declaration();
                    RegistrationNumberType number = last.Body?.RegistrationNumber;
                    if (number != null && number.CustomsCode == request.RegNum1 && number.GTDNumber == request.RegNum3
                        && number.RegistrationDate.Date == request.RegNum2.Date)
                    {
                        return new DeclarationCheckNumberResponse
                        {
                            Success = true,
                            Exists = true,
                            ConflictDeclaration = new DeclarationHeader
                            {
                                Id = stored.Id,
                                Number = last.Body.DocumentID,
                                RegistrationNumber = $"{number.CustomsCode}/{number.RegistrationDate:ddMMyy}/{number.GTDNumber}",
                                Version = stored.LastVersion
                            }
                        };
                    }
                }
                return new DeclarationCheckNumberResponse { Success = true, Exists = false };
            }
        }

        private StoredDeclaration Find(Guid id)
        {
            return declarations.TryGetValue(id, out StoredDeclaration stored) ? stored : throw new CloudError(404, $"Нет декларации {id}");
        }

        private static JObject HeaderOf(StoredDeclaration stored)
        {
            DeclarationType last = stored.Versions.Last().Declaration();
            return new JObject
            {
                ["Id"] = stored.Id,
                ["Number"] = last.Body?.DocumentID,
                ["GoodsCount"] = last.Goods?.Length ?? 0,
                ["Version"] = stored.LastVersion,
                ["IsDeleted"] = stored.IsDeleted,
                ["DateModified"] = stored.Versions.Last().Created
            };
        }

        /// <summary>
        /// Причина версии (так её показывает история версий программы) по виду сохранения.
        /// </summary>
        private static DeclarationSaveAction Reason(Cloud.Dto.DeclarationSaveAction action)
        {
            switch (action)
            {
                case Cloud.Dto.DeclarationSaveAction.FLK:
                    return DeclarationSaveAction.BeforeFLK;
                case Cloud.Dto.DeclarationSaveAction.Share:
                    return DeclarationSaveAction.AccessAccepting;
                case Cloud.Dto.DeclarationSaveAction.Register:
                    return DeclarationSaveAction.DecNumberPopulating;
                case Cloud.Dto.DeclarationSaveAction.AssignAuthor:
                    return DeclarationSaveAction.DocCountrolRights;
                case Cloud.Dto.DeclarationSaveAction.Sync:
                    return DeclarationSaveAction.CloudSync;
                case Cloud.Dto.DeclarationSaveAction.Branch:
                    return DeclarationSaveAction.VersionRestore;
                case Cloud.Dto.DeclarationSaveAction.BranchPresave:
                    return DeclarationSaveAction.BeforeVersionRestore;
                default:
                    return DeclarationSaveAction.Manual;
            }
        }

        private static T Body<T>(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd()) ?? throw new CloudError(400, "Пустой запрос");
            }
        }

        private class CloudError : Exception
        {
            public CloudError(int status, string message)
                : base(message)
            {
                Status = status;
            }

            public int Status { get; }
        }

        private class StoredDeclaration
        {
            public Guid Id { get; set; }

            public string OwnerBIN { get; set; }

            public bool IsDeleted { get; set; }

            public long RowId { get; set; }

            public List<StoredVersion> Versions { get; } = new List<StoredVersion>();

            public int LastVersion => Versions.Count == 0 ? 0 : Versions.Last().Number;

            public StoredVersion Add(string json, int? parent, DeclarationSaveAction reason, long row)
            {
                var version = new StoredVersion { Number = LastVersion + 1, Parent = parent, Reason = reason, Created = DateTime.Now, Json = json };
                Versions.Add(version);
                RowId = row;
                return version;
            }
        }

        private class StoredVersion
        {
            public int Number { get; set; }

            public int? Parent { get; set; }

            public DeclarationSaveAction Reason { get; set; }

            public DateTime Created { get; set; }

            public string Json { get; set; }

            public DeclarationType Declaration()
            {
                return JsonConvert.DeserializeObject<DeclarationType>(Json);
            }
        }

        private class StoredFile
        {
            public Guid Id { get; set; }

            public TicketFileUploadRequest Info { get; set; }

            public byte[] Content { get; set; }

            public bool Accepted { get; set; }
        }
    }
}
