/*
 * Base synchronizer settings: the server base URI and the two logging delegates that
 * Synchronizer's constructor requires.
 */
using System;

namespace Cat.Sync.SDK
{
	public abstract class SynchronizerOptions
	{
		public class InfrastructureOptions
		{
			public Action<string> MessageLogger { get; set; }

			public Action<Exception> ExceptionLogger { get; set; }
		}


		public string ServerBaseUri { get; set; }

		public InfrastructureOptions Infrastructure { get; set; }
	}
}
