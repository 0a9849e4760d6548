/*
 * An edit dialog that binds a record's TnvedCode and Rate to two editors; OK sets DialogResult to
 * true without any validation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BaseDict;
using DevExpress.Xpf.Editors;
using Sector.Core;

namespace Broker.SprDlg {
	/// <summary>
	/// Interaction logic for DlgNDS_COVID19.xaml
	/// </summary>
	public partial class DlgNDS_COVID19 : BaseDlgEdit {
		public DlgNDS_COVID19()  {
			InitializeComponent();
		}

		public DlgNDS_COVID19(SaveObject aRec)
			: base(aRec) {
			InitializeComponent();
			var bCode = new Binding("TnvedCode"); bCode.Source = aRec;
			TextBlock_tnved.SetBinding(TextEdit.EditValueProperty, bCode);

			// Rate is bound to eCode, and the code is bound to TextBlock_tnved.
			var bName = new Binding("Rate"); bName.Source = aRec;
			this.eCode.SetBinding(TextEdit.EditValueProperty, bName);
		}


		private void button1_Click(object sender, RoutedEventArgs e) {
			DialogResult = true;
		}
	}
}
