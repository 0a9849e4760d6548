using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;

namespace Manager
{
	/// <summary>
	/// Hands a file name from a second copy of the program to the running one. The second copy
	/// signals the named event and then calls Send; the running copy wakes on the event and calls
	/// GetMsg, which receives the name over a named pipe.
	/// </summary>
	public static class PipesHelper
	{
		public const string PipeName = "Sector.Sector-ts.Mayak_openfileGTM";

		/// <summary>
		/// How long either side waits for the other, in milliseconds.
		/// </summary>
		private const int Timeout = 5000;

		/// <summary>
		/// Sends the message to the running copy; throws TimeoutException when none listens.
		/// </summary>
		public static void Send(string msg)
		{
			using (var client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
			{
				client.Connect(Timeout);
				var bytes = Encoding.UTF8.GetBytes(msg ?? "");
				client.Write(bytes, 0, bytes.Length);
				client.Flush();
			}
		}

		/// <summary>
		/// Waits for one message; null when no copy sends within the timeout.
		/// </summary>
		public static string GetMsg()
		{
			using (var server = new NamedPipeServerStream(PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
			{
				Task connect = server.WaitForConnectionAsync();
				try
				{
					if (!connect.Wait(Timeout))
						return null;
				}
				catch (AggregateException)
				{
					return null;
				}

				using (var reader = new StreamReader(server, Encoding.UTF8))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
