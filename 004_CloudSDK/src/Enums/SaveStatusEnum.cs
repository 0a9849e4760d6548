namespace Cloud.SDK.Enums
{
    /// <summary>
    /// Values are explicit and go over the wire as save results; on Conflict the caller has to load
    /// the newer version before saving again.
    /// </summary>
    public enum SaveStatusEnum
    {
        /// <summary>
        /// Успешно сохранено
        /// </summary>
        OK = 0,

        /// <summary>
        /// Существует более новая версия декларации, необходимо загрузить новую версию перед сохранением
        /// </summary>
        Conflict = 1,

        /// <summary>
        /// Ошибка сохранения
        /// </summary>
        Fail = 2
    }
}
