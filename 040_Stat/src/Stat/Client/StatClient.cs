/*
 * Provides a WCF client for IStatService over BasicHttpBinding. GetStatClient picks transport
 * security for URLs starting with "https", raises the message and reader quotas, and tries to open
 * the channel before returning it. A failed open is not thrown; it is reported through
 * IsConnected, so callers should check that flag and release the client with Disposable().
 * CheckConnection reopens a channel that is Created, Closed or Faulted.
 */
using System;
using Stat.Service;
using System.ServiceModel;

namespace Stat.Client
{
    class StatClient : ClientBase<IStatService>
    {
        internal static StatClient GetStatClient(string url, System.Net.IWebProxy proxy = null)
        {
            // Replaces the process-wide default proxy, which affects every later WebRequest in the
            // process, not just this client.
            if (proxy != null)
                System.Net.WebRequest.DefaultWebProxy = proxy;

            // The prefix test is case-sensitive, so only a lowercase "https" selects transport
            // security.
            BasicHttpBinding binding = url.StartsWith("https")
                ? new BasicHttpBinding(BasicHttpSecurityMode.Transport) { Security = { Transport = { ClientCredentialType = HttpClientCredentialType.None } } } // https://
                : new BasicHttpBinding(BasicHttpSecurityMode.None); // http://

            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            // Every reader quota is raised to Int32.MaxValue except MaxDepth, which stays at 32.
            binding.ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas
            {
                MaxBytesPerRead = Int32.MaxValue,
                MaxStringContentLength = Int32.MaxValue,
                MaxDepth = 32,
                MaxArrayLength = Int32.MaxValue,
                MaxNameTableCharCount = Int32.MaxValue
            };
            var endpointAddress = new EndpointAddress(url);

            var client = new StatClient(binding,endpointAddress);
            // Open failures are caught inside CheckConnection, so the returned client may not be
            // open.
            client.CheckConnection();
            var sessionId = client.InnerChannel.SessionId;

            return client;
        }


        public StatClient(System.ServiceModel.Channels.Binding binding, EndpointAddress address)
            : base(binding, address)
        {
            // These ServicePointManager settings are process-wide and are applied again each time
            // a client is constructed.
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.DefaultConnectionLimit = 1000000000;
        }
        /// <summary>
        /// Releases the channel: an opened client is closed, any other (or one whose Close fails)
        /// is aborted.
        /// </summary>
        public void Disposable()
        {
            try
            {
                if (this.State == CommunicationState.Opened)
                    this.Close();
                else
                    this.Abort();
            }
            catch
            {
                this.Abort();
            }
            this.IsConnected = false;
        }
        /// <summary>
        /// Реальное состояние сетевого подключения.
        /// </summary>
        public bool IsConnected { get; private set; }
        /// <summary>
        /// Функция, которая переподключает клиента (если понадобится)
        /// </summary>       
        public bool CheckConnection()
        {
            // A Faulted channel cannot be reopened directly, so it is aborted first. States such
            // as Opening or Closing are left alone, and IsConnected is true only when the state
            // ends as Opened.
            this.IsConnected = false;
            try
            {
                switch (this.State)
                {
                    case CommunicationState.Created:
                    case CommunicationState.Closed:
                        this.Open();
                        break;
                    case CommunicationState.Faulted:
                        this.Abort();
                        this.Open();
                        break;
                }
                this.IsConnected = (this.State == CommunicationState.Opened);
            }
            catch
            {
                this.IsConnected = false;
            }
            return this.IsConnected;
        }
        public Stat.Service.IStatService StatChannel { get { return this.Channel; } }
    }

  


}
