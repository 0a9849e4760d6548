using System.Windows;
using System.Windows.Controls;

namespace Broker.GTD.R2.G18Components
{
    /// <summary>
    /// Графа 18: транспортное средство при прибытии/отправлении (вторая редакция ДТ): редактор графы над транспортными средствами модели представления.
    /// </summary>
    public partial class eG18_R2 : UserControl
    {
        public eG18_R2(eG18R2ViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>Поле вида транспорта (первое поле ввода).</summary>
        public UIElement eTransportModeCode
        {
            get { return eBox.eTransportModeCode; }
        }
    }
}
