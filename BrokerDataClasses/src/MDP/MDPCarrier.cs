namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Перевозчик (держатель книжки МДП): участник и его идентификатор держателя.
    /// </summary>
    public class MDPCarrier : Declarant
    {
        public string TIRHolderID { get; set; }
    }
}
