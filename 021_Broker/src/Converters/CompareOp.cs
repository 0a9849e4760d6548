/*
 * Two comparison outcomes: equal and not equal.
 */
namespace Broker.Converters
{
  public enum CompareOp
  {
    Eq,
    Ne
  }
}
