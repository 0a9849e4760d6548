/*
 * Image link result, which counts as successful whenever ErrorMessage is null or empty.
 */
using System;

namespace Cat.Sync.SDK.Models
{
	public class ImageLinkResponse
	{
		public Uri Link { get; set; }

		public string ErrorMessage { get; set; }

		public bool IsSuccess => string.IsNullOrEmpty(ErrorMessage);
	}
}
