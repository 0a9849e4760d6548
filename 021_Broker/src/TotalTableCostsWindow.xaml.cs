/*
 * Hosts the total costs table control for a TableCosts object and decides whether the window may
 * close. DataSource is forwarded to ucTotalTableCosts1, so the window keeps no cost state of its
 * own. Every close, whether from bOK or otherwise, passes through Window_Closing, which runs
 * ClosingTableCosts and cancels the close when it returns false.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using BrokerDataClasses;
using DevExpress.Xpf.Grid;


namespace Broker
{
  public partial class TotalTableCostsWindow : Window
  {
		public TotalTableCostsWindow ( Boolean OpenCurrencyFirst = false )
		{
			this.InitializeComponent();

		  // Runs on Loaded rather than in the constructor, so a DataSource assigned after
		  // construction is the one whose currency list opens.
		  Loaded += ( sender, args ) =>
		  {
		    if ( OpenCurrencyFirst )
		      if ( this.DataSource != null )
		        this.DataSource.OpenCurrencyList();
		  };
		}

    public BrokerDataClasses.TableCosts DataSource
    {
      get
      {
        return ucTotalTableCosts1.DataSource;
      }
      set
      {
				ucTotalTableCosts1.DataSource = value;
      }
    }
    private void bOK_Click(object sender, RoutedEventArgs e)
    {
      this.DataSource.NeedResetCalc();
      this.Close();
    }

    private void        Window_Closing ( object sender, System.ComponentModel.CancelEventArgs e ) => e.Cancel = !ClosingTableCosts();

    /// <summary>
    /// При закрытии.
    /// Задать вопрос - надо.
    /// </summary>
    /// <returns>Закрывать ли</returns>
    private bool ClosingTableCosts()
    {
      // Validation runs before the KTS recalculation, and the KTS steps below take effect even
      // when the user then cancels the close.
      string s = DataSource.ValidateMainParameters();
      if ( DataSource.CalcCostMode == CalcCostMode.Calculation && DataSource.IsKTS ) // Если это КТС, то Расчет Гр 23 - скрыт, соответственно всегда расчет не произошел, нужно просчитать
      {
        DataSource.UpdateG23();// по таможенной стоиомсти либо значения Гр 23
        DataSource.RecalcGoodys();
      }
      if ( DataSource.IsKTS ) DataSource.CalcCostMode = CalcCostMode.Customs;

      if(!string.IsNullOrEmpty ( s )) {
        var result = MessageBox.Show(this,
          s+"\r\nЗакрыть общую таблицу расходов?",
          "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
        if(result == MessageBoxResult.OK)
          return true;
        else
          return false;
      }

      return true;
    }

    private void Window_Closed(object sender, EventArgs e)
    {
      ucTotalTableCosts1.UnhandledCurrencyChanged();
    }
  }
}
