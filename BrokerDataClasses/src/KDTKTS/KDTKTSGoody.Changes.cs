namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTSGoody
    {
        /// <summary>
        /// Товар КДТ/КТС: графа 47 - строки до и после корректировки.
        /// </summary>
        public KDTKTSGoody()
        {
            g47 = new G47KDTKTS(this);
        }

        public KDTKTSGoody(KDTKTS kdtkts) : this()
        {
            MainObject = kdtkts;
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
