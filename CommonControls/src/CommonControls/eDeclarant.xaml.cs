using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker.CommonControls
{
    /// <summary>
    /// Editor of a participant of a box (DataSource: a Declarant or a box derived from it): its
    /// taxpayer numbers, names and address.
    /// </summary>
    public partial class eDeclarant : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(object), typeof(eDeclarant),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((eDeclarant)d).root.DataContext = e.NewValue));

        public eDeclarant()
        {
            InitializeComponent();
        }

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
