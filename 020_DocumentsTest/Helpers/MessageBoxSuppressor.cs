using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace UnitTests
{
	/// <summary>
	/// Answers the message boxes the code under test shows, so a test never waits on one: every interval
	/// milliseconds the visible message boxes (Win32 dialogs "#32770") of this process get the given button
	/// (OK, else Cancel, when the box has not that button). In aggressive mode every other dialog window of
	/// the process (a window with an owner) is closed too; bounded mode leaves those open. Message boxes
	/// exist on Windows only: elsewhere the suppressor does nothing.
	/// </summary>
	public sealed class MessageBoxSuppressor : IDisposable
	{
		/// <summary>Buttons of a message box (their Win32 ids).</summary>
		public enum DialogButton
		{
			OK = 1,
			Cancel = 2,
			Yes = 6
		}

		private const uint WM_COMMAND = 0x0111;
		private const uint WM_CLOSE = 0x0010;
		private const uint GW_OWNER = 4;

		private readonly DialogButton _button;
		private readonly Action<string> _log;
		private readonly bool _aggressiveMode;
		private readonly Timer _timer;

		public MessageBoxSuppressor(DialogButton button, int interval = 20, Action<string> log = null, bool aggressiveMode = false)
		{
			_button = button;
			_log = log;
			_aggressiveMode = aggressiveMode;
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				_timer = new Timer(s => Answer(), null, interval, interval);
		}

		public void Dispose()
		{
			_timer?.Dispose();
		}

		private void Answer()
		{
			try
			{
				uint process = (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
				EnumWindows((hwnd, l) =>
				{
					uint owner;
					GetWindowThreadProcessId(hwnd, out owner);
					if (owner == process && IsWindowVisible(hwnd))
						Answer(hwnd);
					return true;
				}, IntPtr.Zero);
			}
			catch (Exception e)
			{
				_log?.Invoke(e.Message);
			}
		}

		private void Answer(IntPtr hwnd)
		{
			var name = new StringBuilder(256);
			GetClassName(hwnd, name, name.Capacity);
			var title = new StringBuilder(256);
			GetWindowText(hwnd, title, title.Capacity);
			if (name.ToString() == "#32770")
			{
				foreach (var id in new[] { _button, DialogButton.OK, DialogButton.Cancel })
				{
					IntPtr item = GetDlgItem(hwnd, (int)id);
					if (item != IntPtr.Zero)
					{
						_log?.Invoke(title + ": " + id);
						PostMessage(hwnd, WM_COMMAND, (IntPtr)(int)id, item);
						return;
					}
				}
			}
			else if (_aggressiveMode && GetWindow(hwnd, GW_OWNER) != IntPtr.Zero)
			{
				_log?.Invoke(title + ": closed");
				PostMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
			}
		}

		private delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

		[DllImport("user32.dll")]
		private static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);

		[DllImport("user32.dll")]
		private static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint processId);

		[DllImport("user32.dll")]
		private static extern bool IsWindowVisible(IntPtr hwnd);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern int GetClassName(IntPtr hwnd, StringBuilder name, int count);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern int GetWindowText(IntPtr hwnd, StringBuilder text, int count);

		[DllImport("user32.dll")]
		private static extern IntPtr GetDlgItem(IntPtr hwnd, int id);

		[DllImport("user32.dll")]
		private static extern IntPtr GetWindow(IntPtr hwnd, uint command);

		[DllImport("user32.dll")]
		private static extern bool PostMessage(IntPtr hwnd, uint message, IntPtr wParam, IntPtr lParam);
	}
}
