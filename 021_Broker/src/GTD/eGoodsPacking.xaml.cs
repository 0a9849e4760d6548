/*
 * A WPF user control that edits the packing of a goods item. Setting DataSource binds the package
 * type, quantity and package fields two-way, three summary strings one-way, and
 * DeclarationScope.ResolutionProperty on the control, then applies the package-type rules. The
 * package type combo is filled from dictionary 3, and its selected index decides which fields are
 * enabled and which unused data values are cleared. The summary fields open a GoodsPackInfo layer
 * through the LayerManager held in Tag, bound to one of three DataSource lists. Casing of four
 * text fields follows the AllowLowerCase print setting, subscribed in the constructor and
 * unsubscribed on Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CommonControl;
using System.ComponentModel;
using DevExpress.Xpf.Editors;

namespace Broker.GTD
{
    public partial class eGoodsPacking : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty;
        static eGoodsPacking()
        {
            PropertyMetadata meta = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.GoodsPacking), typeof(eGoodsPacking), meta);
        }
        public BrokerDataClasses.GoodsPacking DataSource
        {
            get { return GetValue(DataSourceProperty) as BrokerDataClasses.GoodsPacking; }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// The same rules apply as for the other editors: null throws, a foreign type throws with
        /// its full name, and any other value rebinds every field.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eGoodsPacking.DataSource не может быть null.");
            if (e.NewValue is BrokerDataClasses.GoodsPacking)
            {
                eGoodsPacking thisElement = (eGoodsPacking)sender;
                BrokerDataClasses.GoodsPacking ngv = (BrokerDataClasses.GoodsPacking)e.NewValue;

                Binding b = new Binding("PackageTypeCode");
                b.Source = ngv;
                b.Mode = BindingMode.TwoWay;
                thisElement.ePackageTypeCode.SetBinding(ComboBox.TextProperty, b);

                b = new Binding("PackageQuantity");
                b.Source = ngv;
                b.Mode = BindingMode.TwoWay;
                thisElement.ePackageQuantity.SetBinding(NumericEdit.EditValueProperty, b);

                b = new Binding("PakagePartQuantity");
                b.Source = ngv;
                b.Mode = BindingMode.TwoWay;
                thisElement.ePakagePartQuantity.SetBinding(NumericEdit.EditValueProperty, b);

                b = new Binding("VidPakage");
                b.Source = ngv;
                b.Mode = BindingMode.TwoWay;
                thisElement.ePakageCode.SetBinding(TextBox.TextProperty, b);

                b = new Binding("CodeVidPakage");
                b.Source = ngv;
                b.Mode = BindingMode.TwoWay;
                thisElement.ePakageKind.SetBinding(TextBox.TextProperty, b);

                // The three summary strings are read-only views. The lists behind them are edited
                // in the GoodsPackInfo layers that OpenGraf opens.
                b = new Binding("ChoiseInformationListStr");
                b.Source = ngv;
                b.Mode = BindingMode.OneWay;
                thisElement.eGoodsPackaging.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("UnitPackListStr");
                b.Source = ngv;
                b.Mode = BindingMode.OneWay;
                thisElement.eIndGoodsPackaging.SetBinding(TextEdit.EditValueProperty, b);

                b = new Binding("PalleteInformationListStr");
                b.Source = ngv;
                b.Mode = BindingMode.OneWay;
                thisElement.eGoodsPallette.SetBinding(TextBox.TextProperty, b);

                // The path climbs two MainObject levels from the packing object to reach
                // Resolution. The value is bound onto this control itself, not onto a child
                // editor.
                b = new Binding("MainObject.MainObject.Resolution");
                b.Source = ngv;
                b.Mode = BindingMode.OneWay;
                BindingOperations.SetBinding(thisElement, DeclarationScope.ResolutionProperty, b);                

                // Applies the rules for the combo's current index to the new DataSource. This can
                // write to it: with index 0, PakagePartQuantity becomes 0 and VidPakage becomes
                // null. With no selection (index -1), nothing changes.
                thisElement.ePackageTypeCode_SelectionChanged(null, null);
            }
            else
                throw new Exception("eGoodsPacking.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        public eGoodsPacking()
        {
            InitializeComponent();

            // The combo's item order is what the SelectedIndex cases in
            // ePackageTypeCode_SelectionChanged depend on.
            ePackageTypeCode.ItemsSource = BrokerDataClasses.AppData.Dictionarys.GetDictionary(3).List;
            // PrintProperty is shared application state, so this subscription keeps the control
            // referenced until Unloaded removes it. The removal matches by target and method, so a
            // new delegate instance works.
            BrokerDataClasses.AppData.Properties.PrintProperty.PropertyChanged += new PropertyChangedEventHandler(PrintProperty_PropertyChanged);
            Unloaded += new RoutedEventHandler(EG31_Unloaded);
            // Applies the current casing once at start, because PropertyChanged only reports later
            // changes.
            SetCharacterCasing();
        }

        private void PrintProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AllowLowerCase")
                SetCharacterCasing();
        }
        void EG31_Unloaded(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Properties.PrintProperty.PropertyChanged -= new PropertyChangedEventHandler(PrintProperty_PropertyChanged);
        }
        void SetCharacterCasing()
        {
            // The same CharacterCasing value is copied to all four text fields.
            CharacterCasing cc = BrokerDataClasses.AppData.Properties.PrintProperty.GetCharacterCasing();
            ePakageCode.CharacterCasing = cc;
            eGoodsPackaging.CharacterCasing = cc;
            eIndGoodsPackaging.CharacterCasing = cc;
            eGoodsPallette.CharacterCasing = cc;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
        }

        private void linkPackageTypeCode_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(3).Exec(DataSource);
        }

        private void linkPackingType_Click(object sender, RoutedEventArgs e)
        {
        }

        private void linkPackingView_Click(object sender, RoutedEventArgs e)
        {
            // The package kind dictionary opens only when the type code is not "1", which matches
            // case 1 of the selection rules, where ePakageKind is disabled.
            if (DataSource.PackageTypeCode != "1")
            {
                DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(5, dt).Exec(DataSource);
                ePakageKind.Focus();
            }
        }

        private void linkUnitPack_Click(object sender, RoutedEventArgs e)
        {
            // Opens the individual-packaging window modally on the same DataSource object.
            UnitPackWnd w = new UnitPackWnd(DataSource);
            w.ShowDialog();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        /// <summary>
        /// F2 on ePakageKind is handled first and returns. The plain Enter branch does not return,
        /// but the F2 test after it cannot match a Return key, so F2 from any other sender goes to
        /// OpenGraf.
        /// </summary>
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && sender == ePakageKind)
            {
                linkPackingView_Click(null, null);
                return;
            }
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
                if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    return;
                }
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            if (e.Key == Key.F2)
                OpenGraf(sender);
        }

        private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }

        /// <summary>
        /// Dispatches on the sender. General packaging always opens its layer, individual packaging
        /// and pallets open only for type code "1", and ePakageKind opens the package kind
        /// dictionary.
        /// </summary>
        void OpenGraf(object sender)
        {
            if (sender == eGoodsPackaging)
            {
                canvas31_2_1_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == eIndGoodsPackaging)
            {
                if (DataSource.PackageTypeCode == "1")
                    canvas31_2_2_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == eGoodsPallette)
            {
                if (DataSource.PackageTypeCode == "1")
                    canvas31_2_3_GotKeyboardFocus(null, null);
                return;
            }
            if (sender == ePakageKind)
            {
                linkPackingView_Click(null, null);
                return;
            }
        }

        private void ePackingType_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void link31_2_1_Click(object sender, RoutedEventArgs e)
        {
            canvas31_2_1_GotKeyboardFocus(null, null);
        }

        private void link31_2_2_Click(object sender, RoutedEventArgs e)
        {
            if(DataSource.PackageTypeCode == "1")
                canvas31_2_2_GotKeyboardFocus(null, null);
        }

        /// <summary>
        /// This link opens the pallet layer without the type "1" check that OpenGraf applies.
        /// </summary>
        private void link31_2_3_Click(object sender, RoutedEventArgs e)
        {
            canvas31_2_3_GotKeyboardFocus(null, null);
        }

        public void canvas31_2_1_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // No layer is added while the LayerManager is going back or when a GoodsPackInfo layer
            // is already active, so repeated calls do not stack layers.
            if ((Tag as LayerManager).DoBack == false && (Tag as LayerManager).ActiveLayer.GetType() != typeof(GoodsPackInfo))
            {
                GoodsPackInfo egpi = new GoodsPackInfo();
                // The count column is enabled only for type codes "1" and "0". With code "2"
                // (goods without packaging), the user can enter descriptions but not counts.
                egpi.IsKolEnabled = DataSource.PackageTypeCode == "1" || DataSource.PackageTypeCode == "0";
                egpi.IsDescrioptionEnabled = true;
                egpi.Title.Text = txtPackageTypeCode.Text;                

                Binding b = new Binding("PackingInformationList");
                b.Source = DataSource;
                b.Mode = BindingMode.TwoWay;
                egpi.SetBinding(GoodsPackInfo.DataSourceProperty, b);

                (Tag as LayerManager).AddLayer(30, (int)Canvas.GetTop(this) + 80, egpi, eGoodsPackaging);
                // Focus is placed on the layer's ePackingView inside that layer's own focus scope.
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(egpi), egpi.ePackingView);
            }
        }

        public void canvas31_2_2_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Uses the same guard as the general packaging layer. This one binds UnitPackList,
            // sits 120 units below the control's top and passes eGoodsPallette.
            if ((Tag as LayerManager).DoBack == false && (Tag as LayerManager).ActiveLayer.GetType() != typeof(GoodsPackInfo))
            {
                GoodsPackInfo egpi = new GoodsPackInfo();
                egpi.IsDescrioptionEnabled = true;
                egpi.Title.Text = "Сведения об индивидуальной упаковке товаров";                

                Binding b = new Binding("UnitPackList");
                b.Source = DataSource;
                b.Mode = BindingMode.TwoWay;
                egpi.SetBinding(GoodsPackInfo.DataSourceProperty, b);

                (Tag as LayerManager).AddLayer(30, (int)Canvas.GetTop(this) + 120, egpi, eGoodsPallette);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(egpi), egpi.ePackingView);
            }
        }

        public void canvas31_2_3_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Uses the same guard again. This one binds PalleteInformationList, sits 170 units
            // below the control's top and passes eGoodsPackaging.
            if ((Tag as LayerManager).DoBack == false && (Tag as LayerManager).ActiveLayer.GetType() != typeof(GoodsPackInfo))
            {
                GoodsPackInfo egpi = new GoodsPackInfo();
                egpi.IsDescrioptionEnabled = true;
                egpi.Title.Text = "Сведения о поддонах и паллетах";

                Binding b = new Binding("PalleteInformationList");
                b.Source = DataSource;
                b.Mode = BindingMode.TwoWay;
                egpi.SetBinding(GoodsPackInfo.DataSourceProperty, b);

                (Tag as LayerManager).AddLayer(30, (int)Canvas.GetTop(this) + 170, egpi, eGoodsPackaging);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(egpi), egpi.ePackingView);
            }
        }

        private void ePackageTypeCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typing is blocked whenever the combo already has text, and for any character other
            // than 0, 1 or 2. As a result, only one digit can be typed, and only into an empty
            // field.
            if (ePackageTypeCode.Text != null && ePackageTypeCode.Text.Length > 0)
                e.Handled = true;

            if (e.Text != "0" && e.Text != "1" && e.Text != "2")
                e.Handled = true;
        }
        /// <summary>
        /// The switch uses the selected index, not the text. Each case clears only some fields:
        /// going from 1 to 2 zeros both quantities and nulls VidPakage, but CodeVidPakage keeps its
        /// value.
        /// </summary>
        private void ePackageTypeCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ePackageTypeCode.SelectedIndex)
            {
                case 0:
                    {
                        //  Указываем количество тары
                        DataSource.PakagePartQuantity = 0;
                        DataSource.VidPakage = null;
                        ePackageQuantity.IsReadOnly = false;
                        ePakagePartQuantity.IsReadOnly = true;
                        ePakageCode.IsReadOnly = true;

                        ePackageQuantity.IsEnabled = true;
                        ePakagePartQuantity.IsEnabled = false;
                        ePakageCode.IsEnabled = false;

                        ePakageKind.IsReadOnly = false;
                        ePakageKind.IsEnabled = true;

                        eIndGoodsPackaging.IsEnabled = false;
                        eGoodsPallette.IsEnabled = true;
                    } break;
                // With no packaging, both counts and the package code are disabled, while the
                // package kind and pallets stay editable.
                case 2:
                    {
                        //  Товар без упаковки (навалом, наливом)
                        DataSource.PackageQuantity = 0;
                        DataSource.PakagePartQuantity = 0;
                        DataSource.VidPakage = null;

                        ePackageQuantity.IsReadOnly = true;
                        ePakagePartQuantity.IsReadOnly = true;
                        ePakageCode.IsReadOnly = true;

                        ePackageQuantity.IsEnabled = false;
                        ePakagePartQuantity.IsEnabled = false;
                        ePakageCode.IsEnabled = false;

                        ePakageKind.IsReadOnly = false;
                        ePakageKind.IsEnabled = true;

                        eIndGoodsPackaging.IsEnabled = false;
                        eGoodsPallette.IsEnabled = true;
                    } break;
                // Part counts and the package code are enabled, and the package kind is disabled
                // and cleared, which is why linkPackingView_Click skips code "1".
                case 1:
                    {
                        //  Количество частей в отдельном грузовом месте
                        ePackageQuantity.IsReadOnly = false;
                        ePakagePartQuantity.IsReadOnly = false;
                        ePakageCode.IsReadOnly = false;

                        ePackageQuantity.IsEnabled = true;
                        ePakagePartQuantity.IsEnabled = true;
                        ePakageCode.IsEnabled = true;

                        ePakageKind.IsReadOnly = true;
                        ePakageKind.IsEnabled = false;
                        DataSource.CodeVidPakage = null;

                        eIndGoodsPackaging.IsEnabled = true;
                        eGoodsPallette.IsEnabled = true;
                    } break;
                // With no selection, the field states and data stay as they were.
                default:
                    break;
            }
        }
    }
}
