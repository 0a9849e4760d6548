/*
 * A dictionary window that shows sprUnprovidedPGCCases records in a DevExpress grid. It maps the
 * base class's DataSource onto the grid's items and its SelectedRow onto the focused row.
 */
using System.Windows;
using System.Windows.Controls;
using Broker;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Grid;
using BaseDict;
using DevExpress.Xpf.Editors;

namespace Broker.SprDlg
{
	public partial class DlgUnprovidedPGCCases : BaseDictWindow
	{
		public DlgUnprovidedPGCCases()
		{
			InitializeComponent();
		}

		public DlgUnprovidedPGCCases(BaseDictionary aDict)
			: base(aDict)
		{
			InitializeComponent();
			// Only the dictionary-backed constructor hides the filter panel.
			view.ShowFilterPanelMode = ShowFilterPanelMode.Never;
		}

		public override System.ComponentModel.IBindingList DataSource
		{
			get
			{
				return grid.ItemsSource as System.ComponentModel.IBindingList;
			}
			set
			{
				grid.ItemsSource = value;
			}
		}

		public override object SelectedRow
		{
			get
			{
				return grid.GetFocusedRow();
			}
			set
			{
				// A value of any other type, or null, is ignored and leaves the current focus
				// unchanged.
				sprUnprovidedPGCCases rec = value as sprUnprovidedPGCCases;
				if (rec != null)
					view.FocusedRow = rec;
			}
		}

		private bool fIsModal;
		public override bool IsModal
		{
			get
			{
				return fIsModal;
			}
			set
			{
				fIsModal = value;
			}
		}
	}
}
