namespace BrokerDataClasses
{
    /// <summary>
    /// Вид ошибки ФЛК. FLKWindow раскладывает результаты по вкладкам NotFiled, CalcError, OtherError;
    /// правила 023 пишут M (не заполнено) и O (прочее).
    /// </summary>
    public enum FLKErrorType
    {
        NotFiled,
        M = NotFiled,
        CalcError,
        OtherError,
        O = OtherError,
        Info,
        Error,
        ssr
    }
}
