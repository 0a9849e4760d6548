/*
 * Three actions on a document feature: fill it automatically, clear it, or set it.
 */
using BrokerDataClasses;

namespace Broker.GTD.R2.G44Components;

public enum AutoFillType
{
  AutoFillDocFeature,
  ClearDocFeature,
  SetDocFeature,
}
