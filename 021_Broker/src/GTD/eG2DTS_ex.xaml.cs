/*
 * Wraps the inner declarant editor eDcl and passes it a Declarant DataSource. For G2 or G8 parties
 * on a GTD, it binds the CheckG14 flag two-way to the matching flag on the declaration. The
 * constructor shows the inner editor's contractor check box and label. The close button passes the
 * control's Z-index to the LayerManager held in Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG2DTS_ex.xaml
    /// </summary>
    public partial class eG2DTS_ex : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(Declarant), typeof(eG2DTS_ex), new PropertyMetadata(DataSourceChanged));
        /// <summary>
        /// Exposes the inner editor's organisation-name box.
        /// </summary>
        public System.Windows.UIElement DefaultElement
        {
            get
            {
                return eDcl.eOrganizationName;
            }
        }
        public eG2DTS_ex()
        {
            InitializeComponent();
            // Если это описание отправителя GTDFrom - то разрешенечно изменение флага
            eDcl.cbContractorIndicator.Visibility = System.Windows.Visibility.Visible;
            eDcl.lblContractor.Visibility = System.Windows.Visibility.Visible;
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            eG2DTS_ex _target = (eG2DTS_ex)sender;
            if (e.NewValue is Declarant)
            {
                // IsSeller is true only for G2 parties.
                _target.eDcl.IsSeller = e.NewValue is G2;
                _target.eDcl.DataSource = (Declarant)e.NewValue;
                // The flag is bound only when the main object is a GTD and the party is G2 or G8.
                // In every other case CheckG14's binding is left untouched.
                if (((Declarant)e.NewValue).MainObject is BrokerDataClasses.GTD)
                {
                    if (e.NewValue is G2)
                    {
                        // Связываем флаг для 14 поля с лицом указанным в G2
                        _target.CheckG14.SetBinding(BaseEdit.EditValueProperty, new Binding("G2from14") { Source = ((Declarant)e.NewValue).MainObject, Mode = BindingMode.TwoWay });
                    }
                    else if (e.NewValue is G8)
                    {
                        // Связываем флаг для 14 поля с лицом указанным в G8
                        _target.CheckG14.SetBinding(BaseEdit.EditValueProperty, new Binding("G8from14") { Source = ((Declarant)e.NewValue).MainObject, Mode = BindingMode.TwoWay });
                    }
                }
            }
        }

        public Declarant DataSource
        {
            get
            {
                return (Declarant)GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Tag must hold a LayerManager; otherwise the as-cast yields null and the call throws
        /// NullReferenceException.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }
    }
}
