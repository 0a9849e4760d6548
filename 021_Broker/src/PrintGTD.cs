namespace Broker
{
    /// <summary>
    /// Печать ДТ: ссылка на добавочный лист, которую поле графы печатает вместо не поместившейся части текста.
    /// </summary>
    public static class PrintGTD
    {
        public const string AddedText = " см. доп. №00 на 00 л.";
    }
}
