/*
 * Abstract base for synchronizer batch responses, carrying only the preflight response state.
 */
namespace Cat.Sync.SDK.Models
{
	public abstract class BatchResponseBase
	{
		public PreflightBatchResponse.ResponseState State { get; set; }
	}
}
