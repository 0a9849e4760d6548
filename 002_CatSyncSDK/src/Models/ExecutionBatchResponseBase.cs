/*
 * Empty abstract base required for the synchronizer's execution response type parameter.
 */
namespace Cat.Sync.SDK.Models
{
	public abstract class ExecutionBatchResponseBase
	{
	}
}
