namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>Лицо, заполнившее КТС, и договор представителя (как графа 54 ДТ).</summary>
        public G54 KTSFillerPerson { get; set; } = new G54();
    }
}
