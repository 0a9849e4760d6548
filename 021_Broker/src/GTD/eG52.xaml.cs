/*
 * Edits a G52 object through a dependency property: setting DataSource runs DataSourceChanged,
 * which wires two-way bindings from the editors to the object's fields and hands its
 * GuaranteeAddress to an address editor. A null or non-G52 value raises an exception instead. The
 * date editors show DateTime.MinValue as empty, and Enter moves focus onward. F2 in eMeasureCode
 * or the document-code link opens dictionary 41 on the measure code. Closing passes this control's
 * z-index to a LayerManager held in Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using BrokerDataClasses;
using Broker.CommonControls;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG52.xaml
    /// </summary>
    public partial class eG52 : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// every new value is rebound at once.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DataSourceProperty;

        public eG52()
        {
            InitializeComponent();
            // These four date editors treat DateTime.MinValue as their empty value.
            this.eDocDate.NullValue = DateTime.MinValue;
            this.eGeneralDate.NullValue = DateTime.MinValue;
            this.eGuaranteeDate.NullValue = DateTime.MinValue;
            this.eAddGuaranteeDate.NullValue = DateTime.MinValue;

        }

        static eG52()
        {
            // Registers DataSource once for the type, typed as G52 and owned by eG52; the metadata
            // attaches DataSourceChanged as the property-changed callback.
            var dataSourcePropertyMetadata = new System.Windows.PropertyMetadata(DataSourceChanged);
            DataSourceProperty = System.Windows.DependencyProperty.Register("DataSource", typeof(G52), typeof(eG52), dataSourcePropertyMetadata);
        }
        /// <summary>
        /// Any change of the value, whether through this setter, markup or a binding, runs
        /// DataSourceChanged.
        /// </summary>
        public G52 DataSource
        {
            get { return (G52)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private static eG52 fThis = null;

        private static void DataSourceChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // A null DataSource is rejected with an exception, so the control must be given a G52
            // object and cannot be cleared back to null.
            if (e.NewValue == null)
            {
                throw new Exception("eG52.DataSource не может быть null.");
            }
            else
            {
                fThis = (eG52)sender;
                if (e.NewValue is G52)
                {
                    eG52 comp = (eG52)sender;
                    G52 data = (G52)e.NewValue;
                   
                    // The measure-code editor binds to Code on the MeasureCode object read at this
                    // moment; if data.MeasureCode is later replaced by another object, this
                    // binding keeps the old one until DataSource is set again.
                    DevExpress.Xpf.Editors.BaseEdit bEditMeasureCode = comp.eMeasureCode;
                    {
                        Binding binding = new Binding("Code")
                        {
                            Source = data.MeasureCode,
                            Mode = BindingMode.TwoWay
                        };
                        bEditMeasureCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                       
                    }


                    // checkBox1 is captured here but only bound further down, to IsSoprovozhdenie.
                    DevExpress.Xpf.Editors.BaseEdit checkSoprovozhdenie = comp.checkBox1;
                    {
                        // Every binding below uses data itself as Source in TwoWay mode, so edits
                        // flow straight into the G52, and changes it reports show in the editors.
                        // SetBinding replaces any binding left from a previous DataSource.
                        Binding binding = new Binding("DocNumber")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eDocNumber.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                    }


                    {
                        Binding binding = new Binding("DocDate")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eDocDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                    }


                    {
                        Binding binding = new Binding("GuaranteeName")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eGuaranteeName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                     }


                    {
                        Binding binding = new Binding("BIC")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eBIC.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                     }


                    {
                        Binding binding = new Binding("IsSoprovozhdenie")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        checkSoprovozhdenie.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                    }

                    {
                        Binding binding = new Binding("GeneralNumber")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eGeneralNumber.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                      
                    }

                    {
                        Binding binding = new Binding("GeneralDate")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eGeneralDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                  
                    }


                    {
                        Binding binding = new Binding("GeneralNumber")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eGeneralNumber.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                  
                    }


                    {
                        Binding binding = new Binding("GeneralDate")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eGeneralDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                   
                    }


                    {
                        Binding binding = new Binding("GuaranteeNumber")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eGuaranteeNumber.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                    }

                    {
                        Binding binding = new Binding("GuaranteeDate")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eGuaranteeDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                    }


                    {
                        Binding binding = new Binding("AddGuaranteeNumber")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eAddGuaranteeNumber.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                    }


                    {
                        Binding binding = new Binding("AddGuaranteeDate")
                        {
                            Source = data,
                            Mode = BindingMode.TwoWay
                        };
                        comp.eAddGuaranteeDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);
                    }


                    // The address is not edited field by field here: the whole GuaranteeAddress
                    // object is bound into eAddress's own DataSource property.
                    Binding bindingAddress = new Binding("GuaranteeAddress") { Source = data, Mode = BindingMode.TwoWay };
                    comp.eGuaranteeAddress.SetBinding(eAddress.DataSourceProperty, bindingAddress);
                }
                else
                {
                    // Any value that is not a G52 also throws, and the message names the rejected
                    // type.
                    throw new Exception("eG52.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
                }
            }
        }

        /// <summary>
        /// Exposes eMeasureCode as the default element of this control.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return eMeasureCode;
            }
        }

        /// <summary>
        /// Relies on Tag holding a LayerManager and passes BackLayer this control's Canvas z-index.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        /// <summary>
        /// Обработка поступающего на вход текста
        /// </summary>
        private void ClassKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter moves focus to the next element. F2 opens the measure-code lookup only when
            // pressed in eMeasureCode, by calling the link handler with null arguments, which that
            // handler does not read.
            if (e.Key == Key.Return)
                ((System.Windows.UIElement)Keyboard.FocusedElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            else if ((e.Key == Key.F2) && (sender == eMeasureCode))
                linkDocumentCode_Click(null, null);

        }

        private void linkDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            // Passes the current DataSource's MeasureCode object to dictionary 41. Until
            // DataSource is first set, the property is null and reading MeasureCode throws.
            AppData.Dictionarys.GetDictionary(41).Exec(DataSource.MeasureCode, null);

        }

    }
}
