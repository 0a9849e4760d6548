// Stand-in for the catalogue server (catalogs API at Urls.CatApiUrl): starts it on 127.0.0.1.
// Usage: CatalogServer <folder> [port]   (port 5080 by default); Enter stops it.
using System;

namespace CatalogServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("CatalogServer <folder> [port]");
                return 1;
            }

            var prefix = $"http://127.0.0.1:{(args.Length > 1 ? args[1] : "5080")}/";
            using var server = new CatalogServer(args[0], prefix);
            server.Start();
            Console.WriteLine($"Catalogue server on {prefix}, folder {args[0]}; set STS_CAT_API_URL={prefix.TrimEnd('/')} for the program. Enter stops it.");
            if (Console.ReadLine() == null)
            {
                // No console input (started in the background): runs until the process is ended.
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}
