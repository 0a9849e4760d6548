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
        // Виды, которые подписывает корзина (TrashDocument.Name), у которых нет других имен.
        GSI, GSIS, PSI, PSI50,
        // Имена акта кассового блока у его окон: одна блокировка на все.
        ActDoc = Act,
        DocAct = Act,
        CashBlock = Act,
        // Имена видов у корзины (подписи строк, шаблоны строк, меню).
        DT = GTD,
        Declaration = GTD,
        DecGTD = GTD,
        DT1 = TD,
        DTSC = KTS,
        DTSD = KDT,
        StatementBefore = StatementDT,
        GTDExpress = ExpresDT,
        TransportationInformation = TDTransport,
        DT_GTD = GTD,
        DT_TD = TD,
        DT_DTS = DTS,
        DT_KTS = KTS,
        DT_KDT = KDT,
        DT_MDP = MDP,
        DT_STATEMENT = Statement,
        StatementDoc = Statement,
        DT_STATEMENT_DT = StatementDT,
        DT_EXPRESS_DT = ExpresDT,
        DT_TD_TR = TDTransport
    }
}
