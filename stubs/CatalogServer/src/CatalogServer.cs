// Stand-in for the catalogue server (catalogs API at Urls.CatApiUrl): serves on this machine the images and batches kept
// in a folder, on SynchronizeRouter's routes.
//   <folder>/images/catalogs_{struct version}_{SHA-256 of the file}.db   the images (as the program ships them)
//   <folder>/batches/{catalogue id}.{version}.json                       a BatchResponse bringing the catalogue to that version
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Cat.Sync.SDK.Helpers;
using Cat.Sync.SDK.Models;

namespace CatalogServer
{
    public class CatalogServer : IDisposable
    {
        private const string ImagesRoute = "/images/";

        private readonly string _folder;
        private readonly string _prefix;
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// prefix: the address it listens on, e.g. http://127.0.0.1:5080/
        /// </summary>
        public CatalogServer(string folder, string prefix)
        {
            _folder = folder;
            _prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            _listener.Prefixes.Add(_prefix);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath;
                if (path == SynchronizeRouter.ImageLink)
                {
                    WriteJson(response, ImageLink(context.Request.QueryString["version"]));
                }
                else if (path == SynchronizeRouter.PreflightBatch && context.Request.HttpMethod == "POST")
                {
                    WriteJson(response, Preflight(ReadJson<PreflightBatchRequest>(context.Request)));
                }
                else if (path == SynchronizeRouter.StreamBatch && context.Request.HttpMethod == "POST")
                {
                    Stream(response, ReadJson<BatchRequest>(context.Request));
                }
                else if (path.StartsWith(ImagesRoute) && File.Exists(ImageFile(path.Substring(ImagesRoute.Length))))
                {
                    using var file = File.OpenRead(ImageFile(path.Substring(ImagesRoute.Length)));
                    response.ContentType = "application/octet-stream";
                    response.ContentLength64 = file.Length;
                    file.CopyTo(response.OutputStream);
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// The link of the newest image of the struct version asked (of the highest one when none is asked).
        /// </summary>
        private ImageLinkResponse ImageLink(string version)
        {
            var folder = Path.Combine(_folder, "images");
            var images = (Directory.Exists(folder) ? Directory.GetFiles(folder, "catalogs_*.db") : new string[0])
                .Select(p => new { File = new FileInfo(p), Match = Regex.Match(Path.GetFileName(p), @"^catalogs_(\d+)_") })
                .Where(p => p.Match.Success)
                .Select(p => new { p.File, Version = int.Parse(p.Match.Groups[1].Value) })
                .ToList();
            var structVersion = version != null ? int.Parse(version) : images.Select(p => p.Version).DefaultIfEmpty().Max();
            var image = images.Where(p => p.Version == structVersion).OrderByDescending(p => p.File.LastWriteTimeUtc).FirstOrDefault();
            return image == null
                ? new ImageLinkResponse { ErrorMessage = $"Нет образа справочников версии структуры {version}" }
                : new ImageLinkResponse { Link = new Uri(_prefix.TrimEnd('/') + ImagesRoute + image.File.Name) };
        }

        private string ImageFile(string name)
        {
            return Path.Combine(_folder, "images", Path.GetFileName(Uri.UnescapeDataString(name)));
        }

        /// <summary>
        /// The batches kept for each catalogue: version, file.
        /// </summary>
        private Dictionary<Guid, SortedList<int, string>> Batches()
        {
            var result = new Dictionary<Guid, SortedList<int, string>>();
            var folder = Path.Combine(_folder, "batches");
            if (!Directory.Exists(folder))
            {
                return result;
            }

            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                var match = Regex.Match(Path.GetFileName(file), @"^([0-9a-fA-F-]{36})\.(\d+)\.json$");
                if (!match.Success)
                {
                    continue;
                }

                var id = Guid.Parse(match.Groups[1].Value);
                if (!result.TryGetValue(id, out var versions))
                {
                    result[id] = versions = new SortedList<int, string>();
                }
                versions[int.Parse(match.Groups[2].Value)] = file;
            }
            return result;
        }

        /// <summary>
        /// Each catalogue of the request that the folder has batches for, with the client's and the server's row id and
        /// version; Available when any is behind, else UpToDate.
        /// </summary>
        private PreflightBatchResponse Preflight(PreflightBatchRequest request)
        {
            var batches = Batches();
            var response = new PreflightBatchResponse(PreflightBatchResponse.ResponseState.UpToDate) { LastMaintainedScript = request.LastMaintainedScript };
            foreach (var catalog in request.Catalogs)
            {
                if (!batches.TryGetValue(catalog.Id, out var versions))
                {
                    continue;
                }

                var serverVersion = versions.Keys.Last();
                var last = ReadBatch(versions[serverVersion]);
                response.Catalogs.Add(new PreflightBatchResponse.CatalogModel
                {
                    Id = catalog.Id,
                    ClientRowId = catalog.RowId,
                    ServerRowId = last.CatalogRowId,
                    ClientVersion = catalog.Version,
                    ServerVersion = Math.Max(serverVersion, catalog.Version),
                    Tables = catalog.Tables.Select(p => new PreflightBatchResponse.TableModel { Id = p.Id, Position = p.Position }).ToList()
                });
                if (serverVersion > catalog.Version)
                {
                    response.State = PreflightBatchResponse.ResponseState.Available;
                }
            }
            return response;
        }

        /// <summary>
        /// The batches after each catalogue's client version up to its server version, in order, one JSON object a line.
        /// </summary>
        private void Stream(HttpListenerResponse response, BatchRequest request)
        {
            var batches = Batches();
            response.ContentType = "application/x-ndjson";
            response.SendChunked = true;
            using var writer = new StreamWriter(response.OutputStream, new UTF8Encoding(false));
            foreach (var catalog in request.Catalogs)
            {
                if (!batches.TryGetValue(catalog.Id, out var versions))
                {
                    continue;
                }

                foreach (var version in versions.Where(p => p.Key > catalog.ClientVersion && p.Key <= catalog.ServerVersion))
                {
                    writer.WriteLine(JsonSerializer.Serialize(ReadBatch(version.Value), JsonSerializerHelper.Options));
                }
            }
        }

        private static BatchResponse ReadBatch(string file)
        {
            return JsonSerializer.Deserialize<BatchResponse>(File.ReadAllText(file), JsonSerializerHelper.Options);
        }

        private static T ReadJson<T>(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            return JsonSerializer.Deserialize<T>(reader.ReadToEnd(), JsonSerializerHelper.Options);
        }

        private static void WriteJson(HttpListenerResponse response, object value)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value, value.GetType(), JsonSerializerHelper.Options));
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
