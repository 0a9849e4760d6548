/*
 * User control that shows GoodsTraceabilityMeasureDetails through the G31_15_DataSource dependency
 * property and lets the user pick a measurement unit. A hyperlink whose Tag holds a Unit opens a
 * unit dialog over the "Traceability" dictionary. The dictionary is loaded for the date of the
 * document returned by GetDataSourceCallback. A confirmed choice is copied into that same Unit
 * object. Pressing Enter moves keyboard focus to the next element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses;
using Sector.Core;
using BrokerDataClasses.R2;
using BrokerDataClasses.Service;
using BaseDict;
using Broker.SprDlg;

namespace Broker.GTD.R2.G31Components.Views
{
    /// <summary>
    /// Interaction logic for G31_15_R2_Expander.xaml
    /// </summary>
    public partial class G31_15_R2_Expander : UserControl
    {
        /// <summary>
        /// Callback signature for choosing a unit; it is exposed as a dependency property, and the
        /// click handler below does not depend on it.
        /// </summary>
        public delegate void ChooseUnitDelegate(Unit unit);
        public static DependencyProperty G31_15_DataSourceProperty =
            DependencyProperty.Register("G31_15_DataSource", typeof(GoodsTraceabilityMeasureDetails),
            typeof(G31_15_R2_Expander), new FrameworkPropertyMetadata(null));

        public GoodsTraceabilityMeasureDetails G31_15_DataSource
        {
            get { return (GoodsTraceabilityMeasureDetails) GetValue(G31_15_DataSourceProperty);}
            set { SetValue(G31_15_DataSourceProperty, value); }
        }

        /// <summary>
        /// Returns the object whose document date selects which version of the unit dictionary is
        /// loaded.
        /// </summary>
        public delegate object GetDataSourceDelegate();
        public static DependencyProperty ChooseUnitCallbackProperty =
            DependencyProperty.Register("ChooseUnitCallback", typeof(ChooseUnitDelegate),
            typeof(G31_15_R2_Expander), new FrameworkPropertyMetadata(null));
        public static DependencyProperty GetDataSourceCallbackProperty =
            DependencyProperty.Register("GetDataSourceCallback", typeof(GetDataSourceDelegate),
            typeof(G31_15_R2_Expander), new FrameworkPropertyMetadata(null));
        public ChooseUnitDelegate ChooseUnitCallback
        {
            get { return (ChooseUnitDelegate) GetValue(ChooseUnitCallbackProperty); }
            set { SetValue(ChooseUnitCallbackProperty, value); }
        }
        public GetDataSourceDelegate GetDataSourceCallback
        {
            get { return (GetDataSourceDelegate)GetValue(GetDataSourceCallbackProperty); }
            set { SetValue(GetDataSourceCallbackProperty, value); }
        }

        public G31_15_R2_Expander()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless the sender is a Hyperlink whose Tag is a Unit.
        /// </summary>
        void OnChooseUnitClicked(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                Unit unit = hyperlink.Tag as Unit;
                if (unit != null)
                {
                    // With no callback set, dataSource is null, and that null is what
                    // GetDocumentDate receives.
                    var dataSource = GetDataSourceCallback?.Invoke();
                    DateTime d = GTDService.GetDocumentDate(dataSource as SaveObject);
                    DictionarysID id = UnitDictionaryContext.GetDictionaryID("Traceability");
                    // The document date is the only argument to the dictionary lookup, so the
                    // units offered are the ones matching that date.
                    BaseDictionary baseDictionary = BrokerDataClasses.AppData.Dictionarys.GetDictionary((int)id, new object[] { d });

                    DlgUnitsWithSwitch dlg = new DlgUnitsWithSwitch(baseDictionary, "Traceability", d, unit, false);
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dlg.Owner = BaseDictSettings.Owner;
                    // The current record is preselected only when the unit already has a code; an
                    // empty or null code opens the dialog with no selection.
                    if(!String.IsNullOrEmpty(unit.Code))
                        dlg.SelectedRow = baseDictionary.GetDictionaryRecord(unit);
                    // ShowDialog returns a nullable bool, so cancel (false) or null leaves the
                    // unit unchanged.
                    if(dlg.ShowDialog() == true)
                    {
                        if (dlg.SelectedRow != null)
                        {
                            // Assign updates the Unit held in the hyperlink's Tag in place rather
                            // than replacing it.
                            unit.Assign(dlg.SelectedRow);
                        }
                    }
                }
            }
        }


        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter with some element focused is handled; the event is not marked Handled, so
            // other handlers still see it.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null) //PROD-4460
            {
                // Push the editor's value to its source before moving focus.
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
