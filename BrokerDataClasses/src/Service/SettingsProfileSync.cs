/*
 * Binds the signed-in user to an organization's settings set and, after a first sign-in, lets them
 * keep it or copy settings into it from another set. SignIn stores the user and set ids that
 * GetSources and Transfer later use, so it must come first. GetSources fills a lookup from each
 * returned source object to its set id, and Transfer accepts only objects from the most recent
 * GetSources call. KeepCurrentSettings or a completed Transfer clears the pending choice.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Sector.Core;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Профиль настроек пользователя в организации. Вход делает набор организации ([PropertyPresets],
    /// IPropertyPresetService) профилем пользователя (users.PropertyPresetID), его читает PropertiesData при
    /// AppData.SetUser. После первого входа в организацию ждёт выбор: оставить набор как есть или перенести в
    /// него строки [Properties] набора другой организации пользователя или другого пользователя этого компьютера.
    /// Настройки хранятся только в базе программы, поэтому вход без сети (isOffline) ничем не отличается.
    /// </summary>
    public class SettingsProfileSync : ISettingsProfileSync
    {
        /// <summary>
        /// Shown as the description of sources that are login-and-password users.
        /// </summary>
        private const string LegacyLoginDescription = "Старая форма входа";

        /// <summary>
        /// Keyed by the SettingsSource instances themselves; SettingsSource does not override
        /// equality, so lookups match by reference.
        /// </summary>
        private readonly Dictionary<SettingsSource, Guid> fSourcePresets = new Dictionary<SettingsSource, Guid>();

        private Guid fUserId;

        private Guid fPresetId;

        public bool IsChoicePending { get; private set; }

        public Task<bool> SignIn(Guid userId, string bin, bool isFirstSignIn, bool isOffline)
        {
            // State is reset before any query, so a failed sign-in leaves no pending choice and an
            // empty set id.
            IsChoicePending = false;
            fUserId = userId;
            fPresetId = Guid.Empty;
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object> { { "@user", userId }, { "@bin", bin } };
                // No set row for this user and BIN means nothing to bind; sign-in fails without
                // creating one.
                if (!(MSSQLUtils.GetSingleValue("select [ID] from [dbo].[PropertyPresets] where [UserID] = @user and [BIN] = @bin", parameters) is Guid preset))
                    return Task.FromResult(false);
                parameters.Add("@preset", preset);
                // Zero updated rows means the user id has no row in users, so the binding did not
                // take.
                if (MSSQLUtils.ExecuteNonQuery("update [dbo].[users] set [PropertyPresetID] = @preset where [ID] = @user", parameters) == 0)
                    return Task.FromResult(false);
                fPresetId = preset;
                // The choice is offered only after a first sign-in that bound successfully.
                IsChoicePending = isFirstSignIn;
                return Task.FromResult(true);
            }
            catch (Exception ex) when (ex is SqlException || ex is InvalidOperationException)
            {
                // Only SQL and invalid-operation errors are logged and turned into false; other
                // exceptions propagate.
                GTDService.Logger.GetLogger().LogException(ex);
                return Task.FromResult(false);
            }
        }

        public Task<SettingsSources> GetSources()
        {
            SettingsSources sources = new SettingsSources();
            // Clearing makes source objects from earlier calls unknown to Transfer.
            fSourcePresets.Clear();
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@user", fUserId }, { "@preset", fPresetId } };
            // Only sets holding at least one Properties row are offered and the current set is
            // left out; the constant 1 in the fourth column marks these as non-legacy for Read.
            Read("select p.[ID], p.[Name], null, 1 from [dbo].[PropertyPresets] p where p.[UserID] = @user and p.[ID] <> @preset " +
                "and exists (select 1 from [dbo].[Properties] s where s.[PresetID] = p.[ID]) order by p.[Name]", parameters, sources.OtherOrganizations);
            // Users whose set id is null are dropped as well, because comparing NULL with @preset
            // is never true.
            Read("select u.[PropertyPresetID], u.[name], u.[Login], u.[IsRemote] from [dbo].[users] u where u.[ID] <> @user and u.[PropertyPresetID] <> @preset " +
                "and exists (select 1 from [dbo].[Properties] s where s.[PresetID] = u.[PropertyPresetID]) order by u.[name]", parameters, sources.ComputerUsers);
            return Task.FromResult(sources);
        }

        public void KeepCurrentSettings()
        {
            IsChoicePending = false;
        }

        /// <summary>
        /// Заменяет настройки набора организации настройками источника (из последнего GetSources).
        /// </summary>
        public Task Transfer(SettingsSource source)
        {
            // xact_abort rolls the whole batch back on any error, so the target set is never left
            // emptied without the copied rows; a source not from the last GetSources makes the
            // dictionary lookup throw before any SQL runs.
            MSSQLUtils.ExecuteNonQuery("set xact_abort on; begin tran; delete from [dbo].[Properties] where [PresetID] = @to; " +
                "insert [dbo].[Properties]([PropertyID], [PresetID], [Value], [DataType]) select [PropertyID], @to, [Value], [DataType] from [dbo].[Properties] where [PresetID] = @from; commit",
                new Dictionary<string, object> { { "@to", fPresetId }, { "@from", fSourcePresets[source] } });
            IsChoicePending = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Источники из строк (набор, имя, логин, пользователь портала): пользователь старой формы входа
        /// называется логином, как его помнит форма входа (LastUserName).
        /// </summary>
        private void Read(string sql, Dictionary<string, object> parameters, List<SettingsSource> sources)
        {
            using (SqlCommand command = new SqlCommand(sql, MSSQLUtils.Connection))
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Column 3 is IsRemote for users and 1 for organizations, so only
                        // non-portal users count as legacy; such a user is named by login when
                        // present, else by name.
                        bool legacy = !Convert.ToBoolean(reader[3]);
                        string login = reader[2] as string;
                        SettingsSource source = new SettingsSource
                        {
                            Name = legacy && !string.IsNullOrEmpty(login) ? login : reader[1] as string,
                            Description = legacy ? LegacyLoginDescription : null,
                            IsLegacyUser = legacy
                        };
                        // Column 0 is the set id later used as the copy source.
                        fSourcePresets.Add(source, reader.GetGuid(0));
                        sources.Add(source);
                    }
                }
            }
        }
    }
}
