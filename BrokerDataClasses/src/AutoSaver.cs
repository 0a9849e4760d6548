using System;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Автосохранение: пока документ открыт (Start … Stop), раз в Interval пишет его в свой файл
    /// методом документа SaveToFile(string). Файл остаётся после Stop (по нему восстанавливают
    /// документ после сбоя); ClearAutoSaveData его удаляет.
    /// </summary>
    public partial class AutoSaver
    {
        private readonly string fFileName;
        private readonly DispatcherTimer fTimer = new DispatcherTimer();
        private SaveObject fDocument;

        public AutoSaver(string fileName)
        {
            fFileName = fileName;
            fTimer.Interval = TimeSpan.FromMinutes(5);
            fTimer.Tick += delegate { SaveNow(); };
        }

        public TimeSpan Interval
        {
            get { return fTimer.Interval; }
            set { fTimer.Interval = value; }
        }

        public void Start(SaveObject document)
        {
            fDocument = document;
            fTimer.Start();
        }

        public void Stop()
        {
            fTimer.Stop();
            fDocument = null;
        }

        public void ClearAutoSaveData()
        {
            if (File.Exists(fFileName))
            {
                File.Delete(fFileName);
            }
        }

        /// <summary>
        /// A failed autosave is dropped: it must not interrupt the user's work.
        /// </summary>
        public void SaveNow()
        {
            try
            {
                MethodInfo save = fDocument?.GetType().GetMethod("SaveToFile", new[] { typeof(string) });
                if (save != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fFileName));
                    save.Invoke(fDocument, new object[] { fFileName });
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
