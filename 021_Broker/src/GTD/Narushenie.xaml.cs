/*
 * Edits the four payment codes of a G36 record and a flag on its owning goods item, and
 * recalculates rates when that flag changes. Setting DataSource binds each editor two-way to the
 * Code of the Tax, Duty, Excise and NDS items. It also records the starting ExpExciseFlag of the
 * owning GTDGoody. F2, a double click or a link opens the matching lookup dictionary for that
 * item. When the control unloads, the recorded flag is compared with the current one to decide
 * whether rates must be recalculated.
 */
namespace Broker.GTD
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using BrokerDataClasses;
    using static BrokerDataClasses.AppData;
    using BrokerDataClasses.Service;
    using DevExpress.Xpf.Editors;
    using Sector.Core;
    using Utils = Broker.Utils;
    using System.Windows.Input;
    using BrokerDataClasses.Service.G47Recalc;

    /// <summary>Interaction logic for Narushenie.xaml</summary>
    public partial class eG36 : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G36), typeof(eG36), new PropertyMetadata(DataSourceChanged));
        /// <summary>
        /// Value of ExpExciseFlag at the moment DataSource was set; UserControl_Unloaded compares
        /// it with the current value.
        /// </summary>
        private bool fExpExise;

        public G36 DataSource
        {
            get { return (G36)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Rejects null, then rebinds every editor to the new record; the code passes no previous
        /// value, so changing the source replaces each binding.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eG36.DataSource не может быть null.");

            eG36 root = (eG36)sender;

            if (e.NewValue is G36)
            {
                G36 DataSource = (G36)e.NewValue;

                Binding b = new Binding("Code");
                b.Source = DataSource.Tax;
                b.Mode = BindingMode.TwoWay;
                root.eSbor.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = DataSource.Duty;
                b.Mode = BindingMode.TwoWay;
                root.ePos.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = DataSource.Excise;
                b.Mode = BindingMode.TwoWay;
                root.eAkc.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("Code");
                b.Source = DataSource.NDS;
                b.Mode = BindingMode.TwoWay;
                root.eNDS.SetBinding(TextEdit.EditValueProperty, b);
                // The flag checkbox only applies when the owner is a goods item; for any other
                // owner it is collapsed instead of bound.
                if (((SaveObject)DataSource).MainObject is GTDGoody)
                {
                    // Snapshot is read before the two-way binding exists, so any later toggle from
                    // the checkbox shows up as a difference at unload.
                    root.fExpExise = ((GTDGoody)((SaveObject)DataSource).MainObject).ExpExciseFlag;
                    b = new Binding("ExpExciseFlag");
                    b.Source = ((SaveObject)DataSource).MainObject;
                    b.Mode = BindingMode.TwoWay;
                    root.chkExpExciseFlag.SetBinding(CheckBox.IsCheckedProperty, b);
                }
                else
                {
                    root.chkExpExciseFlag.Visibility = Visibility.Collapsed;
                }
            }
            else
                throw new Exception("eG36.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        public eG36()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Maps an editor to its lookup handler and passes null arguments, which those handlers do
        /// not read; a sender outside the four editors does nothing.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == this.eSbor)
                linkS_Click(null, null);
            else if (sender == this.eNDS)
                linkNDS_Click(null, null);
            else if (sender == this.ePos)
                linkP_Click(null, null);
            else if (sender == this.eAkc)
                linkA_Click(null, null);
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                OpenGraf(sender);
            }
            // Enter pushes the sender's pending text into its binding before focus moves on, so
            // the typed value reaches the source immediately.
            if (e.Key == Key.Enter)
                if (Keyboard.FocusedElement != null)
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
        }

        /// <summary>
        /// Each link opens the SBOR dictionary with a different numeric selector and the record's
        /// FDate, targets the matching item, then puts focus back on that item's editor.
        /// </summary>
        private void linkS_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(DictionaryEnum.SBOR, 4, DataSource.FDate).Exec(DataSource.Tax, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eSbor);
        }

        private void linkP_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(DictionaryEnum.SBOR, 1, DataSource.FDate).Exec(DataSource.Duty, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ePos);
        }

        private void linkA_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(DictionaryEnum.SBOR, 2, DataSource.FDate).Exec(DataSource.Excise, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eAkc);
        }

        private void linkNDS_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(DictionaryEnum.SBOR, 3, DataSource.FDate).Exec(DataSource.NDS, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eNDS);
        }

        /// <summary>
        /// Needs Tag to hold a LayerManager; the as-cast gives null otherwise and the call throws.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }
        private void DblClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }
        /// <summary>
        /// Recalculates only on an actual change: for example, a flag that was false at binding and
        /// is true now triggers recalculation, while true to true does nothing.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataSource != null)
                if (((SaveObject)DataSource).MainObject is GTDGoody)
                    if (((GTDGoody)((SaveObject)DataSource).MainObject).ExpExciseFlag != fExpExise)
                    {
                        // G47RecalcRouting.UseNewMechanism chooses between requesting a
                        // recalculation and calling GetRates directly.
                        if (G47RecalcRouting.UseNewMechanism)
                            ((GTDGoody)((SaveObject)DataSource).MainObject).RequestG47Recalc(true);
                        else
                            ((GTDGoody)((SaveObject)DataSource).MainObject).GetRates(false);
                        // After the recalculation is started, the shared Rates.list_autorate is
                        // emptied and HideInformationMsg is reset.
                        Rates.list_autorate.Clear();
                        Rates.HideInformationMsg = false;
                    }
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(this.DataSource, "g36");
        }
    }
}
