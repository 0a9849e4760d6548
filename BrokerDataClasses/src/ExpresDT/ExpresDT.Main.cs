namespace BrokerDataClasses.ExpresDT
{
    /// <summary>
    /// ДТ для экспресс-грузов: декларант, перевозчик и лицо, заполнившее декларацию (графа 54).
    /// </summary>
    public partial class ExpresDT : BrokerSaveObject
    {
        public Declarant Declarant { get; set; } = new Declarant();

        public Declarant Carrier { get; set; } = new Declarant();

        public G54 G54 { get; set; } = new G54();
    }
}
