/*
 * Maps a batch table model to the table name used in generated SQL. Tables in the dbo schema keep
 * their bare name, and other tables get the schema as a prefix. Results are cached per model in a
 * static dictionary that a lock guards.
 */
using Cat.Sync.SDK.Models;
using System.Collections.Generic;
using BatchResponse = Cat.Sync.SDK.Models.BatchResponse;

namespace Cat.Sync.SQLite.SDK.Helpers
{
    static class BatchRestResponseExtensions
    {
        public static string GetFullTableName(this BatchResponse.TableModel @this)
        {
            // The lock covers both the lookup and the Add, so two callers cannot both miss and
            // then both add the same key, which would make Add throw.
            lock (_fullNames)
            {
                if (_fullNames.TryGetValue(@this, out var name))
                {
                    return name;
                }

                // For example, Schema dbo with Name Items gives Items, while Schema ref with Name
                // Items gives ref_Items.
                name = @this.Schema == "dbo" ? @this.Name : $"{@this.Schema}_{@this.Name}";
                _fullNames.Add(@this, name);

                return name;
            }
        }

        /// <summary>
        /// Shared by all callers under a lock on itself, and entries are never removed.
        /// </summary>
        static Dictionary<BatchResponse.TableModel, string> _fullNames = new Dictionary<BatchResponse.TableModel, string>();
    }
}
