using System;
using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses.R2.Utility
{
    public partial class AutoFillDocFeatureService
    {
        /// <summary>
        /// Действия, каждое из которых ставит признак code одному документу графы 44 без признака
        /// (все товары и списочные товары ДТ); выполняются по порядку вызывающим.
        /// </summary>
        public List<Action> GetSetDocFeatureActions(int code)
        {
            return fGtd.Goodys.Concat(fGtd.ListGoodys)
                .SelectMany(goody => goody.g44.List)
                .Where(data => !data.IsLogicalEmpty && data.PriznacDocNum == 0)
                .Select(data => (Action)(() => data.PriznacDocNum = code))
                .ToList();
        }
    }
}
