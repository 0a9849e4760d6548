// Stand-in for the document cloud server (CloudAPI v1 and the share API): starts CloudApiServer on this machine.
using System;

namespace CloudServer
{
    public static class Program
    {
        /// <summary>
        /// CloudServer.exe [port]: слушает http://127.0.0.1:port/ (по умолчанию 5080), пока процесс не остановят.
        /// Программу направляют на него переменные STS_CLOUD_V1_URL и STS_CLOUD_SHARE_URL.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var server = new CloudApiServer())
            {
                server.Start(port);
                Console.WriteLine("Cloud server stand-in: " + server.BaseUrl);
                Console.WriteLine("STS_CLOUD_V1_URL=" + server.BaseUrl + " STS_CLOUD_SHARE_URL=" + server.BaseUrl);
                new System.Threading.ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
