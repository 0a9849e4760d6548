using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrokerDataClasses.AiDos.Models;
using BrokerDataClasses.Personalization.Models;

namespace BrokerDataClasses.Personalization
{
    /// <summary>
    /// Пользователи удалённого входа (вход через портал и PIN-код), сохранённые на этом компьютере.
    /// </summary>
    public interface IRemoteUserService
    {
        Task<IEnumerable<RemoteUserModel>> GetUsers();

        string GetPinHash(string pinCode);

        /// <summary>
        /// Токены пользователя по его PIN-коду; неверный PIN — InvalidPinCodeException.
        /// </summary>
        Task<RemoteUserAuthority> GetAuthority(Guid userId, string pinHash);

        /// <summary>
        /// Сохраняет пользователя Портала с токенами и PIN-кодом; true — пользователь новый.
        /// </summary>
        Task<bool> SaveUser(string accessToken, string refreshToken, string pinHash, UserProfileAttributes profile);

        Task UpdateAuthority(string accessToken, string refreshToken, Guid userId, string pinHash);

        /// <summary>
        /// Отмечает вход пользователя в программу; true — первый вход (показать знакомство с программой).
        /// </summary>
        Task<bool> SaveProgramUser(Guid userId, string displayName);
    }
}
