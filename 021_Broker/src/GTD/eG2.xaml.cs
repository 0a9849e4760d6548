/*
 * Edits a G2 record through an embedded eDcl editor. Setting the DataSource dependency property
 * runs a callback that checks the value and hands it to eDcl. Click handlers let the user pick the
 * record from dictionary 20, which clears its branch details, or choose a branch from dictionary
 * 21 keyed by the picked participant's ID. When the control unloads and the G2 belongs to a GTD,
 * the same data is copied into that GTD's g9 and g14, but only where those are still clear.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using Broker.CommonControls;
using BaseDict;
using Sector.Core;
using System.Windows.Input;

namespace Broker.GTD
{
    using GTD = BrokerDataClasses.GTD;

    /// <summary>
    /// Interaction logic for eG2.xaml
    /// </summary>
    public partial class eG2 : UserControl
    {

        /// <summary>
        /// Returns the eRNN element inside the eITN1 part of the eDcl editor, so a caller can reach
        /// that field without knowing the nested layout.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return eDcl.eITN1.eRNN;
            }
        }
        
               
        public eG2()
        {
            InitializeComponent();
        
        }

        /// <summary>
        /// DataSourceProperty has no initializer, so it is registered here, once for the type,
        /// before any instance or the DataSource accessors can use it.
        /// </summary>
        static eG2()
        {
            PropertyMetadata p = new PropertyMetadata(DataSourceChnaged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G2), typeof(eG2), p);
        }
        /// <summary>
        /// Runs on every change of DataSource. Null and any value that is not a G2 throw an
        /// exception, so the property can never be cleared back to null. A G2 is passed straight on
        /// to eDcl.DataSource.
        /// </summary>
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eG2.DataSource не может быть null.");
            if (e.NewValue is G2)
            {
                eG2 cont = sender as eG2;
                G2 SetValue = e.NewValue as G2;
                cont.eDcl.DataSource = SetValue;
            }
            else
            {
                throw new Exception("eG2.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        public static readonly DependencyProperty DataSourceProperty;
        public G2 DataSource
        {
            get { return (G2)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        
        /// <summary>
        /// Asks the LayerManager held in Tag to step back from the layer at this control's Z-index,
        /// so Tag must hold a LayerManager before this button is used.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            LayerManager lm = (Tag as LayerManager);
            lm.BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// The branch fields are emptied only when Exec on dictionary 20 returns true. A pick that
        /// returns false leaves them as they were.
        /// </summary>
        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.Dictionarys.GetDictionary(20).Exec(DataSource, null))
            {
                DataSource.BranchDescription.BIN = "";
                DataSource.BranchDescription.KPP = "";
                DataSource.BranchDescription.OrganizationName = "";
                DataSource.BranchDescription.ITN.RNN = "";
                DataSource.BranchDescription.Address.City = "";
                DataSource.BranchDescription.Address.Country.Code = "";
                DataSource.BranchDescription.Address.Country.Name = "";
                DataSource.BranchDescription.Address.PostalCode = "";
                DataSource.BranchDescription.Address.Region = "";
                DataSource.BranchDescription.Address.StreetHouse = "";
            }
        }

        /// <summary>
        /// The record matching DataSource must be a sprParticipantsVEDRec, because the as cast
        /// yields null for any other type. Its ID selects the dictionary 21 list, and Exec runs on
        /// BranchDescription only if that list has entries. An empty list or a missing record ends
        /// in a warning box instead.
        /// </summary>
        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.Spr.sprParticipantsVEDRec rec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
            if (rec != null)
            {
                BrokerDataClasses.Spr.sprFilials filDic = (BrokerDataClasses.Spr.sprFilials)AppData.Dictionarys.GetDictionary(21, 570, rec.ID);// Справочник филиалов
                if (filDic.List.Count > 0)
                {

                    filDic.Exec(DataSource.BranchDescription, null);
                }
                else
                {
                    MessageBox.Show("Филиалы не найдены!","Внимание!",MessageBoxButton.OK,MessageBoxImage.Asterisk);
                }
            }
            else
            {
                MessageBox.Show("В справочнике не найден участник ВЭД!","Внимание!",MessageBoxButton.OK,MessageBoxImage.Asterisk);
            }
        }
       
        private void eAddressObosob_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// On Enter, the sender's binding is refreshed before focus moves to the next element in
        /// traversal order. Any other key, or no focused element, does nothing here.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Each of g9 and g14 is filled from DataSource through Assign only while it reports
        /// IsClear, so data already entered there is not overwritten. Nothing happens when
        /// MainObject is not a GTD.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataSource.MainObject is GTD)
            {
                GTD gtd = DataSource.MainObject as GTD;
                if(gtd.g9.IsClear)
                {
                    gtd.g9.Assign(DataSource);
                }
                if(gtd.g14.IsClear)
                {
                    gtd.g14.Assign(DataSource);
                }
            }
        }
    } 
}
