using System.Windows.Controls;
using BrokerDataClasses;

namespace Broker.GTD
{
    /// <summary>
    /// Одна запись графы 30 (вкладка eG30_2): поля места нахождения товаров.
    /// </summary>
    public partial class eG30Item : UserControl
    {
        public eG30Item()
        {
            InitializeComponent();
        }

        public G30Item DataSource
        {
            get { return DataContext as G30Item; }
            set { DataContext = value; }
        }
    }
}
