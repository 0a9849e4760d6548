/*
 * Kinds of pager items, with Unset as the default value.
 */
namespace Broker;

public enum PagingItemType
{
  Unset,
  PreviousPage,
  NextPage,
  NumberPage,
  FillerPage
}
