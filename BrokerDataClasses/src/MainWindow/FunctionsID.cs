namespace BrokerDataClasses
{
    /// <summary>
    /// Функция программы, от имени которой выполняется форматно-логический контроль (ExecFLK).
    /// The numbers are not in the repository: only the names the callers use.
    /// </summary>
    public enum FunctionsID
    {
        GTD,
        KDT,
        KTS,
        GTDВыгрузка,
        EL_Formation,
        Кнопка_выполнения_форматно_логического_контроля,
        Кнопка_выполнения_форматно_логического_контроля_КДТ,
        Кнопка_выполнения_форматно_логического_контроля_КТС,
        Кнопка_проверки_полноты_отображения_ДТС_в_ЦУ
    }
}
