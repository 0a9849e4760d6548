namespace BrokerDataClasses
{
    public partial class G20
    {
        public G20()
        {
        }

        /// <summary>
        /// Графа 20 документа mainObject.
        /// </summary>
        public G20(GTD mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>
        /// Документ, которому принадлежит графа.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public GTD MainObject { get; set; }

        /// <summary>
        /// Копирует условия поставки из графы 20 другого документа.
        /// </summary>
        public void Assign(G20 source)
        {
            if (source == null)
                return;
            Code = source.Code;
            Name = source.Name;
            PlacePer = source.PlacePer;
            StringValue = source.StringValue;
        }
    }
}
