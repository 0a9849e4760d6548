namespace Cloud.Dto
{
    /// <summary>
    /// Members have implicit values starting at FLK = 0; adding one in the middle shifts every
    /// later value.
    /// </summary>
    public enum DeclarationSaveAction
    {
        /// <summary>
        /// Сохранение из ФЛК
        /// </summary>
        FLK,

        /// <summary>
        /// Сохранение при совместном проектировании
        /// </summary>
        Share,

        /// <summary>
        /// Обычное сохранение
        /// </summary>
        Save,

        /// <summary>
        /// Сохранение с присвоением регистрационного номера
        /// </summary>
        Register,

        /// <summary>
        /// Сохранение с назначением автора декларации
        /// </summary>
        AssignAuthor,

        /// <summary>
        /// Сохранение при синхронизации
        /// </summary>
        Sync,

        /// <summary>
        /// Малое сохранение при сохранении на стороне филиала
        /// </summary>
        Branch,

        /// <summary>
        /// Предварительное сохранение при сохранении филиала 
        /// </summary>
        BranchPresave
    }
}
