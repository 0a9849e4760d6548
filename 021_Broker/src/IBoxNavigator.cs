/*
 * Navigates to a box for the given goods number.
 */
using BrokerDataClasses;

namespace Broker
{
  public interface IBoxNavigator
  {
    void Navigate(int goodsNumber, Box box);
  }
}
