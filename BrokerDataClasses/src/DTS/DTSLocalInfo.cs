using System;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// ДТС декларации в локальной базе: есть ли и её ID.
    /// </summary>
    public class DTSLocalInfo
    {
        public bool Exists { get; set; }

        public Guid Id { get; set; }
    }
}
