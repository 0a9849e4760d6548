using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Sector.Account.Helpers;
using Sector.Account.Models.Ticket;

namespace Sector.Account.Models
{
    /// <summary>
    /// Профиль пользователя
    /// </summary>
    public sealed class Profile :IProfile
    {
        private Key Key;
        private readonly TicketInfo ticket;

        #region .ctor

        /// <summary>
        /// The ticket is read once, at construction. With no stored ticket, all properties keep
        /// their defaults, Workplace stays null, and Initialize returns false.
        /// </summary>
        internal Profile(Key key)
        {
            Key = key;

            var tf = new TicketFile(Key.KeyId);

            if (!tf.TicketExist)
            {
                return;
            }

            ticket = tf.LoadTicket();

            // A ticket that cannot be decrypted, or has a version other than 1, is deleted. A bad
            // signature throws from TicketInfo instead.
            if (ticket == null)
            {
                TicketFile.Delete(Key.KeyId);
                return;
            }

            Id = ticket.Id;
            CustomerId = ticket.CustomerId;
            CustomerShortName = ticket.CustomerShortName;
            CustomerFullName = ticket.CustomerFullName;
            BIN = ticket.IIN;
            Workplace = ticket.GetWorkplace();
            LicenseType = ticket.GetLicenseType();
            BeginDate = ticket.GetLicenseBeginDate();
            ExpireDate = ticket.GetExpireDate();
            Options = ticket.Options;
            ProfileState = ticket.GetProfileState();
            Roles = ticket.GetRoles();
            AllRoles = ticket.GetAllRoles();
        }
        #endregion

        /// <summary>
        /// Идентификатор пользователя
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Идентификатор учетной записи пользователя
        /// </summary>
        public int CustomerId { get; private set; }

        /// <summary>
        /// Короткое наименование учетной записи пользователя
        /// </summary>
        public string CustomerShortName { get; private set; }

        /// <summary>
        /// Полное наименование учетной записи пользователя
        /// </summary>
        public string CustomerFullName { get; private set; }

        /// <summary>
        ///  БИН учетной записи пользователя
        /// </summary>
        public string BIN { get; private set; }

        /// <summary>
        /// АРМ пользователя
        /// </summary>
        public IWorkplace Workplace { get; private set; }

        /// <summary>
        /// Дата начала использования лицензии на модуль профиля пользователя
        /// </summary>
        public DateTime BeginDate { get; private set; }

        /// <summary>
        /// Дата окончания использования лицензии на модуль профиля пользователя
        /// </summary>
        public DateTime ExpireDate { get; private set; }

        /// <summary>
        /// Признак нормального состояния профиля пользователя
        /// </summary>
        public TicketState ProfileState { get; private set; }

        /// <summary>
        /// Лицензия пользователя
        /// </summary>
        public LicenseType LicenseType { get; private set; }

        /// <summary>
        /// Дополнительные возможности лицензии пользователя
        /// </summary>
        public List<OptionInfo> Options { get; private set; }

        /// <summary>
        ///  Роли лицензии пользователя
        /// </summary>
        internal IEnumerable<string> Roles { get; private set; }

        /// <summary>
        /// Все роли пользователя
        /// </summary>
        internal IEnumerable<string> AllRoles { get; private set; }

        /// <summary>
        /// Метод проверки наличия роли в коллекции.
        /// </summary>
        /// <param name="role">Роль для проверки</param>
        /// <returns>Признак наличия роли</returns>
        public bool RoleExists(string role)
        {
            // With no ticket, AllRoles is null, and the method reports false instead of throwing.
            return AllRoles != null && AllRoles.Contains(role);
        }

        /// <summary>
        /// Метод инициализации профиля
        /// </summary>
        /// <returns>Признак инициализации профиля</returns>
        public bool Initialize()
        {
            // The state is set to Invalid first, so every early return and every caught exception
            // leaves the profile Invalid.
            ProfileState = TicketState.Invalid;
            
            // This call sits outside the try, so a SecurityException reaches the caller instead of
            // becoming false.
            Key.CheckEvidence(GetType());

            try
            {
                if (Workplace is null)
                {
                    return false;
                }

                if (Key.WorkplaceType != Workplace.WorkplaceType)
                {
                    return false;
                }

                // Virtual keys carry an empty Workplace, so the workplace number is compared only
                // for hardware keys.
                if (Key.WorkplaceType != WorkplaceType.Virtual && Key.Workplace != Workplace.Number)
                {
                    return false;
                }

                if (Key.KeyId != Workplace.Id)
                {
                    return false;
                }

                // The ticket is also bound to this machine's station id, so a ticket copied to
                // another computer fails here.
                if (Workplace.StationId != HardwareInfo.GetStationId())
                {
                    return false;
                }

                // The Invalid state is replaced by the date-based state only after every binding
                // check has passed.
                ProfileState = ticket.GetProfileState();

                // Roles become the principal of the current thread only for Normal and Warning.
                // TicketExpired still returns true, but sets no principal.
                if (ProfileState == TicketState.Normal || ProfileState == TicketState.Warning)
                {
                    Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(Workplace.Number.ToString()), Roles.ToArray());
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void RequirePromoExpertVed()
        {
            // This needs a loaded ticket; without one, Workplace is null.
            Key.RequirePromoExpertVed(Workplace.Number);
        }
    }
}
