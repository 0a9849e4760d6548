namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// Отметка изменения графы корректировки.
    /// </summary>
    public class ChangeListItem
    {
        /// <summary>Номер графы.</summary>
        public int Box { get; set; }

        /// <summary>Графа изменена корректировкой.</summary>
        public bool WasChange { get; set; }
    }
}
