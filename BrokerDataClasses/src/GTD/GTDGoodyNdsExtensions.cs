namespace BrokerDataClasses
{
    public static class GTDGoodyNdsExtensions
    {
        /// <summary>
        /// GTDGoody.ShouldUseG40NdsRate с флагом, переданным по ссылке.
        /// </summary>
        public static bool ShouldUseG40NdsRate(this GTDGoody goody, ref bool g40NdsFlag)
        {
            return goody.ShouldUseG40NdsRate(out g40NdsFlag);
        }
    }
}
