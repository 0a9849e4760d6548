/*
 * Edits a G8 data object. Assigning DataSource checks the value and binds CheckG14 to the owning
 * GTD's G8from14 flag. It then decides whether the top grid is shown and whether the nested eDcl
 * editor is enabled, and finally passes the object to eDcl. The click handlers open numbered
 * dictionaries from AppData.Dictionarys against DataSource or its BranchDescription, so DataSource
 * must be set before any of them run. On unload under an export regime, the data is copied into
 * the GTD's g9 and g14 where those are still clear.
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

namespace Broker.GTD.R2.G8Components
{
  /// <summary>
  /// Логика взаимодействия для eG8_ex_R2.xaml
  /// </summary>
  public partial class eG8_ex_R2 : UserControl
    {
    
    /// <summary>
    /// Exposes the RNN editor nested in eDcl.eITN2 as this control's default element.
    /// </summary>
    public System.Windows.UIElement DefaultElement
    {
      get { return eDcl.eITN2.eRNN; }
    }

      /// <summary>
      /// Registered in the static constructor with DataSourceChnaged as its change callback;
      /// because it is typed as G8, SetValue rejects values of other types before the callback
      /// runs.
      /// </summary>
      public static readonly DependencyProperty DataSourceProperty;

        public eG8_ex_R2()
        {
            InitializeComponent();
            // Makes the KZ and foreign contractor indicator check boxes, and their labels, visible
            // inside the nested eDcl editor.
            eDcl.cbContractorIndicatorKZ.Visibility = Visibility.Visible;
            eDcl.cbContractorIndicatorForeign.Visibility = Visibility.Visible;
            eDcl.lblContractorKZ.Visibility = Visibility.Visible;
            eDcl.lblContractorForeign.Visibility = Visibility.Visible;
        }

        static eG8_ex_R2()
        {
            PropertyMetadata md = new PropertyMetadata(DataSourceChnaged);
            DataSourceProperty = DependencyProperty.Register("DataSource",
                                                             typeof(G8),
                                                             typeof(eG8_ex_R2),
                                                             md);
        }

        private static void DataSourceChnaged(DependencyObject sender,
                                              DependencyPropertyChangedEventArgs e)
        {
            // The callback fires only on an actual change, so assigning null while the value is
            // already null passes silently, whereas clearing a set value throws here.
            if (e.NewValue == null)
                throw new Exception(string.Format("{0}.DataSource не может быть null.",
                                                  typeof(eG8_ex_R2).Name));
            if (e.NewValue is G8)
            {
              eG8_ex_R2 control = (eG8_ex_R2)sender;
              G8 data = (G8)e.NewValue;

              // проставить признак, что ОКА из 14 графы
              BrokerDataClasses.GTD gtd = ((SaveObject)data).MainObject as BrokerDataClasses.GTD;
              // MainObject is read through SaveObject; when it is not a GTD, gtd is null, CheckG14
              // stays unbound and the top grid is collapsed below.
              if (gtd != null)
                control.CheckG14.SetBinding(CheckEdit.EditValueProperty, new Binding("G8from14") { Source = gtd, Mode = BindingMode.TwoWay });

              // Enabling first means an editor locked for an earlier GTD with G8from14 set becomes
              // editable again when the new data does not call for locking.
              control.eDcl.IsEnabled = true;
              // The top grid holding CheckG14 appears only for a GTD while the transition-period
              // setting holds; in that case a true G8from14 leaves eDcl read-only. Example: with a
              // GTD present, the period on and G8from14 true, GridTop is visible and eDcl is
              // disabled.
              if ((gtd != null) && (BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT_5_12_0))
              {
                control.GridTop.Visibility = Visibility.Visible;
                if (gtd.G8from14)
                  control.eDcl.IsEnabled = false;
              }
              else
                control.GridTop.Visibility = Visibility.Collapsed;

              // The nested eDcl editor receives the same object that was assigned here, after
              // binding and enabling are settled.
              control.eDcl.DataSource = data;
                return;
            }
            // Reached only for a non-null value that is not a G8.
            throw new Exception(string.Format("{0}.DataSource не поддерживает тип объекта \"{1}\"",
                                              typeof(eG8_ex_R2).Name,
                                              e.NewValue.GetType().FullName));
        }

        /// <summary>
        /// The getter casts the stored value, so it returns null until a G8 is assigned, and every
        /// handler below dereferences it.
        /// </summary>
        public G8 DataSource
        {
            get { return (G8)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }


      /// <summary>
      /// Asks the LayerManager stored in Tag to step back from the layer at this control's Panel
      /// z-index; Tag must hold a LayerManager.
      /// </summary>
      private void button1_Click(object sender, RoutedEventArgs e)
      {
        (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
      }

    private void linkINN_Click(object sender, RoutedEventArgs e)
    {
      // Dictionary 20 is applied to DataSource; when Exec returns true, every BranchDescription
      // field below is blanked, so no branch data from before the selection remains.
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
      // Finds the dictionary 20 record that matches DataSource; without one there is no
      // participant ID to list branches for, and a notice is shown instead.
      BrokerDataClasses.Spr.sprParticipantsVEDRec rec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(this.DataSource) as BrokerDataClasses.Spr.sprParticipantsVEDRec;
      if (rec != null)
      {
        // Dictionary 21 is opened with 570 and the participant's ID, and the cast assumes it
        // yields sprFilials; an empty list means there are no branches to choose from.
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
      // Applies dictionary 29 to DataSource itself, whereas lBrKato_Click applies it to
      // BranchDescription.
      AppData.Dictionarys.GetDictionary(29).Exec(this.DataSource);
    }

    private void lKategory_Click(object sender, RoutedEventArgs e)
    {
      // Applies dictionary 28 to DataSource itself, whereas lBrKategory_Click applies it to
      // BranchDescription.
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

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      // Under an export regime, copies the data into g9 and g14 of the GTD, but only into those
      // still clear, so existing content is not overwritten; each copy then gets
      // ContractorIndicator set to false.
      if (this.DataSource.MainObject is BrokerDataClasses.GTD)
      {
        BrokerDataClasses.GTD gtd = (BrokerDataClasses.GTD)this.DataSource.MainObject;
        if (gtd.Regime.Direction == Direction.Экспорт)
        {
          if (gtd.g9.IsClear)
          {
            gtd.g9.Assign(this.DataSource);
            gtd.g9.ContractorIndicator = false;
          };
          if (gtd.g14.IsClear)
          {
            gtd.g14.Assign(this.DataSource);
            gtd.g14.ContractorIndicator = false;
          };
        };
      };

    }

    private void bInstruction_Click(object sender, RoutedEventArgs e)
    {
      // Opens the instruction keyed "g8" for the current data object.
      Helper.OpenInstruction(this.DataSource, "g8");
    }
    }
}
