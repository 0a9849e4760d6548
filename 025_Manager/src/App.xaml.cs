/*
 * Runs the WPF application's startup. The static constructor hooks assembly resolution and starts
 * JIT profiling. OnStartup then shows a splash screen and parses the command line. Outside a
 * debugger it deletes Core.dll and BrokerDataClasses.dll from the program folder, so those
 * assemblies come from the resolver. It enforces a single instance, registers dependencies, builds
 * the main or design-editor window and hands it to AppStart. The static flag needopenFileFromGTM
 * is set during argument parsing and read later by the error messages and the single-instance
 * check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Broker;
using CommonLib;
using Core;
using Manager.UpdBackup;
using Sector.Account;
using Sector.Account.Types;
using Sector.Core;
using Application = System.Windows.Application;

namespace Manager
{
	public partial class App : Application
	{
		// для работы старого GTM 
		private static bool needopenFileFromGTM;

		/// <summary>
		/// The static constructor runs before any App member is used, so the resolver is subscribed
		/// before code touching Core or BrokerDataClasses types runs.
		/// </summary>
		static App()
		{
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

			// Any failure here is swallowed; startup continues without a profile-guided JIT.
			try
			{
				var jitDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					"Sector\\JitProfile");
				Directory.CreateDirectory(jitDirectory);
				// SetProfileRoot must come before StartProfile, which writes the profile file into
				// that folder.
				ProfileOptimization.SetProfileRoot(jitDirectory);
				ProfileOptimization.StartProfile("DSectorTS.profile");
			}
			catch
			{
			}
		}

		public static string flkReportFile = "";

		protected override async void OnStartup(StartupEventArgs e)
		{
			_splash = new SplashScreen("Splash 550X350.png");
			_splash.Show(false);

			System.Net.ServicePointManager.Expect100Continue = false;
			// The trailing backslash lets the file names below be appended directly.
			var path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\";
			var fileNamePrKey = path + "Core.dll";
			var fileNamePrKeyBdc = path + "BrokerDataClasses.dll";

			var file = "";
			var instance = false;
			var instanceName = "";
			var connectionString = "";

			// обработка аргументов запуска терминала
			try
			{
				if (e.Args.Length >= 1)
				{
					// аргументы
					var arg = e.Args[0];
					// A first argument "/instance=Main" gives instance=true and instanceName
					// "Main". An existing path ending in ".xml" sets file and needopenFileFromGTM
					// instead.
					if (arg != null)
					{
						var splitarg = arg.Split('=');
						if (splitarg.Length == 2 && splitarg[0].ToLower() == "/instance")
						{
							instance = true;
							instanceName = splitarg[1];
						}
						else if (File.Exists(arg) && arg.Substring(arg.Length - 4, 4).ToLower() == ".xml")
						{
							file = arg;
							needopenFileFromGTM = true;
						}
					}

					// The second argument is only examined when the first did not already pick an
					// XML file.
					if (e.Args.Length >= 2 && !needopenFileFromGTM)
					{
						var arg2 = e.Args[1];
						if (arg2 != null && arg2.Length > 4 && arg2.Substring(arg2.Length - 4, 4).ToLower() == ".xml" &&
						    File.Exists(arg2))
						{
							file = arg2;
							needopenFileFromGTM = true;
						}
						else
						{
							// Splitting into at most two parts keeps any '=' inside the value.
							// "/connection=Data Source=x" yields the key "/connection" and the
							// value "Data Source=x".
							var splitarg2 = arg2.Split(new[] { '=' }, 2);
							if (splitarg2.Length == 2 && splitarg2[0].ToLower() == "/connection")
								connectionString = splitarg2[1];
						}
					}

					// если указаны параметры запуска (строка подключения)
					if (e.Args.Length >= 3)
					{
						// With three or more arguments, the second is parsed for /connection even
						// when it was already read as an XML file above.
						var arg2 = e.Args[1];
						var splitarg2 = arg2.Split(new[] { '=' }, 2);
						if (splitarg2.Length == 2 && splitarg2[0].ToLower() == "/connection")
							connectionString = splitarg2[1];
					}
				}
			}
			catch (Exception ex)
			{
				// Any parsing error drops file-open mode. file may still hold a path, but it is
				// only passed on when the flag is true.
				needopenFileFromGTM = false;
			}

			if (!Debugger.IsAttached)
			{
				if (File.Exists(fileNamePrKey))
				{
					try
					{
						var fa = File.GetAttributes(fileNamePrKey);
						// The read-only attribute is cleared first because File.Delete throws on
						// read-only files.
						if ((fa & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
						{
							File.SetAttributes(fileNamePrKey, fa & ~FileAttributes.ReadOnly);
							File.Delete(fileNamePrKey);
						}
						else
							File.Delete(fileNamePrKey);
					}
					catch (Exception ex)
					{
						// The error box is suppressed when the process was started only to open an
						// XML file.
						if (!needopenFileFromGTM)
							MessageBox.Show(
								"Невозможно удалить файл Core.dll. Войдите в папку с установленной программой и удалите файл Core.dll\r\n" + ex.Message,
								"Внимание!",
								MessageBoxButton.OK, MessageBoxImage.Hand);
					}
				}

				if (File.Exists(fileNamePrKeyBdc))
				{
					try
					{
						var fa = File.GetAttributes(fileNamePrKeyBdc);
						if ((fa & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
						{
							File.SetAttributes(fileNamePrKeyBdc, fa & ~FileAttributes.ReadOnly);
							File.Delete(fileNamePrKeyBdc);
						}
						else
							File.Delete(fileNamePrKeyBdc);
					}
					catch (Exception ex)
					{
						if (!needopenFileFromGTM)
							MessageBox.Show(
								"Невозможно удалить файл BrokerDataClasses.dll. Войдите в папку с установленной программой и удалите файл BrokerDataClasses.dll\r\n" +
								ex.Message,
								"Внимание!",
								MessageBoxButton.OK, MessageBoxImage.Hand);
					}
				}
			}

			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

			// Arguments "FLKReport <path>" (first word compared case-insensitively) store the
			// report path in flkReportFile.
			if (e.Args.Length > 1)
				if (string.Compare(e.Args[0], "FLKReport", true) == 0)
					flkReportFile = e.Args[1];

			base.OnStartup(e);

			try
			{
				// A true result means another instance handled the launch or refused this one, so
				// this process exits. An exception in the check also exits.
				if (IsStartCopyProgramm(needopenFileFromGTM ? file : "", connectionString))
				{
					Shutdown();
					return;
				}
			}
			catch (Exception ex)
			{
				Shutdown();
				return;
			}

			ShutdownMode = ShutdownMode.OnLastWindowClose;
			Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ru-RU");

			// Dependency registration finishes before any window is built. Mapper registration
			// runs on a background task, so it overlaps window construction and is awaited before
			// the splash closes.
			BrokerDataClasses.Bootstrap.RegisterDependecies(container => { CommonLib.WpfDiModule.RegisterServices(container); });

			var _ = Task.Run(() =>
			{
				BrokerDataClasses.Bootstrap.RegisterMapper();
			});

			// The dispatcher is captured here on the UI thread; the scheduler's callbacks are
			// queued back onto it at Background priority.
			var uiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			StringValueRecalcScheduler.Install(a =>
				uiDispatcher.BeginInvoke(a, System.Windows.Threading.DispatcherPriority.Background));

			// Design-editor mode requires exactly one argument equal to DESIGNEDITORMODE, ignoring
			// case.
			if (e.Args.Length == 1 && e.Args[0] != null && e.Args[0].ToUpper() == "DESIGNEDITORMODE")
			{
				DesignEditorWindow designWnd;
				try
				{
					designWnd = new DesignEditorWindow();
				}
				catch (Exception ex)
				{
					SendErrorWindow.ShowError("Произошла ошибка", ex);
					Shutdown();
					return;
				}

				await _;
				_splash?.Close(TimeSpan.FromMilliseconds(100));
				await AppStart.Start(this,designWnd);
			}
			else
			{
				MainWindow frm;
				try
				{
					frm = new MainWindow(file, instance, instanceName, connectionString);
				}
				catch (Exception ex)
				{
					SendErrorWindow.ShowError("Произошла ошибка", ex);
					Shutdown();
					return;
				}

				await _;
				_splash?.Close(TimeSpan.FromMilliseconds(100));
				
				await AppStart.Start(this,frm);
			}
			
		}

		/// <summary>
		/// Handles only the short names Core and BrokerDataClasses. It reads the matching embedded
		/// resource, passes the bytes through Key.LoadLibraryInfo and loads the result from memory.
		/// Unknown names, a missing resource or any load error return null, so the runtime's own
		/// load failure proceeds.
		/// </summary>
		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			if (string.IsNullOrEmpty(args.Name)) return null;

			var assemblyShortName = new AssemblyName(args.Name).Name; // !!! важно - full гарантированно не работало.

			var resources = new List<(string AssemblyShortName, string ResourceName)>
			{
				("Core", "Manager.res.Core.dat"),
				("BrokerDataClasses", "Manager.res.BrokerDataClasses.dat")
			};

			var match = resources.FirstOrDefault(a => a.AssemblyShortName == assemblyShortName);
			// FirstOrDefault on a list of value tuples returns a tuple with null fields when
			// nothing matches, hence the null test.
			if (match.AssemblyShortName != null)
			{
				var expectedShortName = match.AssemblyShortName;
				var resourceName = match.ResourceName;

				try
				{
					using var s = typeof(App).Assembly.GetManifestResourceStream(resourceName);
					if (s == null)
					{
						Trace.TraceError($"AssemblyResolve: Resource '{resourceName}' not found in Manager.dll for assembly {expectedShortName}.");
						return null;
					}
					// The buffer is sized to the whole resource stream before the single Read
					// call.
					var array = new byte[s.Length];
					s.Read(array, 0, array.Length);

					// расшифровываем файл
					array = Key.LoadLibraryInfo(array);
					var asm = Assembly.Load(array);

					return asm;
				}
				catch (Exception exception)
				{
					Trace.TraceError($"AssemblyResolve: Error loading assembly '{expectedShortName}' from resource '{resourceName}'. Exception: {exception.Message}");
					return null;
				}
			}
			return null;
		}

		private SplashScreen _splash;

		#region Не позволить запусткать копию программы

		private static Mutex m;

		/// <summary>
		/// Returns true when this process should exit. The named mutex is kept in the static field
		/// m for the life of the process. A second launch carrying an XML file signals the named
		/// auto-reset event and sends the path through PipesHelper to the running instance. Any
		/// other second launch proceeds only when IsDebug and IsSector are both true; otherwise it
		/// shows the modal already-running window.
		/// </summary>
		private bool IsStartCopyProgramm(string file, string connectionString)
		{
			bool isnew;
			m = new Mutex(true, "D-Sector TS", out isnew);

			if (!isnew && needopenFileFromGTM)
			{
				var ev = new EventWaitHandle(false, EventResetMode.AutoReset,
					"Sector.Sector-ts.Mayak_openfileGTM");
				ev.Set();
				PipesHelper.Send(file);
				return true;
			}
			if (!isnew)
			{
				if (IsDebug(connectionString) && IsSector())
				{
					return false;
				}
				var alertWnd = new AppAlreadyRunnedWindow();
				alertWnd.ShowDialog();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Initialises MSSQLUtils from the command-line connection string, which may be empty. It
		/// reports true only when BuildType of ProgID 1 is an int equal to ProgramBuildType.Debug;
		/// any exception gives false.
		/// </summary>
		private bool IsDebug(string connectionString)
		{
			try
			{
				MSSQLUtils.InitConnectionString(connectionString);

				if (MSSQLUtils.Connection == null)
					MSSQLUtils.Connect();
				using (var command = MSSQLUtils.Connection.CreateCommand())
				{
					command.CommandText = $"SELECT TOP 1 [BuildType] FROM [Updater].[Programs] WHERE [ProgID] = 1";
					var buildType = command.ExecuteScalar();
					if (buildType != null && buildType is int b && b == (int) ProgramBuildType.Debug)
						return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// If no key is of type SectorBroker, the list is re-read once after 200 ms. Only the first
		/// key is connected and its CustomerId compared with 3887. An empty list returns false, and
		/// a null list makes foreach throw, which the catch also turns into false.
		/// </summary>
		internal static bool IsSector()
		{
			try
			{
				var keys = Key.GetAll();
				if (keys != null)
				{
					if (!keys.Any(a => a.WorkplaceType == WorkplaceType.SectorBroker))
					{
						// если сектор с этой машины все время закрыт, то Key.GetAll() работает слишком быстро, проверку можно обделать
						System.Threading.Thread.Sleep(200);
						keys = Key.GetAll();
					}
				}

				foreach (var key in keys)
				{
					IProfile profile = key.Connect();
					return profile.CustomerId == 3887;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		#endregion
	}
}
