/*
 * User control for timber information whose hyperlinks let the user pick a unit from the "Wood"
 * dictionary. The dictionary is loaded for the date of the document returned by
 * GetDataSourceCallback. A confirmed selection is copied into the Unit stored in the clicked
 * hyperlink's Tag. It also exposes CharacterCasing (default Normal) and IsExpanderOpen (default
 * false) as bindable dependency properties for its XAML.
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
    /// Interaction logic for TimberInformationExpander.xaml
    /// </summary>
    public partial class TimberInformationExpander : UserControl
    {
        /// <summary>
        /// Holds an optional unit-choice delegate; it defaults to null.
        /// </summary>
        public static DependencyProperty ChooseUnitCallbackProperty =
            DependencyProperty.Register("ChooseUnitCallback", typeof(ChooseUnitDelegate),
            typeof(TimberInformationExpander), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to null, in which case the click handler passes a null document to
        /// GetDocumentDate.
        /// </summary>
        public static DependencyProperty GetDataSourceCallbackProperty =
            DependencyProperty.Register("GetDataSourceCallback", typeof(GetDataSourceDelegate),
            typeof(TimberInformationExpander), new PropertyMetadata(null));

        public ChooseUnitDelegate ChooseUnitCallback
        {
            get { return (ChooseUnitDelegate)GetValue(ChooseUnitCallbackProperty); }
            set { SetValue(ChooseUnitCallbackProperty, value); }
        }
        public GetDataSourceDelegate GetDataSourceCallback
        {
            get { return (GetDataSourceDelegate)GetValue(GetDataSourceCallbackProperty); }
            set { SetValue(GetDataSourceCallbackProperty, value); }
        }

        /// <summary>
        /// Defaults to Normal, so entered text keeps its case unless a host changes it.
        /// </summary>
        public static DependencyProperty CharacterCasingProperty
            = DependencyProperty.Register("CharacterCasing", typeof(CharacterCasing), typeof(TimberInformationExpander), new PropertyMetadata(CharacterCasing.Normal));
        public CharacterCasing CharacterCasing
        {
            get { return (CharacterCasing)GetValue(CharacterCasingProperty); }
            set { SetValue(CharacterCasingProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so the expander starts closed unless a binding or host sets it.
        /// </summary>
        public static DependencyProperty IsExpanderOpenProperty
            = DependencyProperty.Register("IsExpanderOpen", typeof(bool), typeof(TimberInformationExpander), new PropertyMetadata(false));
        public bool IsExpanderOpen
        {
            get { return (bool)GetValue(IsExpanderOpenProperty); }
            set { SetValue(IsExpanderOpenProperty, value); }
        }

        public delegate void ChooseUnitDelegate(Unit selectedUnit); 
        /// <summary>
        /// Returns the current document object, used only to find its date.
        /// </summary>
        public delegate object GetDataSourceDelegate();

        public TimberInformationExpander()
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
                    var dataSource = GetDataSourceCallback?.Invoke();
                    DateTime d = BrokerDataClasses.Service.GTDService.GetDocumentDate(dataSource as Sector.Core.SaveObject);
                    // The "Wood" name is used both to find the dictionary ID and to build the
                    // dialog, and the two must match.
                    DictionarysID id = UnitDictionaryContext.GetDictionaryID("Wood");
                    // The document date is the only argument, so the units listed are the ones in
                    // force on that date.
                    BaseDictionary baseDictionary = BrokerDataClasses.AppData.Dictionarys.GetDictionary((int)id, new object[] { d });

                    DlgUnitsWithSwitch dlg = new DlgUnitsWithSwitch(baseDictionary, "Wood", d, unit, false);
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dlg.Owner = BaseDictSettings.Owner;
                    // The unit's current record is preselected only when it already has a
                    // non-empty code.
                    if(!String.IsNullOrEmpty(unit.Code))
                        dlg.SelectedRow = baseDictionary.GetDictionaryRecord(unit);
                    // A false or null dialog result leaves the unit untouched.
                    if(dlg.ShowDialog() == true)
                    {
                        if (dlg.SelectedRow != null)
                        {
                            // Assign copies the chosen row into the existing Unit object rather
                            // than creating a new one.
                            unit.Assign(dlg.SelectedRow);
                        }
                    }
                }
            }
        }

    }
}
