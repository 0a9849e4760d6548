using System;
using BrokerDataClasses.AiDos.Models;

namespace BrokerDataClasses.Personalization.Models
{
    /// <summary>
    /// Пользователь удалённого входа. OverriddenName заменяет имя в списке (служебная строка списка).
    /// </summary>
    public class RemoteUserModel
    {
        public Guid Id { get; set; }

        public string DisplayName { get; set; }

        public string OverriddenName { get; set; }

        public static RemoteUserModel FromProfile(UserProfileAttributes profile)
        {
            return new RemoteUserModel
            {
                Id = Guid.Parse(profile.User.Id),
                DisplayName = profile.User.FullName
            };
        }

        /// <summary>
        /// Тот же пользователь с тем же именем.
        /// </summary>
        public bool IsSameAs(RemoteUserModel other)
        {
            return other != null && Id == other.Id && DisplayName == other.DisplayName;
        }
    }
}
