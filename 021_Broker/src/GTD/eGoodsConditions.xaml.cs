/*
 * Edits one GoodsCondition record in a WPF panel built on DevExpress editors. Assigning DataSource
 * runs a change callback that binds each editor two-way to a property of that record, so edits
 * flow straight back into it. The quantity sub-control receives the record's GoodsQuantity object.
 * Enter and Shift+Enter move focus forward and back through the fields, first pushing the current
 * value into its binding. Two link handlers open dictionary 20 with the record, and the close
 * button asks the LayerManager held in Tag to drop this control's layer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses.Spr;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using Broker.CommonControls;
using DevExpress.Xpf.Editors.Settings;

namespace Broker.GTD
{
	/// <summary>
	/// Interaction logic for eGoodsConditions.xaml
	/// </summary>
	public partial class eGoodsConditions : UserControl
	{
	    /// <summary>
	    /// Registered in the static constructor with DataSourceChanged as its change callback, so
	    /// the editors are bound when a new value is set and not when the property is read.
	    /// </summary>
	    public static readonly DependencyProperty DataSourceProperty;

	    /// <summary>
	    /// Gives the owner the period editor as the field to focus first when the panel is shown.
	    /// </summary>
	    public UIElement DefaultFocus
		{
			get { return eProcessingPeriod; }
		}

		public eGoodsConditions()
		{
			InitializeComponent();
            // With NullValue set to DateTime.MinValue, the date editors treat a bound MinValue as
            // no date and show it empty instead of a year-one date.
            eProcessingPeriod.NullValue = DateTime.MinValue;
            eProcessingDocDate.NullValue = DateTime.MinValue;
		}

        private void linkRNN_Click(object sender, RoutedEventArgs e)
        {
            // Passes the record's ITN as the lookup key. The found record, cast to
            // sprParticipantsVEDRec (null if the cast fails), is handed to Exec together with the
            // whole DataSource.
            object curEdit = DataSource.ITN;
            // Загрузка списка справочника.
            sprParticipantsVEDRec ParticipantsVEDRec = Dictionarys.GetDictionary(20).GetDictionaryRecord(curEdit) as sprParticipantsVEDRec;
            Dictionarys.GetDictionary(20).Exec(DataSource, ParticipantsVEDRec);
        }

        static eGoodsConditions()
        {
            var metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register(nameof(DataSource), typeof(GoodsCondition), typeof(eGoodsConditions), metadata);
        }

        public GoodsCondition DataSource
        {
            get { return GetValue(DataSourceProperty) as GoodsCondition; }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Null is rejected with an exception. Every Binding names data as its Source instead of
        /// relying on DataContext, so the editors follow the record passed here. A later assignment
        /// replaces each binding with one to the new record.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eGoodsCondition.DataSource не может быть null.");

            eGoodsConditions c = (eGoodsConditions)sender;
            if (e.NewValue is GoodsCondition)
            {
                GoodsCondition data = (GoodsCondition)e.NewValue;

                Binding b = new Binding("ProcessingPeriod")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                c.eProcessingPeriod.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("RateOutputGoods")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                c.eRateOutputGoods.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("DocNumber")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                c.eDocNumber.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("ProcessingDocDate")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                c.eProcessingDocDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("OperationDesc")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                c.eOperationDesc.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);


                b = new Binding("GoodsIdentification")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                c.eGoodsIdentification.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("Place")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                c.ePlace.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("TNVEDCode")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                c.eTNVEDCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                b = new Binding("Description")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                c.eDescription.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);


                b = new Binding("GoodsQuantity")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                // The quantity sub-control gets the whole GoodsQuantity object through its own
                // DataSource property rather than an edit value, so the bindings for those fields
                // are set up inside that control.
                c.eQuantity1.SetBinding(eQuantity.DataSourceProperty, b);
            }
            else
                throw new Exception("eGoodsCondition.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Tag must hold a LayerManager. The control's own Z-index tells it which layer to go back
        /// from, and the last layer type name is cleared afterwards.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    if (Keyboard.FocusedElement != null)
                    {
                        // Shift+Enter commits the current value through Utils.RefreshBinding
                        // before moving focus back. Returning here keeps the second switch from
                        // also moving focus forward.
                        if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
                        {
                            Utils.RefreshBinding(sender);
                            ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                            e.Handled = true;
                            return;
                        }
                    }
                    break;
            }
            switch (e.Key)
            {
                case Key.Return:
                    if (Keyboard.FocusedElement != null)
                    {
                        // Plain Enter commits the value the same way and moves focus to the next
                        // field. Marking the event handled stops it from travelling further.
                        Utils.RefreshBinding(sender);
                        ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        e.Handled = true;
                    }
                    break;
            }
        }
        
        void OpenSprav()
        {
            // Unlike linkRNN_Click, this uses the whole record as the lookup key rather than its
            // ITN.
            object curEdit = DataSource;
            // Загрузка списка справочника.
            sprParticipantsVEDRec ParticipantsVEDRec = Dictionarys.GetDictionary(20).GetDictionaryRecord(curEdit) as sprParticipantsVEDRec;
            Dictionarys.GetDictionary(20).Exec(DataSource, ParticipantsVEDRec);
        }

        private void linkVed_Click(object sender, RoutedEventArgs e)
        {
            OpenSprav();
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {

        }
    }
}
