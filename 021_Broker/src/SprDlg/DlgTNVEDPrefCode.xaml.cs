/*
 * Edit dialog for one record passed in as a SaveObject. The constructor that takes the record
 * binds five editors to its GroupCode, Comment, BeginDate, EndDate and NotRequired properties, and
 * the button closes the dialog with a true result.
 */
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sector.Core;
using Sector.Account;
using BaseDict;
using BrokerDataClasses.Spr;

namespace Broker.SprDlg
{
    public partial class DlgTNVEDPrefCode : BaseDlgEdit
    {
        /// <summary>
        /// Sets up no bindings, so the editors start empty and are tied to no record.
        /// </summary>
        public DlgTNVEDPrefCode()
        {
            InitializeComponent();
        }

        public DlgTNVEDPrefCode(SaveObject aRec):
            base(aRec)
        {
            InitializeComponent();
            // Each property gets its own new Binding with the record as explicit Source, so
            // nothing depends on DataContext.
            Binding bind = new Binding("GroupCode");
            bind.Source = aRec;
            eGroupCode.SetBinding(TextEdit.EditValueProperty, bind);

            bind = new Binding("Comment");
            bind.Source = aRec;
            eComment.SetBinding(TextEdit.EditValueProperty, bind);

            bind = new Binding("BeginDate");
            bind.Source = aRec;
            eBeginDate.SetBinding(CommonControl.DateEditor.EditValueProperty, bind);

            bind = new Binding("EndDate");
            bind.Source = aRec;
            eEndDate.SetBinding(CommonControl.DateEditor.EditValueProperty, bind);
            
            bind = new Binding("NotRequired");
            bind.Source = aRec;
            cbNotRequired.SetBinding(CheckBox.IsCheckedProperty, bind);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }
    }
}
