/*
 * Code-behind for the login window; the constructor loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;

namespace Broker
{
  /// <summary>
  /// Interaction logic for Login.xaml
  /// </summary>
  public partial class Login : Window
  {
    public Login()
    {
      this.InitializeComponent();
    }

    private void btn1_Click(object sender, RoutedEventArgs e)
    {

    }

    private void btn2_Click(object sender, RoutedEventArgs e)
    {

    }
  }
}
