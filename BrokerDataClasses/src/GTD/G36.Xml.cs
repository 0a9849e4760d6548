namespace BrokerDataClasses
{
    public partial class G36
    {
        /// <summary>
        /// Копирует преференции другой графы: новые части с теми же кодами и коэффициентами.
        /// </summary>
        public override void Assign(object source)
        {
            if (!(source is G36 g36))
            {
                return;
            }
            Tax = Copy(g36.Tax);
            Duty = Copy(g36.Duty);
            Excise = Copy(g36.Excise);
            NDS = Copy(g36.NDS);
        }

        private g36Item Copy(g36Item part)
        {
            return new g36Item(this) { Code = part?.Code, Koef = part?.Koef ?? 0 };
        }
    }
}
