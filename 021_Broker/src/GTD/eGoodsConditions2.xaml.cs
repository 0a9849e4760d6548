/*
 * A WPF user control edits a GoodsCondition. When DataSource is set, the change callback binds
 * each editor in code: two-way for editable fields, one-way for the WasteProducts and Heels
 * summary strings. Those two lists are edited in an eConditionsProduct layer opened through the
 * LayerManager held in Tag. The constructor subscribes to the shared print settings so that six
 * text editors follow the AllowLowerCase option, and the Unloaded handler removes that
 * subscription. Enter moves focus forward and Shift+Enter moves it backward, each after refreshing
 * the sender's binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eGoodsConditions2.xaml
    /// </summary>
    public partial class eGoodsConditions2 : UserControl
    {
        /// <summary>
        /// Registered in the static constructor for type GoodsCondition, with DataSourceChanged as
        /// its change callback.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        public System.Windows.UIElement DefaultFocus
        {
            get { return eRateOutputGoods; }
        }

        public eGoodsConditions2()
        {
            InitializeComponent();
            // The settings object outlives this control. The matching unsubscribe in EG31_Unloaded
            // is what stops the control from being kept referenced and still reacting to setting
            // changes.
            BrokerDataClasses.AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;

            Unloaded += EG31_Unloaded;

            // Applies the current casing immediately, since the handler only reacts to later
            // changes.
            SetCharacterCasing();
        }

        private void PrintProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to AllowLowerCase reapplies casing; other print-setting changes are
            // ignored.
            if (e.PropertyName == "AllowLowerCase")
                SetCharacterCasing();
        }

        private void EG31_Unloaded(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
        }

        private void SetCharacterCasing()
        {
            // One casing value is computed and applied to six editors; eTNVEDCode and the quantity
            // control are not among them.
            var casing = BrokerDataClasses.AppData.Properties.PrintProperty.GetCharacterCasing();

            eRateOutputGoods.CharacterCasing = casing;
            eGoodsIdentification.CharacterCasing = casing;
            eSubstitute.CharacterCasing = casing;
            eDescription.CharacterCasing = casing;
            eOthodi.CharacterCasing = casing;
            eOstatki.CharacterCasing = casing;
        }

        public int MaxCapacity
        {
            get
            {
                // Returns 120 while IsTransitionPeriodDateDT2 is true and 50 otherwise.
                return (BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2) ? 120 : 50;
            }
        }

        /// <summary>
        /// Looks up the participant by the condition's ITN and passes that record, which may be
        /// null, to Exec along with the condition.
        /// </summary>
        private void linkRNN_Click(object sender, RoutedEventArgs e)
        {
            object itn = DataSource.ITN;
            var rec = BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(itn) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(DataSource, rec);
        }

        static eGoodsConditions2()
        {
            PropertyMetadata dataSourceOptions = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.GoodsCondition), typeof(eGoodsConditions2), dataSourceOptions);
        }

        public BrokerDataClasses.GoodsCondition DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as BrokerDataClasses.GoodsCondition;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Throws on null and, naming the actual type, on any non-GoodsCondition value. Each new
        /// record replaces the earlier bindings, because SetBinding on the same property overrides
        /// the previous binding.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new Exception("eGoodsCondition2.DataSource не может быть null.");
            }
            eGoodsConditions2 thisControl = (eGoodsConditions2)sender;
            if (e.NewValue is BrokerDataClasses.GoodsCondition)
            {
                BrokerDataClasses.GoodsCondition dataSource = (BrokerDataClasses.GoodsCondition)e.NewValue;

                Binding bind = new Binding("RateOutputGoods")
                {
                    Source = dataSource,
                    Mode = BindingMode.TwoWay,
                };
                thisControl.eRateOutputGoods.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

                bind = new Binding("GoodsIdentification")
                {
                    Source = dataSource,
                    Mode = BindingMode.TwoWay,
                };
                thisControl.eGoodsIdentification.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

                bind = new Binding("TNVEDCode")
                {
                    Source = dataSource,
                    Mode = BindingMode.TwoWay,
                };
                thisControl.eTNVEDCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

                bind = new Binding("Description")
                {
                    Source = dataSource,
                    Mode = BindingMode.TwoWay,
                };
                thisControl.eDescription.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

                bind = new Binding("GoodsQuantity")
                {
                    Source = dataSource,
                    Mode = BindingMode.TwoWay,
                };
                // The quantity goes to the custom eQuantity control's DataSource property rather
                // than to an EditValue.
                thisControl.eQuantity1.SetBinding(CommonControls.eQuantity.DataSourceProperty, bind);

                bind = new Binding("Substitute")
                {
                    Source = dataSource,
                    Mode = BindingMode.TwoWay,
                };
                thisControl.eSubstitute.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);


                // One-way, because these are derived summary strings; the underlying lists are
                // edited through the eConditionsProduct layers opened by the link handlers.
                bind = new Binding("WasteProductsStringValue")
                {
                    Source = dataSource,
                    Mode = BindingMode.OneWay,
                };
                thisControl.eOthodi.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

                bind = new Binding("HeelsStringValue")
                {
                    Source = dataSource,
                    Mode = BindingMode.OneWay,
                };
                thisControl.eOstatki.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);

            }
            else
            {
                throw new Exception("eGoodsCondition2.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        /// <summary>
        /// Besides returning to the previous layer, it clears LastLayerTypeName on the
        /// LayerManager.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        /// <summary>
        /// Shift+Enter is tested first and returns after moving focus backward, so the plain-Enter
        /// branch below does not also move it forward. Marking the event handled stops it from
        /// being processed further.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    // если shift + enter то идем обратно
                    return;
                }

            }
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }


        /// <summary>
        /// Unlike linkRNN_Click, the participant lookup here uses the whole GoodsCondition rather
        /// than its ITN.
        /// </summary>
        private void OpenSprav()
        {
            object source = DataSource;
            var rec = BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(source) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(DataSource, rec);
        }

        private void linkVed_Click(object sender, RoutedEventArgs e)
        {
            OpenSprav();
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
        }


        public void linkOthodi_Click(object sender, RoutedEventArgs e)
        {
            // Opens only when the LayerManager is not going back and the active layer is not
            // already an eConditionsProduct, so repeated clicks do not stack editors. The layer
            // sits at x 80 and 335 below this control's top; for example, a top of 100 places it
            // at y 435.
            if (!(Tag as LayerManager).DoBack && (Tag as LayerManager).ActiveLayer.GetType() != typeof(eConditionsProduct))
            {
                var f = new eConditionsProduct();
                f.Title.Text = "Отходы переработки";

                Binding bind = new Binding("WasteProducts")
                {
                    Source = DataSource,
                    Mode = BindingMode.OneWay,
                };
                f.SetBinding(eConditionsProduct.DataSourceProperty, bind);
                
                (Tag as LayerManager).AddLayer(80, (int)Canvas.GetTop(this) + 335, f, eOthodi);
                // Puts keyboard focus on the new editor's default element within that editor's
                // focus scope.
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(f), f.DefaultFocus);
            }
        }

        public void linkOstatki_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as linkOthodi_Click, but for the Heels list, with eOstatki passed to
            // AddLayer.
            if (!(Tag as LayerManager).DoBack && (Tag as LayerManager).ActiveLayer.GetType() != typeof(eConditionsProduct))
            {
                var f = new eConditionsProduct();
                f.Title.Text = "Остатки";

                Binding bind = new Binding("Heels")
                {
                    Source = DataSource,
                    Mode = BindingMode.OneWay,
                };
                f.SetBinding(eConditionsProduct.DataSourceProperty, bind);


                (Tag as LayerManager).AddLayer(80, (int)Canvas.GetTop(this) + 335, f, eOstatki);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(f), f.DefaultFocus);
            }
        }
    }

}
