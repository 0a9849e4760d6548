/*
 * Editing dialog for a declarant record that sets the record itself as DataContext, so the field
 * bindings declared in markup resolve against it. Pressing Enter in a field moves focus to the
 * next control, and the OK button closes the dialog with a true result without checking any field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using BaseDict;
using Sector.Core;
using Broker.CommonControls;
using BrokerDataClasses;

namespace Broker.SprDlg
{
    /// <summary>
    /// Interaction logic for DlgSprDeclarantG54.xaml
    /// </summary>
    public partial class DlgSprDeclarantG54 : BaseDict.BaseDlgEdit
    {
        public DlgSprDeclarantG54()
        {
            InitializeComponent();
        }

        public DlgSprDeclarantG54(Sector.Core.SaveObject aRec) : base(aRec)
        {
            InitializeComponent();
            DataContext = aRec;
        }
        /// <summary>
        /// Enter advances keyboard focus in tab order, letting the user step through fields without
        /// the mouse.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// No field validation happens here; whatever the bindings have already written into the
        /// record is accepted.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
