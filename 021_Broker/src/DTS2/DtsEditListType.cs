/*
 * Four edit list kinds, numbered from 1, so the default 0 has no name.
 */
namespace Broker.DTS2;

public enum DTSEditListType
{
  DTS236 = 1,
  DTS46 = 2,
  DTS56 = 3,
  DTS6_1 = 4
}
