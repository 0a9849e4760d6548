/*
 * Looks up one document id linked to a declaration, without blocking the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Последний неудалённый документ таблицы, привязанный к декларации.
    /// </summary>
    internal static class LocalInfoSql
    {
        public static Task<Guid?> FindByDeclaration(string table, string ownerColumn, Guid declarationId)
        {
            // Runs on a pool thread. Table and column names are formatted into the SQL text, while
            // the owner type and declaration id go in as parameters. Rows with IsDeleted set are
            // excluded, and the newest by CreateDate wins.
            return Task.Run(() => (Guid?)MSSQLUtils.GetSingleValue(
                $"select top 1 ID from [{table}] where [{ownerColumn}] = @Owner and OwnerID = @OwnerID and IsDeleted = 0 order by CreateDate desc",
                new Dictionary<string, object> { { "@Owner", (int)OwnerType.Declaration }, { "@OwnerID", declarationId } }));
        }
    }
}
