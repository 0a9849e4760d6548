using System;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// КДТ декларации в локальной базе: есть ли и её ID.
    /// </summary>
    public class KDTLocalInfo
    {
        public bool Exists { get; set; }

        public Guid Id { get; set; }
    }
}
