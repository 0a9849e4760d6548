namespace Cloud.SDK.Enums
{
    /// <summary>
    /// None is explicitly zero, so a default-initialized field means no filler type has been set.
    /// </summary>
    public enum OrganizationFillerEnum
    {
        /// <summary>
        /// Не установлен
        /// </summary>
        None = 0,

        /// <summary>
        /// СУБО-организация
        /// </summary>
        Organization,

        /// <summary>
        /// РУБО-организация
        /// </summary>
        Branch
    }
}
