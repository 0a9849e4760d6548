/*
 * User control whose code only loads its XAML layout, so everything it shows comes from markup.
 */
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using CommonLib;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for ucPrefView.xaml
    /// </summary>
    public partial class ucPrefView : UserControl
    {
        public ucPrefView()
        {
            InitializeComponent();
        }
    }
}
