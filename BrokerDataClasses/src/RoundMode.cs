namespace BrokerDataClasses
{
    /// <summary>
    /// Как округляются суммы (RoundUtils.Round): значение - число знаков после запятой.
    /// </summary>
    public enum RoundMode
    {
        /// <summary>До двух знаков (тиыны).</summary>
        Round2 = 2
    }
}
