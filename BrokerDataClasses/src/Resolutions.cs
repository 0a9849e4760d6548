namespace BrokerDataClasses
{
    /// <summary>
    /// Вид (GTD.Resolution) декларации, к которой относится документ: EAEU - формы «R2»
    /// (Resolution = 2), с документами личности по классификатору ЕАЭС.
    /// </summary>
    public enum Resolutions
    {
        AnyCountry = 0,
        EAEU = 2
    }
}
