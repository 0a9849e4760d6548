/*
 * A WPF user control for editing a payment guarantee calculation document (PGC). Assigning the
 * DataSource dependency property starts all of its work: a static change callback detaches
 * handlers from the previous document and its first goods item, then binds the header fields, the
 * gB security field, the counts and the g47 grid to the new document, and subscribes to its
 * PropertyChanged. Focus or link clicks in the g47 and gB areas open eG47 and eGB editors as
 * overlay layers through the shared LayerManager. ReLink rebinds after objects inside the document
 * were replaced. Other methods move transport identifiers between the version 4 and version 5
 * layouts and build a flat goods table for a modal dialog.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using System.Linq;
using Broker.Converters;
using static BrokerDataClasses.Directories;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using RepoLibrary;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Grid;
using Sector.Core;
using Math = System.Math;

namespace Broker.PGC
{
    /// <summary>
    /// Interaction logic for PGC_Main.xaml
    /// </summary>
    public partial class PGC_Main : UserControl
    {
        /// <summary>
        /// Backing field of LayerManager. OpenG47, OpenB, canvasB_GotKeyboardFocus and the table
        /// dialog read it without a null check, so it must be assigned before the user can focus
        /// those areas or open the table.
        /// </summary>
        protected LayerManager fLayerManager;
        public LayerManager LayerManager
        {
            set { fLayerManager = value; }
            get { return fLayerManager; }
        }

        #region DependencyProperty

        /// <summary>
        /// Registered in the static constructor with the change callback that performs all the
        /// binding, so every assignment of a non-null document rebuilds the links.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// The goods item whose PriceInformation and PrefInfo events this control is subscribed to.
        /// The callback uses it to unsubscribe before it switches to a new document's first item.
        /// </summary>
        private BrokerDataClasses.PaymentGuaranteeCalculation.PGCGoody fFirstGoody;

        static PGC_Main()
        {
            PropertyMetadata metadata = new PropertyMetadata(
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    // Assigning null returns here without unhooking or clearing bindings, so the
                    // old subscriptions stay in place. ReLink depends on this: it detaches
                    // handlers itself and then passes through null.
                    if (e.NewValue == null)
                        return;
                    PGC_Main _this = (PGC_Main)sender;

                    // The pattern match fails when OldValue is null, for example on the second
                    // assignment inside ReLink. That is why ReLink removes data_PropertyChanged
                    // itself.
                    if (e.OldValue is BrokerDataClasses.PaymentGuaranteeCalculation.PGC oldData)
                        oldData.PropertyChanged -= _this.data_PropertyChanged;

                    // Only HasDataChanged is subscribed in this callback; the PrefInfo.ListChanged
                    // subscription being removed here was added by the DataSource setter.
                    if (_this.fFirstGoody != null)
                    {
                        _this.fFirstGoody.PriceInformation.HasDataChanged -= _this.PriceInformation_HasDataChanged;
                        _this.fFirstGoody.PrefInfo.ListChanged -= _this.PrefInfo_ListChanged;
                    }
                    
                    if (e.NewValue is BrokerDataClasses.PaymentGuaranteeCalculation.PGC newData)
                    {
                        // The document must contain at least one goods item, because Goodys[0] is
                        // read here and in several bindings below.
                        _this.fFirstGoody = newData.Goodys[0] as PGCGoody;
                        // Инициализация линков
                        Binding b;
                        PrintTemplate template = AppData.Report.GetTemplate(1);

                        b = new Binding("PriceInformation");
                        b.Source = newData.Goodys[0];
                        b.Mode = BindingMode.OneWay;
                        // Select is called with the first item's g34.Code and g33 before the
                        // handler is attached, so the selection itself raises no callback into
                        // this control.
                        newData.Goodys[0].PriceInformation.Select(newData.Goodys[0].g34.Code, newData.Goodys[0].g33);
                        newData.Goodys[0].PriceInformation.HasDataChanged += _this.PriceInformation_HasDataChanged;

                        // Called directly after subscribing, with null sender and args, so the
                        // current price state is handled the same way as a later change; the
                        // handler must tolerate nulls.
                        _this.PriceInformation_HasDataChanged(null, null);

                        // А
                        b = new Binding("TO");
                        // The three gA fields use TwoWay bindings, so edits in gA1..gA3 write
                        // straight into the document's gA object.
                        b.Source = newData.gA;
                        b.Mode = BindingMode.TwoWay;
                        _this.gA1.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);

                        b = new Binding("Date");
                        b.Source = newData.gA;
                        b.Mode = BindingMode.TwoWay;
                        _this.gA2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);

                        b = new Binding("Num");
                        b.Source = newData.gA;
                        b.Mode = BindingMode.TwoWay;
                        _this.gA3.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);

                        // Лицевой
                        b = new Binding("StringValue");
                        b.Source = newData.gB;
                        b.Mode = BindingMode.TwoWay;
                        _this.gB.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);

                        b = new Binding("GBError");
                        b.Source = newData.gB;
                        b.Mode = BindingMode.OneWay;
                        // The converter turns the boolean GBError into the Visibility of the error
                        // image next to gB.
                        b.Converter = new BoolToVisibility();
                        _this.imgErrorGB.SetBinding(VisibilityProperty, b);

                        b = new Binding("ReturnAmount");
                        b.Source = newData.gB;
                        b.Mode = BindingMode.OneWay;
                        // The total uses NumericEdit's own EditValueProperty rather than
                        // TextEdit's, and it is read-only from the document side (OneWay).
                        _this.gBTotal.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                        // g3_1 gets a fixed text and no binding, while the document count next to
                        // it comes from the DocumentCount property.
                        _this.g3_1.Text = "1";

                        b = new Binding("DocumentCount");
                        b.Source = newData;
                        b.Mode = BindingMode.OneWay;
                        _this.g3_2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);

                        b = new Binding("GoodyCount");
                        b.Source = newData;
                        b.Mode = BindingMode.OneWay;
                        _this.g5.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);

                        // The LayerManager is passed to the embedded goods editor before its data,
                        // so the child already has it when its DataSource is assigned.
                        _this.eGoods1.LayerManager = _this.LayerManager;
                        _this.eGoods1.DataSource = newData.Goodys[0];

                        // 42, 44, 46, 47
                        b = new Binding("ResultList");
                        b.Source = newData.Goodys[0].g47;
                        b.Mode = BindingMode.OneWay;
                        // The grid shows g47.ResultList one way; editing goes through the eG47
                        // layer opened by OpenG47.
                        _this.GridG47.SetBinding(GridControl.ItemsSourceProperty, b);

                        b = new Binding("PGCG18");
                        b.Source = newData;
                        b.Mode = BindingMode.TwoWay;
                        _this.g18.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);
                        
                        // Subscribing last means a DateCalculate change can only reach
                        // data_PropertyChanged once all bindings above exist.
                        newData.PropertyChanged += _this.data_PropertyChanged;
                    }
                }
                );
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.PaymentGuaranteeCalculation.PGC), typeof(PGC_Main), metadata);
        }
        /// <summary>
        /// Reacts only to DateCalculate; every other property change of the document is ignored
        /// here.
        /// </summary>
        private void data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(DataSource.DateCalculate))
                DoFormatChanges(DataSource.DateCalculate);
        }


        private void PriceInformation_HasDataChanged(object sender, EventArgs e)
        {
        }

        
        /// <summary>
        /// Для логики в области линков, где могут замениться объекты.
        /// </summary>
        public void ReLink()
        {
            // All three handlers are removed first. The second assignment below sees a null
            // OldValue, and the setter adds PrefInfo.ListChanged again, so without these lines
            // each ReLink would leave duplicate subscriptions.
            fFirstGoody.PriceInformation.HasDataChanged -= PriceInformation_HasDataChanged;
            DataSource.PropertyChanged -= data_PropertyChanged;
            fFirstGoody.PrefInfo.ListChanged -= PrefInfo_ListChanged;
          
            // Assigning null and then the same document runs the callback twice: the first call
            // returns early, and the second rebuilds every binding against the document's current
            // sub-objects, such as a replaced gB or Goodys[0].
            BrokerDataClasses.PaymentGuaranteeCalculation.PGC data = DataSource;
            DataSource = null;
            DataSource = data;
        }

        private void PrefInfo_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            

        }

        public BrokerDataClasses.PaymentGuaranteeCalculation.PGC DataSource
        {
            set
            {
                // SetValue runs the change callback synchronously, so the bindings exist before
                // PrefInfo is subscribed. Values set through a binding or XAML skip this wrapper
                // and therefore get no PrefInfo subscription.
                SetValue(DataSourceProperty, value);
                if(value != null)
                    value.Goodys[0].PrefInfo.ListChanged += PrefInfo_ListChanged;
            }
            get
            {
                return GetValue(DataSourceProperty) as BrokerDataClasses.PaymentGuaranteeCalculation.PGC;
            }
        }

        #endregion

        public PGC_Main()
        {
            InitializeComponent();
            // The date editor treats DateTime.MinValue as its null value, so an unset Date in gA
            // shows as an empty field.
            gA2.NullValue = DateTime.MinValue;
        }

        
       

        private void canvas2_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The format changes are applied here for the DateCalculate already loaded, because
            // data_PropertyChanged fires only on later changes.
            gA1.Focus();

            if(DataSource != null)
                DoFormatChanges(DataSource.DateCalculate);
        }

        public void SetFocus()
        {
            // Gives keyboard focus to the first field of the document count pair.
            Keyboard.Focus(g3_1);
        }

        private void canvas28_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void canvas28a_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void gridControl1_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            
        }

       

        private void canvas47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter behaves like Tab: it moves focus to the next element and is marked handled so
            // the focused control does not process it too.
            if (e.Key == Key.Return)
            {
                ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                OpenGraf(sender);
            }
        }

        private void OpenGraf(object sender)
        {
        }

        private void GridG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Nothing opens while LayerManager.DoBack is true, which keeps focus returning from a
            // closed layer from reopening it straight away.
            if (LayerManager != null && !LayerManager.DoBack)
            {
                // Focus on the link opens the editor directly. Any other focused element opens it
                // only when eG47 is not already the active layer, and OpenG47 repeats that check.
                if (Keyboard.FocusedElement == link47)
                {
                    OpenG47();
                    return;
                }
                else
                {
                    FrameworkElement fe = (FrameworkElement)Keyboard.FocusedElement;

                    if (fLayerManager.ActiveLayer.GetType() != typeof(eG47))
                    {
                        OpenG47();
                    }
                }
            }
        }

        private void OpenG47()
        {

            // The guard stops a second eG47 layer from being stacked on one that is already
            // active.
            if (!fLayerManager.DoBack && fLayerManager.ActiveLayer.GetType() != typeof(eG47))
            {
                eG47 w = new eG47();

                w.Title.Text = "14. Исчисление платежей / 15. Размер обеспечения";
                w.DataSource = DataSource.Goodys[0].g47 as G47PGC;

                // The layer is placed 10 units right of and below canvas47's canvas position, so a
                // canvas at (120, 300) gives a layer at (130, 310). GridG47 is passed as the
                // element tied to the layer.
                LayerManager.AddLayer((int)Canvas.GetLeft(canvas47) + 10,
                                        (int)Canvas.GetTop(canvas47) + 10, w, GridG47);
            }
        }


        private void g23_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {

        }

        private void g22_2_ToolTipOpening(object sender, ToolTipEventArgs e)
        {

        }


        private void g44_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenGraf(sender);
        }

        private void g7_KeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// OpenB makes no DoBack or active-layer checks of its own; canvasB_GotKeyboardFocus makes
        /// them before calling it.
        /// </summary>
        private void OpenB()
        {
            eGB w = new eGB();

            w.Title.Text = "16. Размер обеспечения по всем товарам";
            w.DataSource = (GBPGC)DataSource.gB;

            LayerManager.AddLayer((int)Canvas.GetLeft(canvasB) + 10,
                                     (int)Canvas.GetTop(canvasB) + 10, w, gB);

            // Focus moves into the new layer's own focus scope, on the element that eGB exposes as
            // its default.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(w), w.DefaultElement);

            // The first row whose SumDetailValid is false gets focus, so the user lands on the
            // invalid entry. If no row is invalid the first row is focused, and with an empty list
            // FocusedRow gets null.
            GBItem item = ((GBPGC)DataSource.gB).ResultList.FirstOrDefault(a => a.SumDetailValid == false);

            w.view.FocusedRow = item ?? ((GBPGC)DataSource.gB).ResultList.FirstOrDefault();
        }

        private void canvasB_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!fLayerManager.DoBack)
            {
                if (Keyboard.FocusedElement == linkgB)
                {
                    OpenB();
                    return;
                }

                // Apart from the link, the editor opens only when gB itself, or an element whose
                // DataContext is gB, holds focus and eGB is not the active layer.
                if (Keyboard.FocusedElement is FrameworkElement fe && (ReferenceEquals(fe, gB) || ReferenceEquals(fe.DataContext, gB)))
                {
                    if (fLayerManager.ActiveLayer.GetType() != typeof(eGB))
                    {
                        OpenB();
                    }
                }
            }
        }

        private void linkgB_Click(object sender, RoutedEventArgs e)
        {
            // Runs the focus handler with null arguments; it ignores them, so whether the editor
            // opens depends on which element holds keyboard focus at the moment of the click.
            canvasB_GotKeyboardFocus(null,null);
        }





        private void g42_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

        private void g42_MouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

        private void g42_Spin(object sender, DevExpress.Xpf.Editors.SpinEventArgs e)
        {

        }

        private void g42_EditorActivated(object sender, RoutedEventArgs e)
        {

        }

        private void g42_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void g42_GotMouseCapture(object sender, MouseEventArgs e)
        {

        }

        private void g19_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed text chunk that is not exactly "0" or "1" is rejected, so g19 accepts
            // only those two characters.
            if (e.Text != "0" && e.Text != "1")
            {
                e.Handled = true;
            }
        }

        private void DoFormatChangeVer5()
        {
            // Version 5 layout: for entries whose TransportSign is false, the identifier moves
            // into ActiveTransportIdentifier and TransportIdentifier is cleared. An entry with
            // sign false and identifier "X" ends with Active "X" and an empty TransportIdentifier.
            for (int i = 0; i < DataSource.g18.List.Count; i++)
            {
                if (!DataSource.g18.List[i].TransportSign)
                {
                    DataSource.g18.List[i].ActiveTransportIdentifier =
                        DataSource.g18.List[i].TransportIdentifier;
                    DataSource.g18.List[i].TransportIdentifier = "";
                }
            }
            for (int i = 0; i < DataSource.g21.List.Count; i++)
            {
                if (!DataSource.g21.List[i].TransportSign)
                {
                    DataSource.g21.List[i].ActiveTransportIdentifier =
                        DataSource.g21.List[i].TransportIdentifier;
                    DataSource.g21.List[i].TransportIdentifier = "";
                }
            }

            // The string values are recalculated after the edits so the displayed text of g18,
            // g21, each item's g31, g50_g54 and g29 matches the changed lists. The version is set
            // only at the end.
            DataSource.g18.ReCalcStringValue();
            DataSource.g21.ReCalcStringValue();
            for (int i = 0; i < DataSource.Goodys.Count; i++)
            {
                DataSource.Goodys[i].g31.GoodsGroupDescription.ReCalcStringValue();
                DataSource.Goodys[i].g31.ReCalcStringValue();
            }
            DataSource.g50_g54.ReCalcStringValue();
            DataSource.g29.ReCalcStringValue();

            DataSource.LoadedVersion = 5;
            DataSource.SetVerObject(5);
        }

        private void DoFormatChangeVer5To4()
        {
            // Reverse step: a non-empty ActiveTransportIdentifier moves back, and the sign becomes
            // false; an empty one sets the sign to true. An entry that had sign false and an empty
            // identifier therefore returns with TransportSign true.
            for (int i = 0; i < DataSource.g18.List.Count; i++)
            {
                if (!string.IsNullOrEmpty(DataSource.g18.List[i].ActiveTransportIdentifier))
                {
                    DataSource.g18.List[i].TransportIdentifier =
                        DataSource.g18.List[i].ActiveTransportIdentifier;
                    DataSource.g18.List[i].ActiveTransportIdentifier = "";
                    DataSource.g18.List[i].TransportSign = false;
                }
                else
                {
                    DataSource.g18.List[i].TransportSign = true;
                }

            }
            for (int i = 0; i < DataSource.g21.List.Count; i++)
            {
                if (!string.IsNullOrEmpty(DataSource.g21.List[i].ActiveTransportIdentifier))
                {
                    DataSource.g21.List[i].TransportIdentifier =
                        DataSource.g21.List[i].ActiveTransportIdentifier;
                    DataSource.g21.List[i].ActiveTransportIdentifier = "";
                    DataSource.g21.List[i].TransportSign = false;
                }
                else
                {
                    DataSource.g21.List[i].TransportSign = true;
                }
            }

            DataSource.g18.ReCalcStringValue();
            DataSource.g21.ReCalcStringValue();
            for (int i = 0; i < DataSource.Goodys.Count; i++)
            {
                DataSource.Goodys[i].g31.GoodsGroupDescription.ReCalcStringValue();
                DataSource.Goodys[i].g31.ReCalcStringValue();
            }
            DataSource.g50_g54.ReCalcStringValue();
            DataSource.g29.ReCalcStringValue();

            DataSource.LoadedVersion = 4;
            DataSource.SetVerObject(4);
        }

        private void DoFormatChangeVer4()
        {
        }

        /// <summary>
        /// Called from UserControl_Loaded and from data_PropertyChanged with the document's
        /// DateCalculate, whenever the calculation date is first shown or later changes.
        /// </summary>
        public void DoFormatChanges(DateTime dateCalc)
        {
        }


        private void gA2_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {

        }

        private void g6_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only single-character input is checked. Empty or multi-character text, such as a
            // composed input chunk, passes through unfiltered.
            if (e.Text == null || e.Text == "" || e.Text.Length != 1)
                return;

            if (!char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        private void g6_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is rejected at key level, separately from the digit filter above.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void CustomsAmntCorrectTableOpen_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
                return;

            BindingList<PGCGoody> goodys = new BindingList<PGCGoody>();
            int iCellPlus = 0;

            for (int i = 0; i < DataSource.Goodys.Count; i++)
            {
                // Top-level items are numbered by position, starting at "1".
                DataSource.Goodys[i].GoodyNumForTable = (i + 1).ToString();
                goodys.Add(DataSource.Goodys[i] as PGCGoody);
                // The sub-item counter restarts for each top-level goods item.
                iCellPlus = 0;
                if (DataSource.Goodys[i].IsTotalGoody)
                {
                    // Items belonging to a total item are listed right after it and numbered
                    // "parent.k". If item 2 is a total with two linked items, the rows read "2",
                    // "2.1", "2.2".
                    foreach (GTDGoody t in DataSource.ListGoodys.Where(t => t.TotalGoodyID.Equals(DataSource.Goodys[i].ID)))
                    {
                        ++iCellPlus;
                        t.GoodyNumForTable = (i + 1) + "." + iCellPlus;
                        goodys.Add(t as PGCGoody);
                    }
                }
            }

            

            // The dialog gets the document's TableCosts and the flattened list. It is modal, owned
            // by the LayerManager's owner window, centered on screen and kept out of the taskbar.
            PGCTableWindow w = new PGCTableWindow(DataSource.TableCosts)
            {
                Owner = fLayerManager.Owner,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false,
                DataSource = goodys
            };

            w.ShowDialog();
        }

        private void KDTKTS_Main_OnUnloaded(object sender, RoutedEventArgs e)
        {
        }


        private void link47_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the focus handler, so a click opens eG47 under the same DoBack and
            // active-layer conditions as focusing the grid area.
            GridG47_GotKeyboardFocus(null, null);
        }

    }
}
