using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Код из справочника (страна, единица измерения, валюта, графа).
    /// </summary>
    public partial class CodeInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public void Clear()
        {
            Code = null;
            Name = null;
        }
    }
}
