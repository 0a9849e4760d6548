using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace EnvironmentProvider.Base
{
    /// <summary>
    /// The running D-Sector TS program (its launcher process "Manager").
    /// </summary>
    public static class DSectorUtils
    {
        public const string ProcessName = "Manager";

        public static bool IsRunning()
        {
            return Process.GetProcessesByName(ProcessName).Length > 0;
        }

        /// <summary>
        /// Kills every process of that name and waits until all have exited; false when one is
        /// still running after timeOut milliseconds.
        /// </summary>
        public static async Task<bool> KillProcessAndWaitForExitAsync(string processName, int timeOut)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            Stopwatch watch = Stopwatch.StartNew();
            foreach (Process process in processes)
            {
                try
                {
                    process.Kill();
                }
                catch (InvalidOperationException)
                {
                    // Already exited.
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // Not allowed to end it.
                    return false;
                }
            }
            foreach (Process process in processes)
            {
                int left = (int)Math.Max(0, timeOut - watch.ElapsedMilliseconds);
                if (!await Task.Run(() => process.WaitForExit(left)))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
