/*
 * Maps a fixed set of model names to sort positions 0 through 18; the static constructor fills the
 * map once, before first use, and the order is not alphabetical ("GTD2" comes before "GTD1").
 */
using System.Collections.Generic;

namespace Isdoc_lib
{
    public static class OrderIndexHelper
    {
        static OrderIndexHelper()
        {
            orders = new Dictionary<string, int>();
            orders.Add("GTD2", 0);
            orders.Add("GTD1000", 1);
            orders.Add("GTD1", 2);
            orders.Add("GTD1001", 3);
            orders.Add("MDP", 4);
            orders.Add("MDP1000", 5);
            orders.Add("TDTransport", 6);
            orders.Add("ActDoc", 7);
            orders.Add("BANK", 8);
            orders.Add("ForeignPersons", 9);
            orders.Add("SVH", 10);
            orders.Add("ParticipantsVed", 11);
            orders.Add("ActPrice", 12);
            orders.Add("Users", 13);
            orders.Add("SecureSticker", 14);
            orders.Add("StatementDT", 15);
            orders.Add("StatementDT1", 16);
            orders.Add("StatementDocs", 17);
            orders.Add("StatementDocs1", 18);
        }

        private static readonly Dictionary<string, int> orders;

        /// <summary>
        /// Uses the indexer with the default case-sensitive comparer, so an unknown name throws
        /// KeyNotFoundException and null throws ArgumentNullException; for example, "GTD2" gives 0
        /// while "gtd2" throws.
        /// </summary>
        public static int GetOrderIndex(string modelName)
        {
            return orders[modelName];
        }
    }
}
