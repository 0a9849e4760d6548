namespace Broker
{
    /// <summary>
    /// Запись для группировки строк графы 40 по предшествующим ДТ: номер товара, ключ ДТ ("таможня/дата/номер") и строка.
    /// </summary>
    public class G40RowByPrecedingDt<TNum, TKey, TRow>
    {
        public G40RowByPrecedingDt(TNum num, TKey key, TRow row)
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
