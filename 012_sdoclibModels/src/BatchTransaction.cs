using System;
using System.Data;
using System.Data.Linq;

namespace sdoc_lib.Models
{
    /// <summary>
    /// Runs one import batch (its deletes, inserts and SubmitChanges) in a transaction on the
    /// context's connection, so a batch that fails leaves the rows it matched as they were.
    /// </summary>
    internal static class BatchTransaction
    {
        public static void Run(DataContext context, Action batch)
        {
            if (context.Connection.State != ConnectionState.Open)
                context.Connection.Open();
            context.Transaction = context.Connection.BeginTransaction();
            try
            {
                batch();
                context.Transaction.Commit();
            }
            catch
            {
                context.Transaction.Rollback();
                throw;
            }
            context.Transaction = null;
        }
    }
}
