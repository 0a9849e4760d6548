/*
 * Dialog that shows a StatementDT's creation date and author read-only and lets the user edit its
 * comment. The comment binding is two-way, so edits go straight into the given object, and the
 * button closes the dialog with DialogResult true.
 */
using System.Windows;
using System.Windows.Markup;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using BrokerDataClasses;

namespace Broker.StatementDT
{
	public partial class dlgStatementDTProperty : Window, IComponentConnector
	{
		public dlgStatementDTProperty()
		{
			InitializeComponent();
		}

		public BrokerDataClasses.StatementDT.StatementDT DataSource
		{
			set
			{
				eDateCreate.Text = value.CreateDate.ToString("dd.MM.yyyy");
				if (value != null)
					eUser.Text = AppUsers.GetUserName(value.UserID);

					eComment.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("Comment") { Source = value, Mode = System.Windows.Data.BindingMode.TwoWay });
			}
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult passes true back to the ShowDialog caller.
			DialogResult = true;
			Close();
		}
	}
}
