namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTSGoody
    {
        public KDTKTSGoody()
        {
        }

        public KDTKTSGoody(KDTKTS kdtkts) : base(kdtkts)
        {
        }

        /// <summary>
        /// Все графы товара считаются изменёнными (changed) или нет: товар целиком выводится на печать
        /// корректировки (так становится отдельным товаром товар, выведенный из списка).
        /// </summary>
        public void DoChangeAllGraph(bool changed)
        {
            NeedPrint = changed;
        }
    }
}
