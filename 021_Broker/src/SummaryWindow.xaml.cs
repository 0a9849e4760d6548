/*
 * Shows a two-column list of field totals for the document in DataSource, rebuilt each time
 * RefreshContent runs. The constructor binds the grid once to fSummaries. RefreshContent then
 * replaces the list's contents in place rather than assigning a new source, so the grid follows
 * through BindingList change notifications. The button handlers either rerun that refresh or close
 * the window. A caller must set DataSource before refreshing, otherwise nothing changes.
 */
namespace Broker
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Controls;
  
  using BrokerDataClasses;
  using BrokerDataClasses.KDT;


	public partial class SummaryWindow : Window
	{
    /// <summary>
    /// Label/value rows shown in the grid; each value is already turned into text with ToString
    /// before it is added.
    /// </summary>
    private BindingList<KeyValuePair<string, string>> fSummaries; 

		public SummaryWindow()
		{
      InitializeComponent();
		  this.fSummaries = new BindingList<KeyValuePair<string, string>>();

      grid.ItemsSource = fSummaries;
		}

    public BrokerSaveObject DataSource { get; set; }

    private void UpdateCaption(string value)
    {
      this.Title = String.Format("Суммирование граф ({0})", value);
    }

    /// <summary>
    /// Picks its branch by the exact runtime type of DataSource, so a subclass of GTD or KDT
    /// matches neither branch and leaves the list and caption as they were; a null DataSource
    /// returns the same way.
    /// </summary>
    public void RefreshContent()
    {
      if(DataSource == null)
        return;
      if(DataSource.GetType() == typeof(BrokerDataClasses.GTD))
      {
        fSummaries.Clear();
        BrokerDataClasses.GTD gtd = (BrokerDataClasses.GTD)DataSource;

        UpdateCaption("ДT");
        int packQ = 0;
        int containerQ = 0;
        decimal weightB = 0.0M;
        decimal weightN = 0.0M;
        decimal g12 = 0.0M;
        decimal g45 = 0.0M;
        decimal g42 = 0.0M;
        decimal g44 = 0.0M;
        if(gtd != null)
        {
          // Sums per-goods fields; g42 adds the number of entries in each item's g42 list,
          // skipping items flagged g42GratisDelivery. Example: two items whose g42 lists hold 3
          // and 2 entries, the second one flagged, give 3.
          for(int i = 0; i < gtd.VirtualGoodys.Count; i++)
          {
            packQ += gtd.VirtualGoodys[i].g31.GoodsPacking.PackageQuantity;
            containerQ += gtd.VirtualGoodys[i].g31.Containers.ContainerQuantity;
            weightB += gtd.VirtualGoodys[i].g35;
            weightN += gtd.VirtualGoodys[i].g38;
            g45 += gtd.VirtualGoodys[i].g45;
            if(!gtd.VirtualGoodys[i].g42GratisDelivery)
              g42 += gtd.VirtualGoodys[i].g42.Count;
            g44 += gtd.VirtualGoodys[i].g46;
            g12 += gtd.VirtualGoodys[i].OriginalInvoiceCost;
          }
        }
        
        // The payment total is summed over the gB list rather than over the goods, so it is a
        // separate figure from the Σ Гр 45 row.
        decimal g45_all=0;
        for ( int i = 0; i < gtd.gB.List.Count; i++ )
        {
            g45_all += gtd.gB.List[i].PaymentAmount;
        }

        fSummaries.Add(new KeyValuePair<string, string>("Колич. мест Гр 31", packQ.ToString()));
        fSummaries.Add(new KeyValuePair<string, string>("Вес брутто (КГ)", weightB.ToString()));
        fSummaries.Add(new KeyValuePair<string, string>("Вес нетто (КГ)", weightN.ToString()));
        // Гр 12 and Гр 22 are read straight from the declaration; the summed OriginalInvoiceCost
        // goes into its own row further down.
        fSummaries.Add(new KeyValuePair<string, string>("Гр 12", gtd.g12.ToString()));
        fSummaries.Add(new KeyValuePair<string, string>("Σ Гр 45", g45.ToString()));
        fSummaries.Add(new KeyValuePair<string, string>("Гр 22", gtd.g22gratis.ToString()));
        fSummaries.Add( new KeyValuePair<string, string>( "Σ Гр 42", g42.ToString() ) );
        fSummaries.Add(new KeyValuePair<string, string>("Σ исходной цены товара", g12.ToString()));
        fSummaries.Add(new KeyValuePair<string, string>("Σ Гр 46", g44.ToString()));
        fSummaries.Add( new KeyValuePair<string, string>( "Общая сумма платежей", g45_all.ToString() ) );

      }
      if(DataSource.GetType() == typeof(BrokerDataClasses.KDT.KDT))
      {
        fSummaries.Clear();
        BrokerDataClasses.KDT.KDT gtd = (BrokerDataClasses.KDT.KDT)DataSource;

        UpdateCaption("КДТ");
        decimal weightB = 0.0M;
        decimal weightN = 0.0M;
        decimal g45 = 0.0M;
        decimal g42 = 0.0M;
        if(gtd != null)
        {
          // Only weights, g45 and the g42 entry counts are summed here; there is no
          // gratis-delivery skip, so every item's g42 count is added.
          for(int i = 0; i < gtd.Goodys.Count; i++)
          {
            weightB += gtd.Goodys[i].g35;
            weightN += gtd.Goodys[i].g38;
            g45 += gtd.Goodys[i].g45;
            g42 += gtd.Goodys[i].g42.Count;
          }
        }

        fSummaries.Add(new KeyValuePair<string, string>("Вес брутто (КГ)", weightB.ToString()));
        fSummaries.Add(new KeyValuePair<string, string>("Вес нетто (КГ)", weightN.ToString()));
        fSummaries.Add(new KeyValuePair<string, string>("Гр 12", gtd.g12.ToString()));
        fSummaries.Add(new KeyValuePair<string, string>("Σ Гр 45", g45.ToString()));
        fSummaries.Add(new KeyValuePair<string, string>("Гр 22", gtd.g22.Count.ToString()));
        fSummaries.Add(new KeyValuePair<string, string>("Σ Гр 42", g42.ToString()));
      }
    }

    private void button1_Click(object sender, RoutedEventArgs e)
    {
      RefreshContent();
    }

    private void button2_Click ( object sender, RoutedEventArgs e )
    {
      Close();
    }

	}
}
