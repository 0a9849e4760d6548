namespace ClientDB
{
    /// <summary>
    /// Статусы файлов
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Файл находится в файлово системе, но его нету в базе
        /// </summary>
        sNotInView = 0,
        /// <summary>
        /// Файл был модифицирован
        /// </summary>
        sModify = 1,
        /// <summary>
        /// Файл находится в базе, но отсутствует на диске
        /// </summary>
        sMissing = 2,
        /// <summary>
        /// Файл не был модифицирован
        /// </summary>
        sUnchanged = 3,
        /// <summary>
        /// Состояние не указано. Это состояние нужно для функции 
        /// <see cref="ClientDB.GetFiles(string, string, Status)">GetFiles</see>
        /// Если указанно это значение, то поиск не занимается поиском по этому полю
        /// </summary>
        sNone = 4,
    }
}
