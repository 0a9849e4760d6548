using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 41: дополнительная единица измерения.
    /// </summary>
    public partial class G41
    {
        public CodeInfo Name { get; set; } = new CodeInfo();
    }
}
