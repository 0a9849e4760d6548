namespace BrokerDataClasses
{
    public partial class G24
    {
        public G24()
        {
        }

        /// <summary>
        /// Графа 24 документа mainObject.
        /// </summary>
        public G24(GTD mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>
        /// Документ, которому принадлежит графа.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public GTD MainObject { get; set; }

        /// <summary>
        /// Копирует характер и особенность сделки из графы 24 другого документа.
        /// </summary>
        public void Assign(G24 source)
        {
            if (source == null)
                return;
            Code = source.Code;
            Name = source.Name;
        }
    }
}
