/*
 * Empty abstract base required for the synchronizer's execution request type parameter.
 */
namespace Cat.Sync.SDK.Models
{
	public abstract class ExecutionBatchRequestBase
	{
	}
}
