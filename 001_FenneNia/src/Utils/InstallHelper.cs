using IWshRuntimeLibrary;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace FenneNia.Utils
{
	/// <summary>
	/// The installation steps: the Java Runtime Environment installer is downloaded and run
	/// silently, then the launch file of ИС «АСТАНА-1» (a Java Web Start program) is downloaded,
	/// imported into Java and given a desktop shortcut. The addresses come from App.config.
	/// </summary>
	public static class InstallHelper
	{
		public static string JavaSetupUrl = ConfigurationManager.AppSettings["JavaSetupUrl"];

		public static string LorlavioUrl = ConfigurationManager.AppSettings["LorlavioUrl"];

		public static string InstallDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sector", "ASTANA-1");

		public static string JavaSetupPath = Path.Combine(Path.GetTempPath(), "jre-setup.exe");

		public static string LorlavioPath => Path.Combine(InstallDir, "astana1.jnlp");

		private static string Javaws
		{
			get
			{
				// The JRE installer puts javaws here; the PATH of this process predates it.
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Oracle", "Java", "javapath", "javaws.exe");
				return System.IO.File.Exists(path) ? path : "javaws";
			}
		}

		/// <summary>
		/// The steps in the order they run; progress gets 0..100 of the current step.
		/// </summary>
		public static Task<Dictionary<InstallSteps, Func<Task<bool>>>> GetSteps(Action<double> progress)
		{
			var steps = new Dictionary<InstallSteps, Func<Task<bool>>>
			{
				{ InstallSteps.DownloadJavaExe, () => RunStep(InstallSteps.DownloadJavaExe, () => Download(JavaSetupUrl, JavaSetupPath, progress)) },
				{ InstallSteps.InstallJava, () => RunStep(InstallSteps.InstallJava, () => InstallJava(progress)) },
				{ InstallSteps.InstallLorlavio, () => RunStep(InstallSteps.InstallLorlavio, () => InstallLorlavio(progress)) }
			};
			return Task.FromResult(steps);
		}

		public static bool CheckLorlavioInstalled()
		{
			return System.IO.File.Exists(LorlavioPath);
		}

		/// <summary>
		/// Logs the step and its result; an exception is logged and fails the step.
		/// </summary>
		private static async Task<bool> RunStep(InstallSteps step, Func<Task<bool>> action)
		{
			FileLogger logger = FileLogger.GetLogger();
			logger.LogText("Шаг " + step + ": начат");
			try
			{
				bool result = await action();
				logger.LogText("Шаг " + step + (result ? ": выполнен" : ": не выполнен"));
				return result;
			}
			catch (Exception ex)
			{
				logger.LogText("Шаг " + step + ": ошибка");
				logger.LogException(ex);
				return false;
			}
		}

		private static async Task<bool> Download(string url, string path, Action<double> progress)
		{
			progress(0);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (WebClient client = new WebClient())
			{
				client.DownloadProgressChanged += (s, e) => progress(e.ProgressPercentage);
				await client.DownloadFileTaskAsync(new Uri(url), path);
			}
			progress(100);
			return true;
		}

		private static Task<bool> InstallJava(Action<double> progress)
		{
			return Task.Run(() => RunProcess(JavaSetupPath, "/s", progress));
		}

		private static async Task<bool> InstallLorlavio(Action<double> progress)
		{
			if (!await Download(LorlavioUrl, LorlavioPath, progress))
			{
				return false;
			}
			if (!await Task.Run(() => RunProcess(Javaws, "-import -silent \"" + LorlavioPath + "\"", progress)))
			{
				System.IO.File.Delete(LorlavioPath);
				return false;
			}
			CreateShortcut();
			return true;
		}

		private static bool RunProcess(string fileName, string arguments, Action<double> progress)
		{
			progress(0);
			using (Process process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false }))
			{
				process.WaitForExit();
				progress(100);
				return process.ExitCode == 0;
			}
		}

		/// <summary>
		/// A missing shortcut does not fail the step: MainWindow warns about it at the end.
		/// </summary>
		private static void CreateShortcut()
		{
			try
			{
				Type shellType = Type.GetTypeFromProgID("WScript.Shell");
				object shell = Activator.CreateInstance(shellType);
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "ИС АСТАНА-1.lnk");
				IWshShortcut shortcut = (IWshShortcut)shellType.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { path });
				shortcut.TargetPath = Javaws;
				shortcut.Arguments = "\"" + LorlavioPath + "\"";
				shortcut.Description = "ИС «АСТАНА-1»";
				shortcut.Save();
				App.IsShortcutCreated = true;
			}
			catch (Exception ex)
			{
				FileLogger.GetLogger().LogException(ex);
			}
		}
	}
}
