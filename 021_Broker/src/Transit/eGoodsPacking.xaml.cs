/*
 * Edits one goods-packing record: the package quantity, and a read-only summary of the packing
 * details. When DataSource is set, its change callback binds the quantity editor two-way and the
 * summary field one-way to that record. Enter and Shift+Enter move focus between fields. Links
 * open dictionary pickers that write into the record. F2, a double-click or the link on the
 * summary field opens a GoodsPackInfo layer bound to the record's PackingInformationList.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Broker.Transit {
    public partial class eGoodsPacking : UserControl {
        public static readonly DependencyProperty DataSourceProperty;
        public eGoodsPacking() {
            InitializeComponent();

            }

        static eGoodsPacking() {
            PropertyMetadata xMetadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource",typeof(BrokerDataClasses.GoodsPacking),typeof(eGoodsPacking),xMetadata);
        }

        public BrokerDataClasses.GoodsPacking DataSource {
            get { return GetValue(DataSourceProperty) as BrokerDataClasses.GoodsPacking; }
            set { SetValue(DataSourceProperty,value); } 
        }

        /// <summary>
        /// Throws on null or on any type other than GoodsPacking. For a valid record it rebuilds
        /// both bindings against the new object. The summary binding is one-way because that text
        /// is derived from the record and only read back.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e) {
            if(e.NewValue == null) {
                throw new Exception("eGoodsPacking.DataSource не может быть null.");
                }
            eGoodsPacking xObject = (eGoodsPacking)sender;
            if(e.NewValue is BrokerDataClasses.GoodsPacking) {
                var xData = (BrokerDataClasses.GoodsPacking)e.NewValue;
                var xBinding = new System.Windows.Data.Binding("PackageQuantity");
                xBinding.Source = xData;
                xBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
                xObject.ePackageQuantity.SetBinding(CommonControl.NumericEdit.EditValueProperty,xBinding);
                xBinding = new System.Windows.Data.Binding("ChoiseInformationListStr");
                xBinding.Source = xData;
                xBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                xObject.eGoodsPackaging.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty,xBinding);
                }
            else {
                throw new Exception("eGoodsPacking.DataSource не поддерживает тип данных \""+e.NewValue.GetType().FullName+"\"");
                }
            }

        /// <summary>
        /// Focuses the quantity editor when the control loads, so input can start there.
        /// </summary>
        private void UserControl_Loaded(object sender,RoutedEventArgs e) {
            System.Windows.Input.Keyboard.Focus(ePackageQuantity);
            }

        private void bAdd_Click(object sender,RoutedEventArgs e) {
            }

        private void bDelete_Click(object sender,RoutedEventArgs e) {
            }

        /// <summary>
        /// Opens the package-type picker, which writes the chosen entry into the current
        /// DataSource.
        /// </summary>
        private void linkPackageTypeCode_Click(object sender, RoutedEventArgs e) {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(BrokerDataClasses.Directories.dPackageTypes).Exec(DataSource, null);

        }
        private void linkPackingType_Click(object sender,RoutedEventArgs e) {
            }
        private void linkPackingView_Click(object sender,RoutedEventArgs e) {

            // The packing-kind picker opens only when PackageTypeCode is not "1". Otherwise the
            // click does nothing.
            if(DataSource.PackageTypeCode != "1") {
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(BrokerDataClasses.Directories.dPackingViews).Exec(DataSource, null);
                ePackageQuantity.Focus();
                }

            }

        /// <summary>
        /// Opens the unit-packing dialog modally for the current record. The dialog result is not
        /// read here.
        /// </summary>
        private void linkUnitPack_Click(object sender,RoutedEventArgs e) {
            UnitPackWnd xWindow = new UnitPackWnd(DataSource);
            xWindow.ShowDialog();
            }

        private void button1_Click(object sender,RoutedEventArgs e) {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            }

        /// <summary>
        /// Shift+Enter refreshes the sender's binding, moves focus back and returns. Plain Enter
        /// refreshes the binding and moves focus forward. The F2 check runs after both, but it only
        /// matches when the key is F2.
        /// </summary>
        private void ClassKeyDown(object sender,System.Windows.Input.KeyEventArgs e) {
            //Обработка нажатия на клавиатуре клавиши 'Enter'
            if(e.Key==System.Windows.Input.Key.Return && System.Windows.Input.Keyboard.FocusedElement!=null) {
                //сдвинуть курсор назад при нажатом 'Shift'+'Enter'
                if(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift) ||
                          System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift)) {
                    Utils.RefreshBinding(sender);
                    (System.Windows.Input.Keyboard.FocusedElement as UIElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
                    e.Handled=true;
                    return;
                    }

           }
            //сдвинуть курсор вперед при нажатом 'Enter'
            if(e.Key==System.Windows.Input.Key.Return && System.Windows.Input.Keyboard.FocusedElement!=null) {
                
                Utils.RefreshBinding(sender);
                (System.Windows.Input.Keyboard.FocusedElement as UIElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                e.Handled=true;
            }
                if(e.Key == System.Windows.Input.Key.F2) {
                    OpenGraf(sender);
                    }

            }

        private void Spr_MouseDoubleClick(object sender,System.Windows.Input.MouseButtonEventArgs e) {
            OpenGraf(sender);
            }

        /// <summary>
        /// Only the packing summary field opens the packing-details layer, so F2 or a double-click
        /// on any other field does nothing.
        /// </summary>
        private void OpenGraf(object sender) {
            if(ReferenceEquals(sender,eGoodsPackaging)) {
            canvas31_2_1_GotKeyboardFocus(null,null);
            }
    
        }

        private void ePackingType_KeyDown(object sender,System.Windows.Input.KeyEventArgs e) {
            }

        private void link31_2_1_Click(object sender,RoutedEventArgs e) {
            canvas31_2_1_GotKeyboardFocus(null,null);
            }

        /// <summary>
        /// Skipped while the LayerManager in Tag reports DoBack, or while its active layer is
        /// already a GoodsPackInfo. This keeps a focus event from stacking a second details layer
        /// on top of one already shown.
        /// </summary>
        private void canvas31_2_1_GotKeyboardFocus(object sender,System.Windows.Input.KeyboardFocusChangedEventArgs e) {
            if(!(Tag as LayerManager).DoBack && (Tag as LayerManager).ActiveLayer.GetType() != typeof(GoodsPackInfo)) {
                var xPage = new GoodsPackInfo();
                xPage.Title.Text = "Сведения об упаковке товаров или Сведения о виде груза без упаковки";
                var xBinding = new System.Windows.Data.Binding("PackingInformationList");
                xBinding.Source = DataSource;
                xBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
                // The two-way binding sets the page's DataSource, which runs its change callback
                // and adds a blank row if the list is empty.
                xPage.SetBinding(GoodsPackInfo.DataSourceProperty, xBinding);
                (Tag as LayerManager).AddLayer(80,(int)Canvas.GetTop(this)+80,xPage,eGoodsPackaging);
                // The page is placed 80 units right and 80 units below this control's top. Focus
                // then goes to the page's packing-kind editor, so the user starts typing there.
                System.Windows.Input.FocusManager.SetFocusedElement(
                    System.Windows.Input.FocusManager.GetFocusScope(xPage),
                    xPage.ePackingView);
            }
            }
        }
    }
