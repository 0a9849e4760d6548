namespace BrokerDataClasses
{
    /// <summary>
    /// Ход загрузки пакета ДТ: процент, общее число документов, запрос на отмену.
    /// </summary>
    public interface IProgressImportDtCollection
    {
        void Refresh(int percent);

        bool IsCancel { get; set; }

        int TotalCount { get; set; }
    }
}
