namespace BrokerDataClasses.KDT
{
    public partial class KDTGoody
    {
        /// <summary>
        /// Правка графы 31 товара КДТ отправляет товар на печать.
        /// </summary>
        internal override void DoG31Changed()
        {
            base.DoG31Changed();
            NeedPrint = true;
        }
    }
}
