namespace ClientDB
{
    /// <summary>
    /// Класс содержащий сводную информацию о файле
    /// </summary>
    public class SummaryFileInformation
    {
        /// <summary>
        /// Информация о файле в базе данных
        /// </summary>
        private FileInformation FFileDB;
        /// <summary>
        /// Информация о файле на локальном хранилище
        /// </summary>
        private FileInformation FFileLocal;
        /// <summary>
        /// Статус файла
        /// </summary>
        private Status FStatus = Status.sUnchanged;

        /// <summary>
        /// Создает экземпляр класса SummaryFileInformation
        /// </summary>
        /// <param name="fileDB">Информация о файле из базы данных</param>
        /// <param name="fileLocal">Информация о файле из локального хранилища</param>
        /// <param name="status">Статус файла</param>
        public SummaryFileInformation(FileInformation fileDB, FileInformation fileLocal, Status status)
        {
            // Both sides are always set; AnalyseFiles passes an empty FileInformation for the side
            // that has no file, so callers test RelativePath for "" rather than for null.
            FFileDB = fileDB;
            FFileLocal = fileLocal;
            // The default sUnchanged is always overwritten here, so the field initializer only
            // matters if the class is ever built another way.
            this.Status = status;
        }

        /// <summary>
        /// Информация о файле из базы данных
        /// </summary>
        public FileInformation FileDB
        {
            get { return FFileDB; }
            set { FFileDB = value; }
        }

        /// <summary>
        /// Информация о файле из локального хранилища
        /// </summary>
        public FileInformation FileLocal
        {
            // A FileLocal with Size -1 marks a local directory rather than a file; GetAllFiles("")
            // skips such entries.
            get { return FFileLocal; }
            set { FFileLocal = value; }
        }

        /// <summary>
        /// Статус файла
        /// </summary>
        public Status Status
        {
            get { return FStatus; }
            set { FStatus = value; } 
        }
    }
}
