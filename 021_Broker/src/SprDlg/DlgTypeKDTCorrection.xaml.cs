/*
 * Picker window that builds a type code from five separate selections. Init loads one dictionary
 * from the shared application dictionaries and gives each of five combos its own list, binding
 * each combo's chosen Code into a property P2 to P6 of a single value object. The OK handler
 * requires all five properties to be set, then publishes that object as SelectedRow, raises the OK
 * event and closes. The IsModal setter decides whether an OK button is shown at all.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Sector.Core;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Editors;

namespace Broker.SprDlg
{
    /// <summary>
    /// Interaction logic for DlgTypeKDTCorrection.xaml
    /// </summary>
    public partial class DlgTypeKDTCorrection : BaseDict.BaseDictWindow
    {
        #region Fields

        /// <summary>
        /// Backing field for IsModal; the setter also adjusts the buttons, so assign through the
        /// property.
        /// </summary>
        private bool fIsModal = false;

        #endregion

        #region Properties
        public override IBindingList DataSource { get; set; }

        public override object SelectedRow { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Here Init runs right after the XAML is loaded, whereas the dictionary-based constructor
        /// postpones it to the Loaded event.
        /// </summary>
        public DlgTypeKDTCorrection()
        {
            InitializeComponent();
            Init();
        }

        public DlgTypeKDTCorrection(BaseDict.BaseDictionary aDict)
            : base(aDict)
        {
            Loaded += new RoutedEventHandler(DlgTypeKDTCorrection_Loaded);
            InitializeComponent();
            
        }
        #endregion

        #region Methods
        /// <summary>
        /// Single value object that all five combos write into; it is handed out unchanged as
        /// SelectedRow on OK, so the caller receives this same instance.
        /// </summary>
        BrokerDataClasses.Spr.sprTypeKDTCorrectionValue v = new BrokerDataClasses.Spr.sprTypeKDTCorrectionValue();
        void DlgTypeKDTCorrection_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }
        private void Init()
        {
            // Dictionary 53 is cast to sprTypeKDTCorrection; each combo below is fed one of its
            // lists List2 to List6.
            BrokerDataClasses.Spr.sprTypeKDTCorrection sp = (BrokerDataClasses.Spr.sprTypeKDTCorrection)BrokerDataClasses.AppData.Dictionarys.GetDictionary(53);

            Binding b = new Binding("P2");
            b.Source = v;
            comboBoxEdit2.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
            // ValueMember "Code" means the binding stores the selected item's Code string in v,
            // which is what bOK_Click tests for emptiness.
            comboBoxEdit2.ValueMember = "Code";
            comboBoxEdit2.ItemsSource = sp.List2;


            b = new Binding("P3");
            b.Source = v;
            comboBoxEdit3.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
            comboBoxEdit3.ValueMember = "Code";
            comboBoxEdit3.ItemsSource = sp.List3;

            b = new Binding("P4");
            b.Source = v;
            comboBoxEdit4.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
            comboBoxEdit4.ValueMember = "Code";
            comboBoxEdit4.ItemsSource = sp.List4;

            b = new Binding("P5");
            b.Source = v;
            comboBoxEdit5.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
            comboBoxEdit5.ValueMember = "Code";
            comboBoxEdit5.ItemsSource = sp.List5;

            b = new Binding("P6");
            b.Source = v;
            comboBoxEdit6.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
            comboBoxEdit6.ValueMember = "Code";
            comboBoxEdit6.ItemsSource = sp.List6;
        }

        #endregion

        #region Events
        public override bool IsModal
        {
            get
            {
                return fIsModal;
            }

            set
            {
                fIsModal = value;
                // Hidden rather than Collapsed keeps the OK button's layout space, and the cancel
                // button's caption switches between a cancel label in modal use and a close label
                // otherwise.
                if (fIsModal)
                {
                    bOK.Visibility = System.Windows.Visibility.Visible;
                    bCancel.Content = "Отмена";
                }
                else
                {
                    bOK.Visibility = System.Windows.Visibility.Hidden;
                    bCancel.Content = "Закрыть";
                }
            }
        }

        /// <summary>
        /// The five checks run in the order P2 to P6; the first empty one shows its message,
        /// focuses the matching combo and stops, so the user fixes one position at a time.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(v.P2))
            {
                MessageBox.Show("Не выбран первый знак для элемента 1!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                comboBoxEdit2.Focus();
                return;
            }

            if (string.IsNullOrEmpty(v.P3))
            {
                MessageBox.Show("Не выбран второй знак для элемента 1!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                comboBoxEdit3.Focus();
                return;
            }

            if (string.IsNullOrEmpty(v.P4))
            {
                MessageBox.Show("Не выбран третий знак для элемента 1!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                comboBoxEdit4.Focus();
                return;
            }

            if (string.IsNullOrEmpty(v.P5))
            {
                MessageBox.Show("Не выбран четвертый знак для элемента 1!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                comboBoxEdit5.Focus();
                return;
            }
            if (string.IsNullOrEmpty(v.P6))
            {
                MessageBox.Show("Не выбран первый знак для элемента 2!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                comboBoxEdit6.Focus();
                return;
            }

            // SelectedRow must be assigned before OnOkClicked so handlers of the OK event can read
            // the finished value.
            SelectedRow = v;
            OnOkClicked(EventArgs.Empty);
            Close();
        }
        #endregion

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Double-clicking runs the same checks as the OK button; passing nulls is harmless because
        /// bOK_Click never reads its arguments.
        /// </summary>
        private void view_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            bOK_Click(null, null);
        }

    }
}
