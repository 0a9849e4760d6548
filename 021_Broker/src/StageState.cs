/*
 * Stage lifecycle: unprocessed, in progress, and then success, failure or canceled.
 */
namespace Broker
{
  public enum StageState
  {
    Unprocessed,
    InProgress,
    Success,
    Failure,
    Canceled
  }
}
