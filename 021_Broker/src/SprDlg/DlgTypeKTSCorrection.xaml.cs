/*
 * Edits a KTS correction type as six coded parts, each chosen from its own list in a dictionary
 * fetched by number. Once the window has loaded, Init hands the selected row's Value to a shared
 * value object and binds six combo boxes to its P1–P6 properties. The OK button, or a double-click
 * in the view, checks all six parts in order. It then returns the value object through SelectedRow
 * and OnOkClicked before closing the window.
 */
using System;
using System.Windows;
using System.ComponentModel;
using BaseDict;
using SDT=BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace Broker.SprDlg
{

	/// <summary>
	/// Interaction logic for DlgTypeKTSCorrection.xaml
	/// </summary>
	public partial class DlgTypeKTSCorrection : BaseDictWindow
	{
		private bool fIsModal;

		/// <summary>
		/// One value object per window, shared by the bindings made in Init and by the checks in
		/// bOK_Click, so both always refer to the same instance.
		/// </summary>
		sprTypeKTSCorrectionValue v = new sprTypeKTSCorrectionValue();

		public DlgTypeKTSCorrection()
		{
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(DlgTypeKTSCorrection_Loaded);
		}

		/// <summary>
		/// Both constructors make the setup wait for Loaded, presumably so SelectedRow is assigned
		/// by then.
		/// </summary>
		public DlgTypeKTSCorrection(BaseDictionary aDict)
			: base(aDict)
		{
			this.Loaded += new RoutedEventHandler(DlgTypeKTSCorrection_Loaded);
			InitializeComponent();
		}

		void DlgTypeKTSCorrection_Loaded(object sender, RoutedEventArgs e)
		{
			Init();
		}

		public override IBindingList DataSource { get; set; }
		public override object SelectedRow { get; set; }

		/// <summary>
		/// SelectedRow must hold an SDT.KTS.TypeKTSCorrection when this runs, because a null or
		/// different row makes the cast throw. The dictionary is cast to sprTypeKTSCorrection the
		/// same way, and its List1–List6 feed the six boxes in matching order.
		/// </summary>
		private void Init()
		{
			sprTypeKTSCorrection dict = (sprTypeKTSCorrection)BrokerDataClasses.AppData.Dictionarys.GetDictionary(32);
			// FullCode is assigned before any binding is made, so the bindings read P1–P6 only
			// after the row's value has been given to v.
			v.FullCode = ((SDT.KTS.TypeKTSCorrection)SelectedRow).Value;
			comboBoxEdit1.SetBinding(ComboBoxEdit.EditValueProperty, new System.Windows.Data.Binding() { Source = v, Path = new PropertyPath("P1") });
			// The box's edit value is the Code of the chosen item rather than the item itself, and
			// the same setup repeats for every box below.
			comboBoxEdit1.ValueMember = "Code";
			comboBoxEdit1.ItemsSource = dict.List1;

			comboBoxEdit2.SetBinding(ComboBoxEdit.EditValueProperty, new System.Windows.Data.Binding() { Source = v, Path = new PropertyPath("P2") });
			comboBoxEdit2.ValueMember = "Code";
			comboBoxEdit2.ItemsSource = dict.List2;

			comboBoxEdit3.SetBinding(ComboBoxEdit.EditValueProperty, new System.Windows.Data.Binding() { Source = v, Path = new PropertyPath("P3") });
			comboBoxEdit3.ValueMember = "Code";
			comboBoxEdit3.ItemsSource = dict.List3;

			comboBoxEdit4.SetBinding(ComboBoxEdit.EditValueProperty, new System.Windows.Data.Binding() { Source = v, Path = new PropertyPath("P4") });
			comboBoxEdit4.ValueMember = "Code";
			comboBoxEdit4.ItemsSource = dict.List4;

			comboBoxEdit5.SetBinding(ComboBoxEdit.EditValueProperty, new System.Windows.Data.Binding() { Source = v, Path = new PropertyPath("P5") });
			comboBoxEdit5.ValueMember = "Code";
			comboBoxEdit5.ItemsSource = dict.List5;

			comboBoxEdit6.SetBinding(ComboBoxEdit.EditValueProperty, new System.Windows.Data.Binding() { Source = v, Path = new PropertyPath("P6") });
			comboBoxEdit6.ValueMember = "Code";
			comboBoxEdit6.ItemsSource = dict.List6;

		}


		/// <summary>
		/// A modal window shows OK and gives the other button a cancel caption, while a non-modal
		/// one hides OK and gives that button a close caption instead.
		/// </summary>
		public override bool IsModal
		{
			get
			{
				return fIsModal;
			}
			set
			{
				fIsModal = value;
				if (fIsModal)
				{
					bOK.Visibility = Visibility.Visible;
					bCancel.Content = "Отмена";
				}
				else
				{
					bOK.Visibility = Visibility.Hidden;
					bCancel.Content = "Закрыть";
				}
			}
		}

		/// <summary>
		/// Checks P1 to P6 in order and stops at the first empty one, showing a warning and moving
		/// focus to its box. For example, with P1 and P2 filled but P3 empty, only the third box's
		/// message appears and P4–P6 are not checked.
		/// </summary>
		private void bOK_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(v.P1))
			{
				MessageBox.Show("Не выбрано значение для элемента 1!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				comboBoxEdit1.Focus();
				return;
			}

			if (string.IsNullOrEmpty(v.P2))
			{
				MessageBox.Show("Не выбран первый знак для элемента 2!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				comboBoxEdit2.Focus();
				return;
			}
			if (string.IsNullOrEmpty(v.P3))
			{
				MessageBox.Show("Не выбран второй знак для элемента 2!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				comboBoxEdit3.Focus();
				return;
			}
			if (string.IsNullOrEmpty(v.P4))
			{
				MessageBox.Show("Не выбран третий знак для элемента 2!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				comboBoxEdit4.Focus();
				return;
			}
			if (string.IsNullOrEmpty(v.P5))
			{
				MessageBox.Show("Не выбран четвертый знак для элемента 2!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				comboBoxEdit5.Focus();
				return;
			}

			if (string.IsNullOrEmpty(v.P6))
			{
				MessageBox.Show("Не выбран первый знак для элемента 3!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				comboBoxEdit6.Focus();
				return;
			}


			// SelectedRow is replaced by the value object rather than the grid row it was loaded
			// from, and it is set before OnOkClicked so that anything notified there can already
			// read it.
			SelectedRow = v;
			OnOkClicked(EventArgs.Empty);
			this.Close();

		}

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Passing nulls works because bOK_Click never reads its arguments, so a double-click runs
		/// exactly the same checks as the OK button.
		/// </summary>
		private void view_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			bOK_Click(null, null);
		}

	}
}
