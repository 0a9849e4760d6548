namespace BrokerDataClasses
{
    /// <summary>
    /// Резолюция (GTD.Resolution) декларации: 1 - прежняя форма, 2 - новая (R2).
    /// Значения по приведениям в вызывающем коде ((int)DtResolution.V2 == fData.Resolution).
    /// </summary>
    public enum DtResolution
    {
        V1 = 1,
        V2 = 2,
        Former = V1,
        Modern = V2,
        Resolution1 = V1,
        Before493 = V1,
        After493 = V2,
        ADT = V2
    }
}
