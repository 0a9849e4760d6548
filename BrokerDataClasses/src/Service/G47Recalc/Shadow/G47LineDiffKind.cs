namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Вид расхождения строки гр.47.
    /// </summary>
    public enum G47LineDiffKind
    {
        /// <summary>Строка есть у обоих, поля разные.</summary>
        Changed,

        /// <summary>Строка есть только у старого механизма.</summary>
        Missing,

        /// <summary>Строка есть только у нового механизма.</summary>
        Extra
    }
}
