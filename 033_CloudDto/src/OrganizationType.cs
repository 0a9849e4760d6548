namespace Cloud.Dto
{
    /// <summary>
    /// Stored as a byte, so values must stay between 0 and 255.
    /// </summary>
    public enum OrganizationType : byte
    {
        /// <summary>
        /// Российская организация
        /// </summary>
        RFOrganization = 0,
        /// <summary>
        /// Казахстанская организация
        /// </summary>
        RKOrganization = 1,
        /// <summary>
        /// Белорусская организация
        /// </summary>
        RBOrganization = 2,
        /// <summary>
        /// Армянская организация
        /// </summary>
        RAOrganization = 3,
        /// <summary>
        /// Киргизская организация
        /// </summary>
        KGOrganization = 4
    }
}
