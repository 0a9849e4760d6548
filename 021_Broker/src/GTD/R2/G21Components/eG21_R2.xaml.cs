using System.Windows;
using System.Windows.Controls;

namespace Broker.GTD.R2.G21Components
{
    /// <summary>
    /// Графа 21: активное транспортное средство на границе (вторая редакция ДТ): редактор графы над транспортными средствами модели представления.
    /// </summary>
    public partial class eG21_R2 : UserControl
    {
        public eG21_R2(eG21R2ViewModel viewModel)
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
