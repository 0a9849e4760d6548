/*
 * User control for dimension units that opens a unit dialog when a hyperlink whose Tag holds a
 * Unit is clicked. The dialog uses the "Gabarity" dictionary, loaded for the date of the document
 * returned by GetDataSourceCallback. A confirmed selection is copied into that same Unit. The
 * ChooseUnitCallback property is exposed for hosts, but the click path shown here does its work
 * without it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BrokerDataClasses;
using BaseDict;
using Broker.SprDlg;

namespace Broker.GTD.R2.G31Components.Views
{
    /// <summary>
    /// Interaction logic for OverralDimensionsExpander.xaml
    /// </summary>
    public partial class OverralDimensionsExpander : UserControl
    {
        /// <summary>
        /// Supplies the document object whose date picks the dictionary version; it defaults to
        /// null.
        /// </summary>
        public static DependencyProperty GetDataSourceCallbackProperty =
            DependencyProperty.Register("GetDataSourceCallback", typeof(GetDataSourceDelegate),
            typeof(OverralDimensionsExpander), new PropertyMetadata(null));
        public static DependencyProperty ChooseUnitCallbackProperty =
            DependencyProperty.Register("ChooseUnitCallback", typeof(ChooseUnitDelegate),
            typeof(OverralDimensionsExpander), new PropertyMetadata(null));

        public GetDataSourceDelegate GetDataSourceCallback
        {
            get { return (GetDataSourceDelegate)GetValue(GetDataSourceCallbackProperty); }
            set { SetValue(GetDataSourceCallbackProperty, value); }
        }
        public ChooseUnitDelegate ChooseUnitCallback
        {
            get { return (ChooseUnitDelegate)GetValue(ChooseUnitCallbackProperty); }
            set { SetValue(ChooseUnitCallbackProperty, value); }
        }

        public delegate void ChooseUnitDelegate(Unit selectedUnit);
        /// <summary>
        /// Returns the current document object; its date drives the dictionary lookup.
        /// </summary>
        public delegate object GetDataSourceDelegate();

        public OverralDimensionsExpander()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Acts only when the sender is a Hyperlink whose Tag is a Unit; anything else is ignored.
        /// </summary>
        void OnChooseUnitClicked(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                Unit unit = hyperlink.Tag as Unit;
                if (unit != null)
                {
                    // With no callback set, null is passed to GetDocumentDate.
                    var dataSource = GetDataSourceCallback?.Invoke();
                    DateTime d = BrokerDataClasses.Service.GTDService.GetDocumentDate(dataSource as Sector.Core.SaveObject);
                    // The same name selects the dictionary ID and is given to the dialog, so both
                    // work on the same unit set.
                    DictionarysID id = UnitDictionaryContext.GetDictionaryID("Gabarity");
                    BaseDictionary baseDictionary = BrokerDataClasses.AppData.Dictionarys.GetDictionary((int)id, new object[] { d });

                    DlgUnitsWithSwitch dlg = new DlgUnitsWithSwitch(baseDictionary, "Gabarity", d, unit, false);
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dlg.Owner = BaseDictSettings.Owner;
                    // A unit with an empty or null code opens the dialog with nothing preselected.
                    if (!String.IsNullOrEmpty(unit.Code))
                        dlg.SelectedRow = baseDictionary.GetDictionaryRecord(unit);
                    // Only a true result with a selected row changes the unit; cancel leaves it as
                    // it was.
                    if (dlg.ShowDialog() == true)
                    {
                        if (dlg.SelectedRow != null)
                        {
                            // The Unit in the hyperlink's Tag is updated in place rather than
                            // replaced.
                            unit.Assign(dlg.SelectedRow);
                        }
                    }
                }
            }
        }
    }
}
