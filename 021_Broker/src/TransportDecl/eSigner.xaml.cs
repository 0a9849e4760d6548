/*
 * A WPF user control for editing a Signer. When DataSource is set, the static change callback
 * binds each editor two-way to the Signer, its Sertificate and its ServiceContract, and expands
 * the sections whose documents already hold a number or name. The remaining handlers return to the
 * previous layer through the LayerManager kept in Tag, turn Enter into focus movement, and run a
 * participants dictionary whose result updates the customs delegate on the owning TDTransportMain.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Linq.Expressions;
using Core;
using Sector.Core;
using CommonLib;
using BrokerDataClasses;
using BrokerDataClasses.TDTransport;
using CommonControl;
using DevExpress.Xpf.Editors;

namespace Broker.TransportDecl
{
    public partial class eSigner : UserControl
    {
        /// <summary>
        /// The change callback runs only when the stored value actually changes, so assigning the
        /// same Signer again does not rebuild the bindings.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(Signer),
                                                                                                          typeof(eSigner),
                                                                                                          new PropertyMetadata(DataSourceChanged));

        /// <summary>Для привязки в XAML. Источник данных</summary>
        public Signer DataSource
        {
            get { return (Signer)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>Вызывается при изменении источника данных</summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The static field is overwritten on every change and then points at the control whose
            // DataSource was set most recently; all editor access below goes through it.
            fThis = (sender as eSigner);

            // Выполняем привязку View-полей к Model
            if (e.NewValue == null)
            {
                // The callback runs inside SetValue, so this exception reaches whoever assigned
                // DataSource, whether code or a binding.
                throw new Exception("eCrewInfo.DataSource не может быть null.");
            }

            if (e.NewValue is Signer)
            {
                Signer Model = (Signer)e.NewValue;

                // Each binding names the model as an explicit Source instead of relying on
                // DataContext, and TwoWay makes edits write straight back into the Signer.
                Binding bind = new Binding("PersonSurname");
                bind.Source = Model;
                bind.Mode = BindingMode.TwoWay;
                fThis.ePersonSurname.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("PersonName");
                bind.Source = Model;
                bind.Mode = BindingMode.TwoWay;
                fThis.ePersonName.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("PersonMiddleName");
                bind.Source = Model;
                bind.Mode = BindingMode.TwoWay;
                fThis.ePersonMiddleName.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("PersonPost");
                bind.Source = Model;
                bind.Mode = BindingMode.TwoWay;
                fThis.ePersonPost.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("IssueDate");
                bind.Source = Model;
                bind.Mode = BindingMode.TwoWay;
                fThis.eIssueDate.SetBinding(DateEditor.EditValueProperty, bind);

                bind = new Binding("RepresentativeName");
                bind.Source = Model;
                bind.Mode = BindingMode.TwoWay;
                fThis.eRepresentativeName.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("PrDocumentName");
                // The source is the Sertificate object as it is at this moment, so the Signer must
                // have non-null Sertificate and ServiceContract here. If the Signer later replaces
                // either object, these editors stay bound to the old one.
                bind.Source = Model.Sertificate;
                bind.Mode = BindingMode.TwoWay;
                fThis.eSertificatePrDocumentName.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("PrDocumentNumber");
                bind.Source = Model.Sertificate;
                bind.Mode = BindingMode.TwoWay;
                fThis.eSertificatePrDocumentNumber.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("PrDocumentDate");
                bind.Source = Model.Sertificate;
                bind.Mode = BindingMode.TwoWay;
                fThis.eSertificatePrDocumentDate.SetBinding(DateEditor.EditValueProperty, bind);

                bind = new Binding("PrDocumentName");
                bind.Source = Model.ServiceContract;
                bind.Mode = BindingMode.TwoWay;
                fThis.eServiceContractPrDocumentName.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("PrDocumentNumber");
                bind.Source = Model.ServiceContract;
                bind.Mode = BindingMode.TwoWay;
                fThis.eServiceContractPrDocumentNumber.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("PrDocumentDate");
                bind.Source = Model.ServiceContract;
                bind.Mode = BindingMode.TwoWay;
                fThis.eServiceContractPrDocumentDate.SetBinding(DateEditor.EditValueProperty, bind);


                // A section is opened only when its number or name is non-empty; a date alone does
                // not open it. For example, an empty number with the name "X" expands the section.
                // Nothing here collapses a section, so one opened for an earlier Signer stays
                // open.
                if (!String.IsNullOrEmpty(Model.Sertificate.PrDocumentNumber) || !String.IsNullOrEmpty(Model.Sertificate.PrDocumentName))
                {
                    fThis.expSertificate.IsExpanded = true;
                }
                if (!String.IsNullOrEmpty(Model.ServiceContract.PrDocumentNumber) || !String.IsNullOrEmpty(Model.ServiceContract.PrDocumentName))
                {
                    fThis.expServiceContract.IsExpanded = true;
                }

            }
            else
            {
                // Any non-Signer value is rejected, and the message includes its full type name.
                throw new Exception("eSigner.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
            }

        }

        /// <summary>В C# нельза объявить обработчики событий в XAML до класса, поэтому делаем так</summary>
        private static eSigner fThis;

        public eSigner()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tag must hold a LayerManager or the cast throws. The control's own Z-index is passed to
        /// BackLayer, and then the last layer type name is cleared.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            ((LayerManager)Tag).BackLayer((int)Panel.GetZIndex(this));
            ((LayerManager)Tag).LastLayerTypeName = "";
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the next element like Tab. Marking the key handled stops it
            // from reaching other handlers.
            if (e.Key == Key.Return)
            {
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void Hyperlink_OpensprVED_OnClick(object sender, RoutedEventArgs e)
        {
            // If the dictionary lookup returns null, the click does nothing.
            var sprWindow = AppData.Dictionarys.GetDictionary(20);

            if (sprWindow != null)
            {
                // The participant matching the signer's BIN is looked up before the window runs
                // and is passed to Exec together with the signer.
                var rec = ((BrokerDataClasses.Spr.sprParticipantsVED)sprWindow).GetParticipantByBIN(DataSource.BIN);
                ((BrokerDataClasses.Spr.sprParticipantsVED)sprWindow).EndRussian();
                sprWindow.Exec(DataSource, rec);

                // The participant is looked up again after Exec, so the delegate decision below
                // uses the record as it stands once the dictionary has finished.
                rec = ((BrokerDataClasses.Spr.sprParticipantsVED) AppData.Dictionarys.GetDictionary(20)).GetParticipantByBIN(DataSource.BIN);

                var m = DataSource.MainObject as BrokerDataClasses.TDTransport.TDTransportMain;
                // Nothing is changed unless the signer belongs to a TDTransportMain and a
                // participant with that BIN exists.
                if (m != null && rec != null)
                {
                    // The delegate list is reloaded before the ID is assigned. The ID then becomes
                    // the participant's ID, or 0 when the participant is not a customs delegate.
                    m.ReloadCustomsDelegates();

                    if (rec.IsCustomsDelegate)
                    {
                        m.CustomsDelegateID = rec.ID;
                    }
                    else
                    {
                        m.CustomsDelegateID = 0;
                    }
                }
            }
        }

        private void expSertificate_Collapsed(object sender, RoutedEventArgs e)
        {
        }

        private void expSertificate_Expanded(object sender, RoutedEventArgs e)
        {
        }

        private void expServiceContract_Expanded(object sender, RoutedEventArgs e)
        {
        }

        private void expServiceContract_Collapsed(object sender, RoutedEventArgs e)
        {
        }
    }
}
