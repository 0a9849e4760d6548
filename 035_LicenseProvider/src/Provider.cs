/*
 * Drives license updates through an Updater.dll in the launcher's install directory, which is
 * loaded at run time and called purely by reflection. UpdateLicense resolves an instance by its
 * registry name and passes it with the key numbers to the updates context. Unless only the
 * database is updated, it then has the launcher context extract the license. UpdateLicenseAsync
 * runs the same work on a background thread and reports through a callback instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace LicenseProvider
{
    /// <summary>
    /// isError is true and msg holds the exception message when UpdateLicense threw; otherwise msg
    /// is empty.
    /// </summary>
    public delegate void UpdateLicenseCompleted(bool isError,string msg);

    public class Provider
    {
        public bool IsLauncherInstalled()
        {
            string path;
            return Environment.GetLauncherPath(out path);
        }

        public bool AllowLauncher()
        {
            string path;
            if (Environment.GetLauncherPath(out path))
            {
                string file = Path.Combine(path, "Launcher.exe");
                if (!File.Exists(file)) return false;
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(file);
                // The comparison goes component by component over major, minor and build, so
                // 2.0.10 passes while 2.0.6 or 1.9.9 fails; the revision part is ignored.
                Version needVersion = new Version(2, 0, 7);
                Version version = new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart);
                return version >= needVersion;
            }
            return false;
        }

        /// <summary>
        /// A null or empty instance name or an empty key list throws before any file is touched.
        /// Any missing type, constructor, method or instance also throws; otherwise the method
        /// returns the updates context's own result.
        /// </summary>
        public bool UpdateLicense(string registryInstance, List<KeyInfo> keyList, bool updateOnlyDB)
        {
            if (string.IsNullOrEmpty(registryInstance))
                throw new ArgumentNullException("registryInstance", "registryInstance is null.");
            if (keyList == null)
                throw new ArgumentNullException("keyList", "keyList is null.");
            if (keyList.Count == 0)
                throw new Exception("keyList is empty.");
            string path;
            if (!Environment.GetLauncherPath(out path))
                throw new Exception("Диспетчер программ не установлен.");
            string file= Path.Combine(path, "Updater.dll");
            if (!File.Exists(file))
                throw new FileNotFoundException(String.Format("Файл \"{0}\" не найден.", file));

            // LoadFrom binds the updater at run time, so no compile-time reference is needed and
            // each member below is found by name.
            Assembly asm= Assembly.LoadFrom(file);

            Type updatesContextType = asm.GetType("Updater.Updates.UpdatesContext");
            if (updatesContextType == null)
                throw new Exception("Updater.Updates.UpdatesContext не найден.");
            ConstructorInfo updatesContextTypeCtor = 
                updatesContextType.GetConstructor(new Type[] {  });
            if (updatesContextTypeCtor == null)
                throw new Exception("Конструктор без параметров для класса Updater.Updates.UpdatesContext не найден.");
            MethodInfo updateLicenseMethod = updatesContextType.GetMethod("UpdateLicense");
            if (updateLicenseMethod == null)
                throw new Exception("Метод UpdateLicense не найден у Updater.Updates.UpdatesContext");
            object updatesContext= updatesContextTypeCtor.Invoke(new object[]{ });
            if (updatesContext == null)
                throw new Exception("Updater.Updates.UpdatesContext не удалось создать.");
            Type instancesContextType = asm.GetType("Updater.Instances.InstancesContext");
            if (instancesContextType == null)
                throw new Exception("Updater.Instances.InstancesContext не найден.");
            ConstructorInfo instancesContextTypeCtor = 
                instancesContextType.GetConstructor(new Type[] {});
            if (instancesContextTypeCtor == null)
                throw new Exception("Конструктор без параметров для класса Updater.Instances.InstancesContext не найден.");
            MethodInfo getInstanceMethod = instancesContextType.GetMethod("GetInstance");
            if (getInstanceMethod == null)
                throw new Exception("Метод GetInstance не найден у Updater.Instances.InstancesContext");
            object instancesContext = instancesContextTypeCtor.Invoke(new object[] { });
            if (instancesContext == null)
                throw new Exception("Updater.Instances.InstancesContext не удалось создать.");
            // The registry instance name is the only argument; a null result means the instance is
            // unknown and aborts the update.
            object instance= 
                getInstanceMethod.Invoke(instancesContext, new object[] { registryInstance });
            if (instance == null)
                throw new Exception("Инстанция не найдена.");
            // Only plain strings cross into the loaded assembly, so it needs no KeyInfo type; null
            // numbers are copied as they are.
            List<string> nums = new List<string>();
            foreach (KeyInfo info in keyList)
            {
                nums.Add(info.KeyNum);
            }

            // The cast expects UpdateLicense to return a bool; exceptions raised inside the
            // invoked method arrive wrapped in TargetInvocationException.
            bool res= (bool)updateLicenseMethod.Invoke(updatesContext, new object[] { instance, nums });
            // Extraction follows the database step whatever res holds, and only updateOnlyDB skips
            // it.
            if (!updateOnlyDB)
            {
                Type launcherContextType = asm.GetType("Updater.Launcher.LauncherContext");
                if (launcherContextType == null)
                    throw new Exception("Updater.Launcher.LauncherContext не найден.");
                ConstructorInfo launcherContextTypeCtor = 
                    launcherContextType.GetConstructor(new Type[] {});
                if (launcherContextTypeCtor == null)
                    throw new Exception("Конструктор без параметров для класса Updater.Launcher.LauncherContext не найден.");
                MethodInfo extractLicenseMethod= launcherContextType.GetMethod("ExtractLicense");
                if (extractLicenseMethod == null)
                    throw new Exception("Метод ExtractLicense не найден у Updater.Launcher.LauncherContext.");
                object launcherContext = launcherContextTypeCtor.Invoke(new object[] { });
                if (launcherContext == null)
                    throw new Exception("Updater.Launcher.LauncherContext не удалось создать.");
                extractLicenseMethod.Invoke(launcherContext, new object[] { instance });
            }
            return res;
        }

        public void UpdateLicenseAsync(string registryInstance, List<KeyInfo> keyList, bool updateOnlyDB, UpdateLicenseCompleted updateLicenseCompleted)
        {
            Thread thr = new Thread(new ParameterizedThreadStart(UpdateLicenseThread));
            // A background thread does not keep the process alive, and the method returns at once
            // without waiting.
            thr.IsBackground = true;
            // UpdateLicenseThread reads these back by index, so the order must match.
            object[] param = new object[] { registryInstance, keyList, updateOnlyDB, updateLicenseCompleted };
            thr.Start(param);
        }

        private void UpdateLicenseThread(object obj)
        {
            object[] param = (object[])obj;
            string registryInstance = (string)param[0];
            List<KeyInfo> keyList= (List<KeyInfo>)param[1];
            bool updateOnlyDB= (bool)param[2];
            UpdateLicenseCompleted updateLicenseCompleted = (UpdateLicenseCompleted)param[3];
            // The callback reports only whether UpdateLicense threw, not its boolean result.
            bool isError= false;
            string msg= "";
            try
            {
                UpdateLicense(registryInstance, keyList, updateOnlyDB);
            }
            catch(Exception ex)
            {
                isError = true;
                msg = ex.Message;
            }
            // The callback runs on the worker thread; a null callback leaves the outcome
            // unreported.
            if( updateLicenseCompleted!=null )
                updateLicenseCompleted(isError, msg);
        }
    }
}
