using System;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Списочных товаров не осталось: вкладку списков товаров надо закрыть.
        /// </summary>
        public event EventHandler NeedCloseTabListGoodys;
    }
}
