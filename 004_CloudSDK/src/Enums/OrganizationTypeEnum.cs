namespace Cloud.SDK.Enums
{
    /// <summary>
    /// Backed by a byte with explicit values 0 to 4; the numbers are what gets stored or sent, so
    /// new countries need new values rather than reordering.
    /// </summary>
    public enum OrganizationTypeEnum : byte
    {
        /// <summary>
        /// Заявитель-юридическое лицо РФ
        /// </summary>
        RFOrganization = 0,

        /// <summary>
        /// Заявитель-юридическое лицо РК
        /// </summary>
        RKOrganization = 1,

        /// <summary>
        /// Заявитель-юридическое лицо РБ
        /// </summary>
        RBOrganization = 2,

        /// <summary>
        /// Заявитель-юридическое лицо РА
        /// </summary>
        RAOrganization = 3,

        /// <summary>
        /// Заявитель-юридическое лицо КЫРГЫЗСТАН
        /// </summary>
        KGOrganization = 4
    }
}
