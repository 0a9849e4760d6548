/*
 * A WPF user control that edits one G53 object through two-way bindings, so every edit is written
 * straight back to that object. Setting DataSource runs DataSourceChanged, which binds each editor
 * by property name to the new object. The two links, and F2 on the code or name editors, get the
 * document date from the data source and run the dictionary that Dictionarys.GetDictionary returns
 * for it. That date-selected dictionary runs against the whole object, and focus then moves to the
 * country code editor. The back button hands this control's Z index to the LayerManager held in
 * Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static BrokerDataClasses.AppData;

namespace Broker.Transit
{
    /// <summary>
    /// Таможня и страна назначения
    /// </summary>
    public partial class eG53 : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// WPF calls DataSourceChanged only when the value actually changes, so assigning the same
        /// object again does not rebuild the bindings.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
          DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.Transit.G53), typeof(eG53),
              new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));
        #endregion
        #region Constructors
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public eG53()
        {
            this.InitializeComponent();
        }
        #endregion
        #region Properties

        /// <summary>
        /// Exposes the customs office code editor as the field to focus first.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return eCodeTO;
            }
        }

        /// <summary>
        /// Получает или задает источник данных для многих свойств класса.
        /// </summary>
        public BrokerDataClasses.Transit.G53 DataSource
        {
            get { return (BrokerDataClasses.Transit.G53)GetValue(DataSourceProperty); }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Этот метод обработчик свойства DataSource.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null is rejected before the cast below, so a control can never be left bound to
            // nothing.
            if (e.NewValue == null) throw new Exception("eG53.DataSource не может быть null.");
            eG53 control = ((eG53)sender);
            if (e.NewValue is BrokerDataClasses.Transit.G53)
            {
                BrokerDataClasses.Transit.G53 obj = (BrokerDataClasses.Transit.G53)e.NewValue;
                // Each binding sets Source explicitly, so the editors follow the given object and
                // not the DataContext; paths are plain strings, so a renamed property is not
                // caught at compile time.
                control.eCodeTO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("Code") { Source = obj, Mode = BindingMode.TwoWay });
                control.eNameTO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("Name") { Source = obj, Mode = BindingMode.TwoWay });
                control.eCountryTO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("CountryCode") { Source = obj, Mode = BindingMode.TwoWay });
                control.eCountryTO_lat2.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("CountryCodeLat2") { Source = obj, Mode = BindingMode.TwoWay });


                control.TextEdit_numcustomYEO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("NumCustomControl_YEO") { Source = obj, Mode = BindingMode.TwoWay });
                control.TextEdit_namedocYEO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("NameDocYEO") { Source = obj, Mode = BindingMode.TwoWay });
                control.TextEdit_numdocYEO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("NumDocYEO") { Source = obj, Mode = BindingMode.TwoWay });

                control.DateEdit_dateYEO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new Binding("DateYEO") { Source = obj, Mode = BindingMode.TwoWay });

                // The nested address object goes through the eAddress control's own DataSource
                // property, so that control does its own binding of the address fields.
                control.Address_YEO.SetBinding(CommonControls.eAddress.DataSourceProperty, new Binding("AdressYEO") { Source = obj, Mode = BindingMode.TwoWay });



            }
            else throw new Exception("eG53.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Tag must hold the LayerManager; it receives this control's Z index to step back from
        /// this layer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }
        #endregion

        /// <summary>
        /// The date is read first because the dictionary is chosen by document date; Exec receives
        /// the whole data source rather than a single field, and focus then jumps to the country
        /// code editor.
        /// </summary>
        private void linkCodeTO_Click(object sender, RoutedEventArgs e)
        {
            var doc_date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            Dictionarys.GetDictionary(14, 570, doc_date).Exec(DataSource, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCountryTO);
        }

        /// <summary>
        /// Same steps as linkCodeTO_Click, so the code link and the name link behave alike.
        /// </summary>
        private void linkNameTO_Click(object sender, RoutedEventArgs e)
        {
            var doc_date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
            Dictionarys.GetDictionary(14, 570, doc_date).Exec(DataSource, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCountryTO);
        }

        /// <summary>
        /// Enter moves focus to the next element in tab order; F2 acts only from the code or name
        /// editor and calls the link handler with null arguments, which that handler never reads.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            else if (e.Key == Key.F2)
            {
                if (sender == this.eCodeTO || sender == this.eNameTO)
                   linkCodeTO_Click(null, null);

            }
        }

        /// <summary>
        /// The header is set on Loaded because groupBox1 belongs to the shared address control; the
        /// as-cast ignores any other sender.
        /// </summary>
        private void eAddress_Loaded(object sender, RoutedEventArgs e)
        {
            CommonControls.eAddress eAddress = sender as CommonControls.eAddress;
            if (eAddress != null)
            {
                eAddress.groupBox1.Header = "Адрес площадки УЭО:";
            }
        }
    }
}
