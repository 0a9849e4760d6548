/*
 * Edits one regime record. Direction, code and name are shown read-only, while check boxes and
 * four code editors are bound two-way to the record itself, not to a copy. Each code editor's
 * button opens the kind-37 preference dictionary for one category (4 sbor, 1 duty, 2 excise, 3
 * NDS, matching the preference browser's tab codes) and copies the picked code into the record.
 * Clear buttons set a code to an empty string. OK and Cancel only set DialogResult, which closes
 * the dialog and becomes ShowDialog's result for the caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BaseDict;

using Sector.Core ;

using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Editors;



namespace Broker.SprDlg
{
    public partial class DlgRegimeEdit : BaseDlgEdit 
    {
        /// <summary>
        /// The record typed as sprRegimeRec; the pick and clear handlers set its code properties
        /// directly.
        /// </summary>
        sprRegimeRec data;
        public DlgRegimeEdit (): 
            base ()
        {
            InitializeComponent ();
        }

        public DlgRegimeEdit (SaveObject aRec)
            : base (aRec)
        {
            // Bindings are created after InitializeComponent because the named controls exist only
            // once the XAML has been loaded.
            data = (sprRegimeRec)aRec ;
            InitializeComponent ();

            // Each control gets a new Binding object, because WPF does not allow a Binding to be
            // changed after it has been used; changing b's Mode, Source or Path without a new
            // instance would throw.
            Binding b = new Binding ();

            // One-way: direction, code and name are for display only.
            b.Mode = BindingMode.OneWay ;
            b.Source = aRec ;
            b.Path = new PropertyPath ("Dir") ;
            txtDirection.SetBinding (TextBlock.TextProperty, b);
            
            b = new Binding ();
            b.Mode = BindingMode.OneWay ;
            b.Source = aRec ;
            b.Path = new PropertyPath ("Code") ;
            txtRegime.SetBinding (TextBlock.TextProperty, b);
            
            b = new Binding ();
            b.Mode = BindingMode.OneWay ;
            b.Source = aRec ;
            b.Path = new PropertyPath ("Name") ;
            txtDescription.SetBinding (TextBlock.TextProperty, b);

            b = new Binding ();
            // Two-way from here on: each check box writes its flag back to the record.
            b.Mode = BindingMode.TwoWay ;
            b.Source = aRec ;
            b.Path = new PropertyPath ("Sbor") ;
            chkSbor.SetBinding (CheckBox.IsCheckedProperty, b);

            b = new Binding ();
            b.Mode = BindingMode.TwoWay ;
            b.Source = aRec ;
            b.Path = new PropertyPath ("Duty") ;
            chkDuty.SetBinding (CheckBox.IsCheckedProperty, b);
            
            b = new Binding ();
            b.Mode = BindingMode.TwoWay ;
            b.Source = aRec ;
            b.Path = new PropertyPath("Excise") ;
            chkExice.SetBinding (CheckBox.IsCheckedProperty, b);

            b = new Binding ();
            b.Mode = BindingMode.TwoWay ;
            b.Source = aRec ;
            b.Path = new PropertyPath ("NDS") ;
            chkNDS.SetBinding (CheckBox.IsCheckedProperty, b);

            b = new Binding ();
            b.Mode = BindingMode.TwoWay ;
            b.Source = aRec ;
            b.Path = new PropertyPath ("SafeDuty") ;
            chkSafeDuty.SetBinding (CheckBox.IsCheckedProperty, b);

            b = new Binding();
            b.Mode = BindingMode.TwoWay;
            b.Source = aRec;
            b.Path = new PropertyPath("SborPrefCode");
            // The four code editors are bound two-way to the record's PrefCode properties. A value
            // set by a pick or clear handler reaches the editor when the record reports the
            // change.
            eSborPrefCode.SetBinding(ButtonEdit.EditValueProperty, b);

            b = new Binding();
            b.Mode = BindingMode.TwoWay;
            b.Source = aRec;
            b.Path = new PropertyPath("DutyPrefCode");
            eDutyPrefCode.SetBinding(ButtonEdit.EditValueProperty, b);

            b = new Binding();
            b.Mode = BindingMode.TwoWay;
            b.Source = aRec;
            b.Path = new PropertyPath("ExcisePrefCode");
            eExcisePrefCode.SetBinding(ButtonEdit.EditValueProperty, b);

            b = new Binding();
            b.Mode = BindingMode.TwoWay;
            b.Source = aRec;
            b.Path = new PropertyPath("NDSPrefCode");
            eNDSPrefCode.SetBinding(ButtonEdit.EditValueProperty, b);

            b = new Binding();
            b.Mode = BindingMode.TwoWay;
            b.Source = aRec;
            b.Path = new PropertyPath("AntiDump");
            chkAntideping.SetBinding(CheckBox.IsCheckedProperty, b);

            b = new Binding();
            b.Mode = BindingMode.TwoWay;
            b.Source = aRec;
            b.Path = new PropertyPath("Spec");
            chkSpecial.SetBinding(CheckBox.IsCheckedProperty, b);

            b = new Binding();
            b.Mode = BindingMode.TwoWay;
            b.Source = aRec;
            b.Path = new PropertyPath("SborSecondLine");
            chkSborSecondLine.SetBinding(CheckBox.IsCheckedProperty, b);

            b = new Binding();
            b.Mode = BindingMode.TwoWay;
            b.Source = aRec;
            b.Path = new PropertyPath("DutySecondLine");
            chkDutySecondLine.SetBinding(CheckBox.IsCheckedProperty, b);

            b = new Binding();
            b.Mode = BindingMode.TwoWay;
            b.Source = aRec;
            b.Path = new PropertyPath("ExciseSecondLine");
            chkExciseSecondLine.SetBinding(CheckBox.IsCheckedProperty, b);

            b = new Binding();
            b.Mode = BindingMode.TwoWay;
            b.Source = aRec;
            b.Path = new PropertyPath("NDSSecondLine");
            chkNDSSecondLine.SetBinding(CheckBox.IsCheckedProperty, b);
        }

        private void bCancel_Click (object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and becomes ShowDialog's return value.
            // In the preference browser's add, false removes the new row.
            DialogResult = false ;
        }

        private void bOK_Click (object sender, RoutedEventArgs e)
        {
            // True makes the preference browser save the record.
            DialogResult = true ;
        }

        private void eSborPrefCode_DefaultButtonClick (object sender, RoutedEventArgs e)
        {
            // The picker fills a blank item. Its Code is copied only when Exec returns true, so
            // cancelling the pick keeps the current value.
            g36Item pref = new g36Item(null);

            // Category 4 holds the sbor codes, the same code the preference browser loads on tab
            // 0.
            if (AppData.Dictionarys.GetDictionary(37, 4 ).Exec(pref))
            {
                data.SborPrefCode = pref.Code;
            }
        }

        private void eDutyPrefCode_DefaultButtonClick (object sender, RoutedEventArgs e)
        {
            g36Item pref = new g36Item(null);

            // Category 1 holds the duty codes.
            if (AppData.Dictionarys.GetDictionary(37, 1 ).Exec(pref))
            {
                data.DutyPrefCode = pref.Code;
            }
        }

        private void eExcisePrefCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            g36Item pref = new g36Item(null);

            // Category 2 holds the excise codes.
            if (AppData.Dictionarys.GetDictionary(37, 2).Exec(pref))
            {
                data.ExcisePrefCode = pref.Code;
            }
        }

        private void eNDSPrefCode_DefaultButtonClick (object sender, RoutedEventArgs e)
        {
            g36Item pref = new g36Item(null);

            // Category 3 holds the NDS codes.
            if (AppData.Dictionarys.GetDictionary(37, 3).Exec(pref))
            {
                data.NDSPrefCode = pref.Code;
            }
        }

        private void bClearSbroPrefCode_Click (object sender, RoutedEventArgs e)
        {
            // Clearing stores an empty string, not null; the other three clear buttons do the
            // same.
            data.SborPrefCode = "";
        }

        private void bClearDutyPrefCode_Click (object sender, RoutedEventArgs e)
        {
            data.DutyPrefCode = "";
        }

        private void bClearExcisePrefCode_Click (object sender, RoutedEventArgs e)
        {
            data.ExcisePrefCode = "";
        }

        private void bClearNDSPrefCode_Click (object sender, RoutedEventArgs e)
        {
            data.NDSPrefCode = "";
        }
    }
}
