/*
 * Edits a G9 data object the same way the G8 editor handles its own. Assigning DataSource checks
 * the value and binds CheckG14 to the owning GTD's G9from14 flag. It then sets the top grid's
 * visibility and whether eDcl is enabled, and hands the object to eDcl. The static field fThis
 * keeps the last control whose DataSource changed, and the static data_PropertyChanged handler
 * uses it to reach an instance. The click handlers run numbered dictionaries against DataSource or
 * its BranchDescription.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using Broker.CommonControls;
using BrokerDataClasses;
using Sector.Core;

namespace Broker.GTD.R2.G9Components
{
  /// <summary>
  /// Логика взаимодействия для eG9_ex_R2.xaml
  /// </summary>
  public partial class eG9_ex_R2 : UserControl
    {
    
    /// <summary>
    /// Exposes the RNN editor nested in eDcl.eITN2 as this control's default element.
    /// </summary>
    public System.Windows.UIElement DefaultElement
    {
      get { return eDcl.eITN2.eRNN; }
    }

      /// <summary>
      /// Typed as G9, so SetValue rejects other types before DataSourceChnaged runs; null passes
      /// that check and is handled in the callback.
      /// </summary>
      public static readonly DependencyProperty DataSourceProperty;

        public eG9_ex_R2()
        {
            InitializeComponent();
        }

        static eG9_ex_R2()
        {
            PropertyMetadata md = new PropertyMetadata(DataSourceChnaged);
            DataSourceProperty = DependencyProperty.Register("DataSource",
                                                             typeof(G9),
                                                             typeof(eG9_ex_R2),
                                                             md);
        }

        /// <summary>
        /// Shared by every instance and overwritten on each DataSource change, it holds whichever
        /// eG9_ex_R2 was bound most recently and is null before the first binding.
        /// </summary>
        private static eG9_ex_R2 fThis = null;

        private static void DataSourceChnaged(DependencyObject sender,
                                              DependencyPropertyChangedEventArgs e)
        {
            // The callback fires only on a real change, so setting null while the value is already
            // null does not throw.
            if (e.NewValue == null)
                throw new Exception(string.Format("{0}.DataSource не может быть null.",
                                                  typeof(eG9_ex_R2).Name));
            // Recorded before the rest of the setup so data_PropertyChanged can reach this
            // control.
            fThis = (eG9_ex_R2)sender;
            if (e.NewValue is G9)
            {
                eG9_ex_R2 control = (eG9_ex_R2)sender;
                G9 data = (G9)e.NewValue;

                // проставить признак, что ОКА из 14 графы
              BrokerDataClasses.GTD gtd = ((SaveObject)data).MainObject as BrokerDataClasses.GTD;
              // When MainObject is not a GTD, CheckG14 stays unbound and the top grid is collapsed
              // below.
              if (gtd != null)
                control.CheckG14.SetBinding(CheckEdit.EditValueProperty, new Binding("G9from14") { Source = gtd, Mode = BindingMode.TwoWay });

              // Resetting to enabled undoes a lock left by earlier data before the G9from14 check
              // decides again.
              control.eDcl.IsEnabled = true;
              // Example: with a GTD present, the transition-period setting on and G9from14 true,
              // GridTop shows and eDcl is disabled; with no GTD, GridTop is collapsed and eDcl
              // stays enabled.
              if ((gtd != null) && (BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT_5_12_0))
              {
                control.GridTop.Visibility = Visibility.Visible;
                if (gtd.G9from14)
                  control.eDcl.IsEnabled = false;
              }
              else
                control.GridTop.Visibility = Visibility.Collapsed;

              control.eDcl.DataSource = data;
                return;
            }
            throw new Exception(string.Format("{0}.DataSource не поддерживает тип объекта \"{1}\"",
                                              typeof(eG9_ex_R2).Name,
                                              e.NewValue.GetType().FullName));
        }

        /// <summary>
        /// Acts on fThis rather than on sender, so it needs a control to have been bound first and
        /// always targets the most recent one.
        /// </summary>
        private static void data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsOrganization")
            {
                fThis.Redraw();
            }
        }

        public G9 DataSource
        {
            get { return (G9)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }


      /// <summary>
      /// Tag must hold a LayerManager, which steps back from the layer at this control's z-index.
      /// </summary>
      private void button1_Click(object sender, RoutedEventArgs e)
      {
        (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
      }

    private void rbOrg_Checked(object sender, RoutedEventArgs e)
    {
      this.Redraw();
    }

    private void Redraw()
    {
    }

    private void expander1_Expanded(object sender, RoutedEventArgs e)
    {
      this.Redraw();
    }

    private void expander1_Collapsed(object sender, RoutedEventArgs e)
    {
      this.Redraw();
    }

    private void linkINN_Click(object sender, RoutedEventArgs e)
    {
      // When dictionary 20 accepts the selection for DataSource, all branch fields below are
      // blanked.
      if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(this.DataSource))
      {
        (DataSource as Declarant).BranchDescription.BIN = "";
        (DataSource as Declarant).BranchDescription.KPP = "";
        (DataSource as Declarant).BranchDescription.OrganizationName = "";
        (DataSource as Declarant).BranchDescription.ITN.RNN = "";
        (DataSource as Declarant).BranchDescription.Address.City = "";
        (DataSource as Declarant).BranchDescription.Address.Country.Code = "";
        (DataSource as Declarant).BranchDescription.Address.Country.Name = "";
        (DataSource as Declarant).BranchDescription.Address.PostalCode = "";
        (DataSource as Declarant).BranchDescription.Address.Region = "";
        (DataSource as Declarant).BranchDescription.Address.StreetHouse = "";
      }
    }

    private void linkNameOb_Click(object sender, RoutedEventArgs e)
    {
      // Without a matching participant record there is no ID to pass to the branch dictionary, so
      // a notice is shown.
      BrokerDataClasses.Spr.sprParticipantsVEDRec rec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(this.DataSource) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
      if (rec != null)
      {
        // An empty branch list from dictionary 21 (arguments 570 and the participant ID) leads to
        // a notice rather than an empty chooser.
        BrokerDataClasses.Spr.sprFilials dic = (BrokerDataClasses.Spr.sprFilials)AppData.Dictionarys.GetDictionary(21, 570, new object[] { rec.ID });
        if (dic.List.Count > 0)
        {
          dic.Exec(DataSource.BranchDescription);
        }
        else
        {
          MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
        };
      }
      else
      {
        MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
      };

    }
    private void lKato_Click(object sender, RoutedEventArgs e)
    {
      // Dictionary 29 targets DataSource here and BranchDescription in lBrKato_Click.
      AppData.Dictionarys.GetDictionary(29).Exec(this.DataSource);
    }

    private void lKategory_Click(object sender, RoutedEventArgs e)
    {
      // Dictionary 28 targets DataSource here and BranchDescription in lBrKategory_Click.
      AppData.Dictionarys.GetDictionary(28).Exec(this.DataSource);
    }

    private void lBrKategory_Click(object sender, RoutedEventArgs e)
    {
      AppData.Dictionarys.GetDictionary(28).Exec(DataSource.BranchDescription);
    }

    private void lBrKato_Click(object sender, RoutedEventArgs e)
    {
      AppData.Dictionarys.GetDictionary(29).Exec(DataSource.BranchDescription);
    }

    private void bInstruction_Click(object sender, RoutedEventArgs e)
    {
      // Opens the instruction keyed "g9" for the current data object.
      Helper.OpenInstruction(this.DataSource, "g9");
    }
    }
}
