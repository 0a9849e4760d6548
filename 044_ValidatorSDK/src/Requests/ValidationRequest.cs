/*
 * Holds a Guid identifier and an application version string.
 */
using System;

namespace Validator.SDK.Requests
{
	public class ValidationRequest
	{
		public Guid Id { get; set; }
		public string AppVersion { get; set; }
	}
}
