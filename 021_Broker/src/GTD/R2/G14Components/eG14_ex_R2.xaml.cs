/*
 * Wraps an inner eG14 editor: whatever is set on the DataSource dependency property is passed on
 * to that editor's DataSource, so binding this control feeds the nested one. DefaultElement hands
 * out the inner editor's own default element.
 */
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;

namespace Broker.GTD.R2.G14Components
{
    /// <summary>
    /// Графа 14 (декларант) второй редакции ДТ: редактор графы 14 над тем же декларантом.
    /// </summary>
    public partial class eG14_ex_R2 : UserControl
    {
        /// <summary>
        /// The callback casts the new value with "as G14", so a value of any other type reaches the
        /// inner editor as null rather than throwing.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(object), typeof(eG14_ex_R2),
            new PropertyMetadata((d, e) => ((eG14_ex_R2)d).eG14.DataSource = e.NewValue as G14));

        public eG14_ex_R2()
        {
            InitializeComponent();
        }

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public UIElement DefaultElement
        {
            get { return eG14.DefaultElement; }
        }
    }
}
