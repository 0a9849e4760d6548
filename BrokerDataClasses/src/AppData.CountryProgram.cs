namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Страна, для которой работает программа.
        /// </summary>
        public static CountryProgram CountryProgram { get; set; } = CountryProgram.Kazakhstan;
    }
}
