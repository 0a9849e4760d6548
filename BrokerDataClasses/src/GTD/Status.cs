namespace BrokerDataClasses
{
    /// <summary>
    /// Состояния декларации (GTD.Status).
    /// </summary>
    public static class Status
    {
        /// <summary>
        /// Введена (черновик, ещё не зарегистрирована).
        /// </summary>
        public const int Entered = 1;
    }
}
