namespace BrokerDataClasses
{
    public partial class DocG40
    {
        /// <summary>Описание товара по документу.</summary>
        public string GoodDecscription { get; set; }
    }
}
