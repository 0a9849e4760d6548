namespace BrokerDataClasses.Transit
{
    public partial class G55_Data
    {
        /// <summary>Наименование объекта и место перегрузки (графа 55 по решению 1).</summary>
        public string NameObject { get; set; }

        public string ReloadingPlace { get; set; }
    }
}
