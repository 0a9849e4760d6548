/*
 * Handler that a layer supplies for WPF routed focus events.
 */
using System.Windows;

namespace Broker
{
  public interface ILayer
  {
    void GotFocus(object sender, RoutedEventArgs e);
  }
}
