using System.Windows.Controls;

namespace CommonLib
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// No logic beyond loading its XAML.
        /// </summary>
        public UserControl1()
        {
            InitializeComponent();
        }
    }
}
