namespace BrokerDataClasses
{
    public partial class BrokerSaveObject
    {
        /// <summary>
        /// Документ прочитан из строки своей таблицы (по его ID): Save обновляет эту строку, а не добавляет новую.
        /// </summary>
        public void MarkStored()
        {
            IsStored = true;
        }
    }
}
