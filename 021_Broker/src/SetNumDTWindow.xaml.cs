/*
 * Runs a dialog that edits a declaration number through three editors bound two-way to the TO,
 * Date and Num members of a GA object. The caller should assign DataSource before setting
 * IsComplete to true, because that setter reads DataSource.StringValue into RegNum. OK returns
 * true only when the TO and number editors are filled and the composed number is unique. Cancel
 * always returns false, and it may first clear the completion flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Printing;
using MessageBox = System.Windows.MessageBox;

namespace Broker
{
  /// <summary>
  /// Логика взаимодействия для setnumdtwindow.xaml
  /// </summary>
  public partial class SetNumDTWindow : Window
  {
    private BrokerDataClasses.GA data;
    private bool fIsComplete;

    public SetNumDTWindow()
    {
      InitializeComponent();
      // The field already starts as false, so this call returns at once and does not touch RegNum
      // while DataSource is still unset.
      IsComplete = false;
    }

		public bool IsComplete
		{
			get{ return fIsComplete; }
			set
			{
        // Setting the same value again does nothing, so RegNum is written only when the flag
        // actually changes.
        if (fIsComplete == value) return;
			  fIsComplete = value;
			  if (fIsComplete)
			    RegNum.Text = DataSource.StringValue;
			  else RegNum.Text = "";
			}
		}

	  public bool IsOwned { get; set; }

    public BrokerDataClasses.GA DataSource
    {
      get { return data; }
      set
      {
        // Each assignment replaces the three bindings with new ones on the new object, so the
        // editors always follow the latest source.
        data = value;
        Binding toBinding = new Binding("TO");
        toBinding.Source = (object)data;
        toBinding.Mode = BindingMode.TwoWay;
        gA1.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, (BindingBase) toBinding);
        Binding dateBinding = new Binding("Date");
        dateBinding.Source = (object)data;
        dateBinding.Mode = BindingMode.TwoWay;
        gA2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, (BindingBase) dateBinding);
        Binding numBinding = new Binding("Num");
        numBinding.Source = (object) data;
        numBinding.Mode = BindingMode.TwoWay;
        gA3.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, (BindingBase) numBinding);
      }
    }

    private void ClassKeyUp(object sender, KeyEventArgs e)
    {
      // Enter moves focus to the next control, and marking the event handled stops any further
      // processing of the key.
      if (e.Key == Key.Return)
      {
				((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        e.Handled = true;
      }
    }

    private void bOK_Click(object sender, RoutedEventArgs e)
		{
			// gA1 holds TO and gA3 holds Num, so both parts must be present. The date editor is
			// not checked here.
			if (string.IsNullOrEmpty(gA1.Text) || string.IsNullOrEmpty(gA3.Text))
			{
				MessageBox.Show(this, "Не указан номер ДТ", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Stop);
				return;
			}
			// Uniqueness is checked on the composed StringValue of the bound object, not on the
			// raw editor texts.
			if (BrokerDataClasses.GTD.CheckNumUnique(data.StringValue))
				DialogResult = true;
			else
				MessageBox.Show(this, "В базе данных уже содержится декларация с указанным номером!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Stop);
    }

    private void bCancel_Click(object sender, RoutedEventArgs e)
    {
      // The status can be cleared only when the dialog was opened as complete and owned by the
      // current user, and only after the user confirms.
      if (fIsComplete)
      {
        if (!IsOwned)
        {
          MessageBox.Show(this, "Документ создан другим пользователем, очистить статус невозможно. При необходимости создайте копию.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Stop);
        }
        else
        {
          MessageBoxResult res = MessageBox.Show(this, "Вы действительно хотите очистить статус данной декларации?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
          if (res == MessageBoxResult.OK)
            fIsComplete = false;
        }
      }
      // This is reached on every path, so Cancel always closes with a false result whatever was
      // chosen above.
      DialogResult = false;
    }
  }
}
