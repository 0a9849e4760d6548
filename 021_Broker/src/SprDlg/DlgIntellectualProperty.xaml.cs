/*
 * A dictionary window for intellectual-property records, showing a grid with an always-visible
 * filter panel and a search box. It has no OK or Cancel handling. Load runs once on the view's
 * Loaded event, and text typed into the grid is sent to the search box.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses.Spr;
using BaseDict;
using DevExpress.Xpf.Grid;

namespace Broker.SprDlg {
	/// <summary>
	/// Interaction logic for DlgIntellectualProperty.xaml
	/// </summary>
	public partial class DlgIntellectualProperty : BaseDictWindow {
		public DlgIntellectualProperty() {
			InitializeComponent();
		}
		public DlgIntellectualProperty(BaseDictionary aDict) : base(aDict) {
			InitializeComponent();
			view.ShowFilterPanelMode = ShowFilterPanelMode.ShowAlways;
		}

		public override System.ComponentModel.IBindingList DataSource {
			get {
				return grid.ItemsSource as IBindingList;
			}
			set {
				grid.ItemsSource = value;
			}
		}

		public override object SelectedRow {
			get {
				return grid.GetFocusedRow();
			}
			set {
				// Values that are not sprIntellectualProperty are ignored.
				sprIntellectualProperty aRec = value as sprIntellectualProperty;
				if (aRec != null) {
					view.FocusedRow = aRec;
				}
			}
		}

		bool loaded = false;
		bool fIsModal;
		public override bool IsModal {
			get {
				return fIsModal;
			}
			// This only stores the flag and changes no controls.
			set {
				fIsModal = value;
			}
		}

		private void Load() {

			if (loaded) return;

			grid.Focus();

			try {
				eSearchEdit.DataContext = view;
			}
			finally {
				// The flag is set in finally, so Load does not run again even if the binding
				// throws.
				loaded = true;
			}
		}

		private void view_Loaded(object sender, RoutedEventArgs e) {
			Load();
		}

		private void view_PreviewKeyDown(object sender, KeyEventArgs e) {
		}
		void view_TextInput(object sender, TextCompositionEventArgs e) {
			// Backspace trims the last character of the search text, other characters below code
			// 32 are ignored, and the rest are appended.
			if (e.Text == "\x8") { // backspace
				if (eSearchEdit?.Text?.Length > 0) {
					eSearchEdit.Text = eSearchEdit.Text.Substring(0, eSearchEdit.Text.Length - 1);
				}
				return;
			}

			string s = e.Text;
			if (eSearchEdit?.Text != null && !String.IsNullOrEmpty(s) && s[0] >= 32) { // ignore control chars
				eSearchEdit.Text += s;
			}
		}
	}
}
