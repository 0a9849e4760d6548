/*
 * Dialog that shows a document's properties. Assigning DataSource binds the creation date one-way,
 * shows the owner's user name and binds the comment two-way so that edits flow back into the MDP
 * object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrokerDataClasses;
using System.Data.SqlClient;
using System.Data.EntityClient;
using Sector;
using Sector.Core;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Bars;
using Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using BrokerDataClasses.MDP;

namespace MDP
{
    /// <summary>
    /// Interaction logic for dlgDocumentProperty.xaml
    /// </summary>
    public partial class dlgDocumentProperty : Window
    {
        public dlgDocumentProperty()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Write-only, and the bindings are rebuilt on each assignment. The user name is looked up
        /// only for a non-null document and set as plain text, so it does not follow later changes
        /// to UserID.
        /// </summary>
        public BrokerDataClasses.MDP.MDP DataSource
        {
            set
            {
                Binding bF1 = new Binding("CreateDateStr");
                bF1.Source = value;
                bF1.Mode = BindingMode.OneWay;
                eDateCreate.SetBinding(BaseEdit.EditValueProperty, bF1);

                if (value != null)
                    eUser.Text = AppUsers.GetUserName(value.UserID);
                Binding bComment = new Binding("Comment");
                bComment.Source = value;
                bComment.Mode = BindingMode.TwoWay;
                eComment.SetBinding(BaseEdit.EditValueProperty, bComment);

            }
        }


        /// <summary>
        /// Only closes the dialog; nothing here saves the comment to the database.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
