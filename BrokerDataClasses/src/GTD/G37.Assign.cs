namespace BrokerDataClasses
{
    public partial class G37
    {
        /// <summary>
        /// Копирует коды процедур из другой графы 37.
        /// </summary>
        public void Assign(G37 source)
        {
            if (source == null)
                return;
            G37_1 = source.G37_1;
            G37_2 = source.G37_2;
        }
    }
}
