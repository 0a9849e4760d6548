namespace STS.Info
{
    public partial class KeyInfo
    {
        /// <summary>
        /// Роль билета лицензии, по которой работа ключа модерируется (MDR).
        /// </summary>
        private const string ModeratedRole = "MDR";

        /// <summary>
        /// Работа ключа модерируется: билет лицензии действителен и несёт роль MDR. Такому ключу
        /// выгрузка электронной копии предлагается без дополнительных возможностей.
        /// </summary>
        public bool IsModerated
        {
            get { return this.IsProfileValid && this.Profile.RoleExists(ModeratedRole); }
        }
    }
}
