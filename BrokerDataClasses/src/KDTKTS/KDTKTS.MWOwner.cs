using System;

namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTS
    {
        /// <summary>
        /// ID декларации, которую корректирует документ.
        /// </summary>
        [Sector.Core.NeedSave]
        public Guid OwnerID { get; set; }

        /// <summary>
        /// Отписывает КДТ/КТС от событий перед тем, как она отбрасывается. Как и ДТ, она на события
        /// своих граф не подписывается, поэтому отписывать нечего.
        /// </summary>
        public void UnregisterEventHandlersKDT()
        {
        }
    }
}
