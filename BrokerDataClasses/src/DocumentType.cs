namespace BrokerDataClasses
{
    /// <summary>
    /// Виды документов программы.
    /// </summary>
    public enum DocumentType
    {
        GTD,
        TD,
        MDP,
        DTS,
        KTS,
        KDT,
        ExpresDT,
        Act,
        TDTransport,
        TransportDecl,
        Statement,
        StatementDT,
        ADT,
        // Имена акта кассового блока у его окон: одна блокировка на все.
        ActDoc = Act,
        DocAct = Act,
        CashBlock = Act
    }
}
