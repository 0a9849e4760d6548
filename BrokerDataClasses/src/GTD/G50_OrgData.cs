namespace BrokerDataClasses
{
    /// <summary>
    /// Участник графы 50 (организация или физическое лицо) с РНН, категорией и КАТО.
    /// </summary>
    public partial class G50_OrgData : Declarant
    {
        public string RNN { get; set; }

        public string Kategory { get; set; }

        public string KATO { get; set; }
    }
}
