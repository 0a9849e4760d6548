/*
 * Edits the transport section of a declaration record held in DataSource. Assigning DataSource
 * binds every editor to the record or to one of its sub-objects, and gives the four summary boxes
 * g4, g5, g10 and g13 one shared print template. The grid buttons edit the Vehicle collection, and
 * the delete buttons replace an emptied list with one new row. A summary box opens its detail
 * editor as a layer through fLayerManager on focus, link click, F2 or double-click. Other fields
 * open reference dictionaries, most of them dated by the document date.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Broker.Converters;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Spr;
using BrokerDataClasses.TDTransport;
using BrokerDataClasses.VidDoc;
using DevExpress.Xpf.Editors;
using RepoLibrary;
using Sector.Core;

namespace Broker.TransportDecl
{
    /// <summary>
    /// Interaction logic for TransportMain.xaml
    /// </summary>
    public partial class TransportMain : UserControl
    {
        /// <summary>
        /// Backing field for LayerManager, assigned from outside. The focus handlers and Open
        /// methods dereference it without a check, so it must be set before any summary box or link
        /// can receive focus.
        /// </summary>
        protected LayerManager fLayerManager;
        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set { fLayerManager = value; }
        }
        /// <summary>
        /// Created once in the constructor; its List is the fixed item source of ePurpose.
        /// </summary>
        readonly sprPurposes sprPurposes;
        public TransportMain()
        {
            InitializeComponent();
            sprPurposes = new sprPurposes();
            ePurpose.ItemsSource = sprPurposes.List;
        }

        #region DataSource
        /// <summary>
        /// The change callback runs on every assignment and rebuilds all bindings against the new
        /// record.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(TDTransportMain), typeof(TransportMain),
                                                                       new PropertyMetadata(DataSourceChanged));
        public TDTransportMain DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as TDTransportMain;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Rebinds each editor to the new TDTransportMain or to its sub-objects (RegNumber, Signer,
        /// Carrier, Route, CrewInfo, OperatingEquipment). Bindings without an explicit Mode use the
        /// target property's default mode. The ones marked TwoWay write edits back to the record.
        /// </summary>
        static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Fetched once per assignment and shared by g4, g5, g10 and g13. Each box selects its
            // own part through ComponentName.
            PrintTemplate pr = BrokerDataClasses.AppData.Report.GetTemplate(12);

            TransportMain ctrl = (TransportMain)sender;
            TDTransportMain vl = (TDTransportMain)e.NewValue;

            // Only chImport is bound. chExport has no binding and is kept opposite to chImport by
            // the two click handlers.
            ctrl.chImport.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsImport") { Source = vl });
            if (!vl.IsImport)
            {
                ctrl.chExport.IsChecked = true;
            }

            ctrl.eCustomsCode.SetBinding(TextEdit.EditValueProperty, new Binding("CustomsCode") { Source = vl.RegNumber });
            // The registration date editor reads IssueDate from vl.Signer, not from vl.RegNumber
            // like its neighbours.
            ctrl.eRegistrationDate.SetBinding(TextEdit.EditValueProperty, new Binding("IssueDate") { Source = vl.Signer });
            ctrl.eRegNumTransportModeCode.SetBinding(TextEdit.EditValueProperty, new Binding("RegTransportModeCode") { Source = vl.RegNumber });
            ctrl.eGTDNumber.SetBinding(TextEdit.EditValueProperty, new Binding("GTDNumber") { Source = vl.RegNumber });

            ctrl.eTransportModeCode.SetBinding(TextEdit.EditValueProperty, new Binding("TransportModeCode") { Source = vl });


            // The grid shows the record's own Vehicle list, the same collection that bAdd, bDelete
            // and bDeleteAll change.
            ctrl.gridTransport.ItemsSource = vl.Vehicle;

            ctrl.g4.PrintTemplate = pr;
            ctrl.g4.ComponentName = "g4_1";
            ctrl.g4.AddedText = PrintGTD.AddedText;

            ctrl.g4.SetBinding(HLTextBox.TextProperty, new Binding("StringValue") { Source = vl.Carrier, Mode = BindingMode.TwoWay });



            ctrl.g5.PrintTemplate = pr;
            ctrl.g5.ComponentName = "g5_2";
            ctrl.g5.AddedText = PrintGTD.AddedText;

            ctrl.g5.SetBinding(HLTextBox.TextProperty, new Binding("StringValue") { Source = vl.Route, Mode = BindingMode.TwoWay });

            ctrl.eCrewDescription.SetBinding(TextEdit.EditValueProperty, new Binding("CrewDescription") { Source = vl.CrewInfo, Mode = BindingMode.TwoWay });
            ctrl.eTotalMemberCount.SetBinding(TextEdit.EditValueProperty, new Binding("TotalMemberCount") { Source = vl.CrewInfo, Mode = BindingMode.TwoWay });

            ctrl.ePassQuantity.SetBinding(TextEdit.EditValueProperty, new Binding("PassQuantity") { Source = vl });

            ctrl.g10.PrintTemplate = pr;
            ctrl.g10.ComponentName = "g10";
            ctrl.g10.AddedText = PrintGTD.AddedText;

            ctrl.g10.SetBinding(HLTextBox.TextProperty, new Binding("StringValue") { Source = vl.OperatingEquipment, Mode = BindingMode.TwoWay });


            // Yes and No both read GoodsSign one way. NotConverter inverts it for No, so the pair
            // always shows opposite states. Clicking either box does not write back to the record.
            ctrl.chkGoodsSignYes.SetBinding(ToggleButton.IsCheckedProperty, new Binding("GoodsSign") { Source = vl.OperatingEquipment, Mode = BindingMode.OneWay });
            ctrl.chkGoodsSignNo.SetBinding(ToggleButton.IsCheckedProperty, new Binding("GoodsSign") { Source = vl.OperatingEquipment, Converter = new NotConverter(), Mode = BindingMode.OneWay });


            ctrl.eMoreInformation.SetBinding(TextEdit.EditValueProperty, new Binding("MoreInformation") { Source = vl });
            ctrl.chPassengers.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Passengers") { Source = vl });
            ctrl.chProvision.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Provision") { Source = vl });
            ctrl.chGoodsInfo.SetBinding(ToggleButton.IsCheckedProperty, new Binding("GoodsInfo") { Source = vl });
            ctrl.ePurpose.SetBinding(TextEdit.EditValueProperty, new Binding("Purpose") { Source = vl });

            ctrl.g13.PrintTemplate = pr;
            ctrl.g13.ComponentName = "g13";
            ctrl.g13.AddedText = PrintGTD.AddedText;

            ctrl.g13.SetBinding(HLTextBox.TextProperty, new Binding("StringValue") { Source = vl.Signer, Mode = BindingMode.TwoWay });
            // The delegate grid uses the record's CustomsDelegateList directly as its items.
            ctrl.gD.ItemsSource = vl.CustomsDelegateList;

        }
        #endregion

        /// <summary>
        /// IsChecked is bool?, so negating a null state gives null and leaves both boxes
        /// indeterminate.
        /// </summary>
        private void chImport_Click(object sender, RoutedEventArgs e)
        {
            chExport.IsChecked = !chImport.IsChecked;
        }

        private void chExport_Click(object sender, RoutedEventArgs e)
        {
            chImport.IsChecked = !chExport.IsChecked;
        }

        /// <summary>
        /// The new row is built from DataSource.MainObject, appended to the end of the list and
        /// focused, so the user can edit it at once.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            TransportMeans tm = new TransportMeans(DataSource.MainObject );
            DataSource.Vehicle.Add(tm);
            viewTransport.FocusedRow = tm;
        }

        /// <summary>
        /// Removes only the focused row and does nothing if no row is focused. Example: with one
        /// row, deleting it brings Count to 0, so a fresh row is added and focused; the grid is
        /// never left empty.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            TransportMeans tm = gridTransport.GetFocusedRow() as TransportMeans;
            if (tm != null)
            {
                DataSource.Vehicle.Remove(tm);
                if (DataSource.Vehicle.Count == 0)
                {
                    TransportMeans tmN = new TransportMeans(DataSource.MainObject);
                    DataSource.Vehicle.Add(tmN);
                    viewTransport.FocusedRow = DataSource.Vehicle[0];
                }
            }
        }

        /// <summary>
        /// With an empty list no confirmation is shown. After the user confirms, the list is
        /// cleared and one fresh row is added and focused, just as in bDelete.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.Vehicle.Count > 0)
            {
                MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    DataSource.Vehicle.Clear();
                    TransportMeans tm = new TransportMeans(DataSource.MainObject);
                    DataSource.Vehicle.Add(tm);
                    viewTransport.FocusedRow = DataSource.Vehicle[0];
                }
            }
        }

        /// <summary>
        /// Compares with true, so an indeterminate (null) state disables ePassQuantity just as
        /// unchecked does.
        /// </summary>
        private void chPassengers_Checked(object sender, RoutedEventArgs e)
        {
            ePassQuantity.IsEnabled = chPassengers.IsChecked == true;
        }

        private void linkRegNumTransportModeCode_Click(object sender, RoutedEventArgs e)
        {
            // The document date is passed to dictionary 13. Its lookup is applied to
            // DataSource.RegNumber.
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(13, dt).Exec(DataSource.RegNumber, null);
        }

        /// <summary>
        /// Needs a focused vehicle row, since the lookup is applied to that TransportMeans. Without
        /// one it returns before reading the document date.
        /// </summary>
        private void linkTransportMarkCode_Click(object sender, RoutedEventArgs e)
        {
            TransportMeans tm = gridTransport.GetFocusedRow() as TransportMeans;
            if (tm == null) return;
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(59, dt).Exec(tm, null);
        }

        /// <summary>
        /// Unlike the other vehicle lookups, dictionary 58 is requested without the document date.
        /// </summary>
        private void linkTransportKindCode_Click(object sender, RoutedEventArgs e)
        {
            TransportMeans tm = gridTransport.GetFocusedRow() as TransportMeans;
            if (tm == null) return;

            Dictionarys.GetDictionary(58).Exec(tm, null);
        }

        /// <summary>
        /// The lookup is applied to the focused row's Country object, not to the row itself.
        /// </summary>
        private void linkTransportCountry_Click(object sender, RoutedEventArgs e)
        {
            TransportMeans tm = gridTransport.GetFocusedRow() as TransportMeans;
            if (tm == null) return;
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(1, dt).Exec(tm.Country, null);
        }

        /// <summary>
        /// The focus handler ignores its arguments and checks only Keyboard.FocusedElement. So the
        /// click opens the layer only if link4 or g4 holds keyboard focus at that moment.
        /// </summary>
        private void link4_Click(object sender, RoutedEventArgs e)
        {
            canvas4_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Does nothing while fLayerManager.DoBack is true. Focus on link4 always opens the carrier
        /// layer. Focus on g4 opens it only if the active layer is not already an eShipping, so
        /// returning focus to g4 does not stack a second copy.
        /// </summary>
        private void canvas4_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack == false)
            {
                if (Keyboard.FocusedElement == link4)
                {
                    Open4();
                    return;
                }

                if (Keyboard.FocusedElement is FrameworkElement)
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g4 && fLayerManager.ActiveLayer.GetType() != typeof(eShipping))
                    {
                        Open4();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The new eShipping receives DataSource.Carrier through a one-way binding. After the layer
        /// is added, logical focus in the layer's focus scope moves to the nested eITN1.eRNN
        /// editor.
        /// </summary>
        private void Open4()
        {
            eShipping el = new eShipping();
            el.SetBinding(eShipping.DataSourceProperty, new Binding("Carrier") { Source = DataSource, Mode = BindingMode.OneWay });
            fLayerManager.AddLayer(20, 374, el, g4);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(el), el.eITN1.eRNN);
        }

        /// <summary>
        /// Uses the same dictionary 13 as linkRegNumTransportModeCode_Click, but applies it to the
        /// whole DataSource instead of RegNumber.
        /// </summary>
        private void linkTransportModeCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(13, dt).Exec(DataSource, null);
        }

        /// <summary>
        /// Like link4_Click, the result depends only on which element holds keyboard focus.
        /// </summary>
        private void link5_Click(object sender, RoutedEventArgs e)
        {
            canvas5_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Same guard pattern as canvas4_GotKeyboardFocus. Here the layer is eRoute, and g5 opens
        /// it only when an eRoute is not already active.
        /// </summary>
        private void canvas5_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack == false)
            {
                if (Keyboard.FocusedElement == link5)
                {
                    Open5();
                    return;
                }

                if (Keyboard.FocusedElement is FrameworkElement)
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g5 && fLayerManager.ActiveLayer.GetType() != typeof(eRoute))
                    {
                        Open5();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Binds eRoute one way to DataSource.Route and puts logical focus on its flight number
        /// editor.
        /// </summary>
        private void Open5()
        {
            eRoute el = new eRoute();
            el.SetBinding(eRoute.DataSourceProperty, new Binding("Route") { Source = DataSource, Mode = BindingMode.OneWay });
            fLayerManager.AddLayer(20, 449, el, g5);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(el), el.eFlightNumber);
        }



        private void link10_Click(object sender, RoutedEventArgs e)
        {
            canvas10_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// Same guard pattern. Here the eOperatingEquipment layer opens from link10, or from g10
        /// when that layer type is not already active.
        /// </summary>
        private void canvas10_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack == false)
            {
                if (Keyboard.FocusedElement == link10)
                {
                    Open10();
                    return;
                }

                if (Keyboard.FocusedElement is FrameworkElement)
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g10 && fLayerManager.ActiveLayer.GetType() != typeof(eOperatingEquipment))
                    {
                        Open10();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Goods-sign editing happens in this layer, since the checkboxes on the main form are
        /// one-way.
        /// </summary>
        private void Open10()
        {
            eOperatingEquipment el = new eOperatingEquipment();
            el.SetBinding(eOperatingEquipment.DataSourceProperty, new Binding("OperatingEquipment") { Source = DataSource, Mode = BindingMode.OneWay });

            fLayerManager.AddLayer(20, 542, el, g10);

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(el), el.chkGoodsSign);
        }

        /// <summary>
        /// Same guard pattern. Here the eSigner layer opens from link13, or from g13 when an
        /// eSigner is not already active.
        /// </summary>
        private void canvas13_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (fLayerManager.DoBack == false)
            {
                if (Keyboard.FocusedElement == link13)
                {
                    Open13();
                    return;
                }

                if (Keyboard.FocusedElement is FrameworkElement)
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;
                    if (fe == g13 && fLayerManager.ActiveLayer.GetType() != typeof(eSigner))
                    {
                        Open13();
                        return;
                    }
                }
            }
        }

        private void link13_Click(object sender, RoutedEventArgs e)
        {
            canvas13_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// The signer layer is added at other coordinates than the other three layers. Focus starts
        /// at the surname editor.
        /// </summary>
        private void Open13()
        {
            eSigner el = new eSigner();
            el.SetBinding(eSigner.DataSourceProperty, new Binding("Signer") { Source = DataSource, Mode = BindingMode.OneWay });

            fLayerManager.AddLayer(412, 695, el, g13);

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(el), el.ePersonSurname);
        }

        /// <summary>
        /// Enter moves focus to the next element in tab order. The event is marked handled so the
        /// editor does not process Enter itself. F2 opens whatever OpenGraf maps to the sender.
        /// </summary>
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
                return;
            }


            if (e.Key == Key.F2)
            {
                OpenGraf(sender);
            }
        }

        /// <summary>
        /// Picks an action by comparing the sender with each control in turn; the first match wins,
        /// and an unlisted sender does nothing. Code and name editors for mark, kind and
        /// nationality share one lookup. The summary boxes go through their focus handlers, so the
        /// DoBack and active-layer checks still apply.
        /// </summary>
        private void OpenGraf(Object sender)
        {
            if (sender == eCustomsCode)
            {
                linkCodeTO_Click(null, null);
                return;
            }

            if (sender == eRegNumTransportModeCode)
            {
                linkRegNumTransportModeCode_Click(null, null);
                return;
            }

            if (sender == eTransportModeCode)
            {
                linkTransportModeCode_Click(null, null);
                return;
            }

            if (sender == eTransportMarkCode || sender == eMark)
            {
                linkTransportMarkCode_Click(null, null);
                return;
            }

            if (sender == eTransportKindCode || sender == eG3Type)
            {
                linkTransportKindCode_Click(null, null);
                return;
            }

            if (sender == eTransportNationalityCode || sender == eTransportNationalityName)
            {
                linkTransportCountry_Click(null, null);
                return;
            }

            if (sender == g4)
            {
                canvas4_GotKeyboardFocus(null, null);
                return;
            }

            if (sender == g5)
            {
                canvas5_GotKeyboardFocus(null, null);
                return;
            }

            if (sender == g10)
            {
                canvas10_GotKeyboardFocus(null, null);
                return;
            }

            if (sender == g13)
            {
                canvas13_GotKeyboardFocus(null, null);
                return;
            }
        }

        /// <summary>
        /// Dictionary 14 takes an extra argument (570) together with the document date. After the
        /// lookup, logical focus moves to eRegistrationDate, so input continues with the next
        /// field.
        /// </summary>
        private void linkCodeTO_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(14, 570, dt).Exec(DataSource.RegNumber, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eRegistrationDate);
        }

        /// <summary>
        /// Double-click routes through the same sender mapping as F2.
        /// </summary>
        private void Class_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }
    }
}
