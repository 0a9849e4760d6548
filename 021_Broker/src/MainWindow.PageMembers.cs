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
    /// PageInfo and Resolution2ConversionCopyMarker (moved whole from MainWindow.15.xaml.cs), the
    /// progress bar of the status bar (moved whole from MainWindow.9.xaml.cs), GetPath and
    /// SaveFocusedElement (moved whole from MainWindow.2.xaml.cs, for MainWindow.1 and .8).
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
    }
}
