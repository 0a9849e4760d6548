namespace Broker
{
    /// <summary>
    /// Запись для группировки строк графы 40 по предшествующим ДТ: номер товара, ключ ДТ ("таможня/дата/номер") и строка.
    /// </summary>
    public class z<TNum, TKey, TRow>
    {
        public z(TNum num, TKey key, TRow row)
        {
            gnum = num;
            dtnum = key;
            g40 = row;
        }

        public TNum gnum { get; }

        public TKey dtnum { get; }

        public TRow g40 { get; }
    }
}
