using System;
using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Наборы настроек пользователя по организациям: строка [PropertyPresets] на пользователя и БИН,
    /// настройки набора — строки [Properties] с его PresetID.
    /// </summary>
    public class PropertyPresetService : IPropertyPresetService
    {
        public Tuple<Guid, bool> InitForOrganization(Guid userId, string bin, string name)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@user", userId }, { "@bin", bin }, { "@name", name } };
            if (MSSQLUtils.GetSingleValue("select [ID] from [dbo].[PropertyPresets] where [UserID] = @user and [BIN] = @bin", parameters) is Guid preset)
            {
                // The organisation's short name may have changed since the set was made.
                parameters.Add("@id", preset);
                MSSQLUtils.ExecuteNonQuery("update [dbo].[PropertyPresets] set [Name] = @name where [ID] = @id", parameters);
                return Tuple.Create(preset, false);
            }
            Guid created = Guid.NewGuid();
            parameters.Add("@id", created);
            MSSQLUtils.ExecuteNonQuery("insert [dbo].[PropertyPresets]([ID], [UserID], [BIN], [Name]) values (@id, @user, @bin, @name)", parameters);
            return Tuple.Create(created, true);
        }
    }
}
