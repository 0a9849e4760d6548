/*
 * Dialog that shows a statement document's creation date and author and lets the user edit its
 * Comment. The OK button closes it with a true DialogResult.
 */
using System.Windows;

namespace Broker.Statement
{
    /// <summary>
    /// Логика взаимодействия для dlgDocumentProperty.xaml
    /// </summary>
    public partial class dlgDocumentProperty : Window
    {
        public dlgDocumentProperty()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only. The date is shown as dd.MM.yyyy and the user name is looked up by UserID.
        /// The comment editor is bound two-way to value.Comment, so edits are written back to the
        /// passed document itself.
        /// </summary>
        public BrokerDataClasses.Statement.StatementDoc DataSource
        {
            set
            {
                eDateCreate.Text = value.CreateDate.ToString("dd.MM.yyyy");
                if (value != null)
                    eUser.Text = BrokerDataClasses.AppUsers.GetUserName(value.UserID);
                var b = new System.Windows.Data.Binding("Comment");
                b.Source = value;
                b.Mode = System.Windows.Data.BindingMode.TwoWay;
                eComment.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // A true DialogResult tells the ShowDialog caller that the user confirmed.
            DialogResult = true;
            Close();
        }

    }
}
