using System.Windows;

namespace MergeDB
{
	/// <summary>
	/// Запуск программы: открывает MainWindow.
	/// </summary>
	public partial class App : Application
	{
	}
}
