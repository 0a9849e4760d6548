using System;
using System.ComponentModel;
using System.Diagnostics;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Broker
{
    /// <summary>
    /// The members of the MainWindow partials that the pages call and that need no other partial:
    /// PageInfo and Resolution2ConversionCopyMarker, the progress bar of the status bar, GetPath and
    /// SaveFocusedElement (for MainWindow.SpecExcel and .SpecExcelExtended), OpenNR (for
    /// CommonControls/eGoods).
    /// </summary>
    public partial class MainWindow
    {
        public class PageInfo
        {
            public enum PageType
            {
                GTDMain = 1,
                DTS1,
                DTS2,
                DTS3,
                DTS4,
                StartPage,
                GTDGoodys,
                KTS,
                KTSGoody,
                KDT,
                KDTGoodys,
                ListGoodys,
                KDTListGoodys,
                KTSListGoodys,
                DTS2Main,
                DTS236,
                DTS46,
                DTS56,
                DTS61,
                KDTKTSMain,
                KDTKTSGoodys,
                KDTKTSListGoodys,

                PGC,
                PGCGoodys,
                PGCListGoodys,
                KDTKTS,
                KDTKTSCorrection
            }

            public PageType Type;
            public int Index;
            public object Data;
            public LayerManager LayerManager;
            public double Width;
            public double Height;
            public object UC;
        }

        public readonly struct Resolution2ConversionCopyMarker
        {
            public static Resolution2ConversionCopyMarker Enabled { get; } = new Resolution2ConversionCopyMarker(true);
            private Resolution2ConversionCopyMarker(bool isEnabled) => IsEnabled = isEnabled;
            public bool IsEnabled { get; }
        }

		#region ProgressBar

		/// <summary>
		/// All progress methods do nothing until the bar and its text block have been captured by
		/// their Loaded handlers.
		/// </summary>
		public void BeginProgressBar(string title)
		{
			if (progressBar == null || textBar == null)
				return;
			progressBar.Visibility = Visibility.Visible;
			progressBar.Value = 0;
			textBar.Visibility = System.Windows.Visibility.Visible;
			textBar.Text = title;
			DoEvents();
		}

		public void SetTitel(string title)
		{
			if (progressBar == null || textBar == null)
				return;
			textBar.Text = title;
            DoEvents();
		}

		public void DoProgressBar(double percentage)
		{
			if (progressBar == null)
				return;
			progressBar.Value = percentage;
			DoEvents();
		}

		/// <summary>
		/// This overload does not check textBar for null, unlike the others.
		/// </summary>
		private void DoProgressBar(double percentage, string title)
		{
			if (progressBar == null)
				return;
			textBar.Text = title;
			DoProgressBar(percentage);
		}

		public void EndProgressBar()
		{
			if (progressBar == null || textBar == null)
				return;
			progressBar.Visibility = Visibility.Hidden;
			textBar.Visibility = System.Windows.Visibility.Hidden;
			textBar.Text = "";
			DoEvents();
		}

		/// <summary>
		/// Pumps the dispatcher queue by synchronously invoking an empty delegate at Background
		/// priority, so pending render and input work runs first. This is what lets the progress
		/// bar repaint while a long loop holds the UI thread; without it the bar would only show
		/// its final state.
		/// </summary>
		public void DoEvents()
		{
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
													new ThreadStart(delegate { }));
		}

        #endregion ProgressBar

		private string GetPath() => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";

		public void SaveFocusedElement()
		{
			var focused = FocusManager.GetFocusedElement(this);
			if (focused != null)
			{
				// Raising LostFocus makes the focused editor push its pending value to the binding
				// source before the document is saved or replaced.
				focused.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
			}
		}

        /// <summary>
        /// goodsnumber is 1-based. A negative value collects the non-tariff rules for every good
        /// into NRWindow. A positive value opens GoodsInfoWindow for that single good or list item.
        /// Zero, or a number past the end, is not guarded and fails on indexing.
        /// </summary>
        public void OpenNR(int goodsnumber, bool isListGoody = false)
        {
            if (fData == null) throw new Exception("OpenNR fData = null");

            if (string.IsNullOrEmpty(fData.Regime.RegimeCode))
            {
                MessageBox.Show("Не выбран режим декларации!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            var sw = Stopwatch.StartNew();

            var temp = new BindingList<NRGoody>();
            // 1 means export and 2 means any other direction, which is the value SelectNR expects
            // here.
            var direction = (fData.Regime.Direction == Direction.Экспорт) ? 1 : 2;

            if (!string.IsNullOrEmpty(fData.Regime.RegimeCode))
            {
                #region [+] Все товары ...

                // Goods with an empty g33 code are skipped, so they produce no rows. Each row
                // stores the 1-based goods number.
                if (goodsnumber < 0)
                {
                    // Все товары ...
                    for (int q1 = 0; q1 < fData.Goodys.Count; q1++)
                    {
                        if (!string.IsNullOrEmpty(fData.Goodys[q1].g33))
                        {
                            var items = NonTarifRegulation.SelectNR(direction, fData.Regime.RegimeCode, fData.Goodys[q1].g33, fData.DateCalculate, true);
                            foreach (var nrItem in items)
                            {
                                var item = new NRGoody();
                                item.NRItem = nrItem;
                                item.Goody.GoodyNumList.Add(q1 + 1);
                                item.Goody.GoodyCode = fData.Goodys[q1].g33;
                                temp.Add(item);
                            }
                        }
                    }
                }

                #endregion
                #region [+] Конкретный товар ...
                else
                {
                    if (isListGoody)
                    {
                        // Список товаров
                        if (!string.IsNullOrEmpty(fData.ListGoodys[goodsnumber - 1].g33))
                        {
                            var wnd = new GoodsInfoWindow(fData.DateCalculate, fData.ListGoodys[goodsnumber - 1].g33, (fData.Regime.Direction == Direction.Экспорт) ? GoodsHelpDirection.Export : GoodsHelpDirection.Import, fData.Regime.RegimeCode);
                            wnd.Owner = this;
                            GTDService.Logger.GetLogger().LogText($"NR_OPEN_PREP_MS={sw.ElapsedMilliseconds}; mode=singleList");
                            wnd.ShowDialog();
                        }
                        // The single-good paths return before NRWindow, so the window for all
                        // goods opens only for a negative goodsnumber.
                        return;
                    }
                    else
                    {
                        // Обычный товар
                        if (!string.IsNullOrEmpty(fData.Goodys[goodsnumber - 1].g33))
                        {
                            var wnd = new GoodsInfoWindow(fData.DateCalculate, fData.Goodys[goodsnumber - 1].g33, (fData.Regime.Direction == Direction.Экспорт) ? GoodsHelpDirection.Export : GoodsHelpDirection.Import, fData.Regime.RegimeCode);
                            wnd.Owner = this;
                            GTDService.Logger.GetLogger().LogText($"NR_OPEN_PREP_MS={sw.ElapsedMilliseconds}; mode=single");
                            wnd.ShowDialog();
                        }
                        return;
                    }
                }

                #endregion
            }

            GTDService.Logger.GetLogger().LogText($"NR_OPEN_PREP_MS={sw.ElapsedMilliseconds}; mode=allGoods; goods={fData.Goodys.Count}; rows={temp.Count}");
            var wfrom = new NRWindow(temp);
            wfrom.Owner = this;
            wfrom.ShowInTaskbar = false;
            wfrom.DirectionEnabled = false;
            wfrom.ShowDialog();
        }
    }
}
