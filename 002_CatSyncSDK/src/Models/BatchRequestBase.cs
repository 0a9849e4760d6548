/*
 * Empty abstract base required for the synchronizer's batch request type parameter.
 */
namespace Cat.Sync.SDK.Models
{
	public abstract class BatchRequestBase
	{
	}
}
