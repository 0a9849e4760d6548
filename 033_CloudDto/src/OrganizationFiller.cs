namespace Cloud.Dto
{
    public enum OrganizationFiller
    {
        /// <summary>
        /// None is the default for an unset value.
        /// </summary>
        None = 0,

        /// <summary>
        /// Филиал организации
        /// </summary>
        Organization = 1,

        /// <summary>
        /// Сам филиал
        /// </summary>
        Branch
    }
}
