namespace Broker
{
    /// <summary>
    /// Печатная форма расчёта обеспечения: текст, который дописывается к графе, не поместившейся в поле формы.
    /// </summary>
    public static class PrintPGC
    {
        public const string AddedText = PrintGTD.AddedText;
    }
}
