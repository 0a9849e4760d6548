/*
 * Connects to a remote restore-point service over net.tcp on port 8234 with security mode None.
 * GetRestorePointsServiceProxy turns a host name into an endpoint address, builds the proxy and
 * tries to open the channel at once. CheckService uses it to decide whether a host answers with a
 * backup directory. RestorePointsServiceProxy is a WCF ClientBase whose service members pass
 * straight to Channel, so service faults and transport errors reach the caller as exceptions.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;

namespace CommonLib.TorlaTor
{
    public static class RestorePointsServiceClient
    {
        const Int32 Port = 8234;

        public static IRestorePoint GetRestorePointsServiceProxy(String hostName)
        
        {
            if (hostName != null)
            {
                // Exactly three dots is taken as a dotted IPv4 literal and used as given. Anything
                // else, such as "backupsrv" with zero dots, is resolved through DNS and the first
                // returned address is used.
                Int32 numDots = 0;

                foreach (Char c in hostName)
                {
                    if (c == '.')
                    {
                        numDots++;
                    }
                }

                if (numDots != 3)
                {
                    IPAddress[] addresses = Dns.GetHostAddresses(hostName);

                    if(addresses.Length > 0)
                    {
                        // IPv6 addresses need square brackets inside the URI; otherwise their
                        // colons would be read as the port separator.
                        hostName = addresses[0].AddressFamily == AddressFamily.InterNetworkV6
                            ? "[" + addresses[0] + "]"
                            : addresses[0].ToString();
                    }
                }
            }

            EndpointAddress address = new EndpointAddress(String.Format("net.tcp://{0}:{1}/RestorePoint", hostName, Port));

            NetTcpBinding tcpBinding = new NetTcpBinding { Security = { Mode = SecurityMode.None } };
            RestorePointsServiceProxy restorePoint = new RestorePointsServiceProxy(tcpBinding, address);

            // Начнем открытие соединения, чтобы сразу понять, есть ли хост хост по указанному адресу
            restorePoint.CheckConnection();

            // The result of CheckConnection is not returned here; callers can read IsConnected on
            // the proxy.
            return restorePoint;

        }

        /// <summary>
        /// Returns true only when the proxy can be built and GetBackupDirectory returns a non-empty
        /// string. An empty or null name returns false early, and any exception, from the DNS
        /// lookup to the remote call, is swallowed and gives false.
        /// </summary>
        public static bool CheckService(String hostName)
        {
            bool result = false;

            if (String.IsNullOrEmpty(hostName))
            {
                return false;
            }

            try
            {
                String directory = GetRestorePointsServiceProxy(hostName).GetBackupDirectory();

                if (!String.IsNullOrEmpty(directory))
                {
                    result = true;
                }
            }
            catch
            {
            }

            return result;
        }
    }

    public class RestorePointsServiceProxy :ClientBase<IRestorePoint>, IRestorePoint

    {
        public RestorePointsServiceProxy(System.ServiceModel.Channels.Binding binding, EndpointAddress address)
            : base(binding, address)
        {
        }

        public Boolean IsConnected 
        {
            get;
            private set; }


        /// <summary>
        /// Opens the channel from Created or Closed, aborts a Faulted channel before opening it,
        /// and leaves other states alone. IsConnected then reflects whether the state ended as
        /// Opened; any exception during Open leaves it false.
        /// </summary>
        public Boolean CheckConnection()
        {
            IsConnected = false;

            try
            {
                switch (State)
                {
                    case CommunicationState.Created:
                    case CommunicationState.Closed:
                        Open();
                        break;
                    
                    case CommunicationState.Faulted:
                        Abort();
                        Open();
                        break;
                }

                IsConnected = State == CommunicationState.Opened;
            }
            catch
            {
                IsConnected = false;
            }

            return IsConnected;
        }


        public void SetBackupDirectory(String directory)
        {
            Channel.SetBackupDirectory(directory);
        }

        public String GetBackupDirectory()
        {
            return Channel.GetBackupDirectory();
        }

        public Boolean FileExists(String filePath)
        {
            return Channel.FileExists(filePath);
        }

        public void DeleteFile(String filePath)
        {
            Channel.DeleteFile(filePath);
        }

        public Int32 GetPeriod()
        {
            return Channel.GetPeriod();
        }

        public Boolean RemoteRestore()
        {
            return Channel.RemoteRestore();
        }

        public Int32 OpenFile(String filePath)
        {
            return Channel.OpenFile(filePath);
        }

        public Int32 CreateFile(String filePath)
        {
            return Channel.CreateFile(filePath);
        }

        public Byte[] GetBuffer(Int32 fileId)
        {
            return Channel.GetBuffer(fileId);
        }

        public void SetBuffer(Int32 fileId, Byte[] buffer)
        {
            Channel.SetBuffer(fileId, buffer);
        }

        public Boolean GetEOF(Int32 fileId)
        {
            return Channel.GetEOF(fileId);
        }

        public Int64 GetFileSize(Int32 fileId)
        {
            return Channel.GetFileSize(fileId);
        }

        public void CloseFile(Int32 fileId)
        {
            Channel.CloseFile(fileId);
        }
    }
}
