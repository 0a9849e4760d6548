using System.Windows;

namespace Broker
{
    /// <summary>
    /// Ошибки импорта из Excel (строки, которые не удалось загрузить).
    /// </summary>
    public partial class ExcelErrorWindow : Window
    {
        public ExcelErrorWindow(string errors)
        {
            InitializeComponent();
            tbErrors.Text = errors;
        }
    }
}
