/*
 * Edits a packaging unit record by binding its Code and Name to two text editors. Only the
 * constructor that takes a record sets up these bindings, and the button simply confirms the
 * dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using SDT=BrokerDataClasses;

using BaseDict;
using Broker;
using Sector.Core;
using DevExpress.Xpf.Editors;

namespace Broker.SprDlg
{
	/// <summary>
	/// Interaction logic for DlgUnitPack.xaml
	/// </summary>
	public partial class DlgUnitPack : BaseDlgEdit
	{
		public DlgUnitPack()
		{
			InitializeComponent();

		}

		public DlgUnitPack(SaveObject aRec)
			: base(aRec)
		{
			InitializeComponent();

			eCode.SetBinding(TextEdit.EditValueProperty, new Binding("Code") { Source = aRec });
			eName.SetBinding(TextEdit.EditValueProperty, new Binding("Name") { Source = aRec });
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes a window opened with ShowDialog and reports true, and no
			// fields are checked before that.
			DialogResult = true;
		}
	}
}
