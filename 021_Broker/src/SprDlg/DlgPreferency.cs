/*
 * Edit dialog for preference records that refuses editing. Both constructors show a stop message,
 * and the SaveObject constructor closes the dialog with a false result as soon as it loads. The OK
 * handler accepts only when the KAZ box is checked. Two further handlers pass fData to the
 * dictionary that GetDictionary(42) returns, or empty its PaymentSpecific.
 */
using BaseDict;
using BrokerDataClasses.Spr;
using CommonControl;
using Sector.Core;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логика взаимодействия для DlgPreferency.xaml
    /// </summary>
    public partial class DlgPreferency : BaseDlgEdit
    {
        public class VidInfo
        {
            public int Key { get; set; }
            public string Name { get; set; }
        }

        private sprPreferencyRec fData;
        private BindingList<VidInfo> fVidList;

        public DlgPreferency()
        {
            MessageBox.Show("Редактирование справочника запрещено.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Stop);
            DialogResult = true;
        }

        public DlgPreferency(SaveObject aRec)
            : base(aRec)
        {
            MessageBox.Show("Редактирование справочника запрещено.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Stop);
            // DialogResult can be set only once the window is showing as a dialog, so it is set in
            // Loaded; that closes the window with false.
            Loaded += (s, e) => DialogResult = false;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, so both an unchecked box and an indeterminate (null) one block
            // acceptance.
            if (cbKAZ.IsChecked != true)
            {
                MessageBox.Show("Установите флажок  KAZ");
                return;
            }

            DialogResult = true;
        }

        private void ePaymentSpecific_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(42).Exec(fData, null);
        }

        private void bClearPaymentSpecific_Click(object sender, RoutedEventArgs e)
        {
            fData.PaymentSpecific = "";
        }
    }
}
