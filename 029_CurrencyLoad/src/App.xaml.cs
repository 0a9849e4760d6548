using System.Windows;
using System.Windows.Threading;

namespace CurrencyLoad
{
    /// <summary>
    ///     Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
