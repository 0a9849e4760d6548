namespace BrokerDataClasses
{
    public partial class G31
    {
        /// <summary>Графа 31.13 (R2): диапазоны кодов маркировки с уровнем маркировки.</summary>
        public G31_13 G31_13 { get; set; } = new G31_13();
    }
}
