namespace BrokerDataClasses
{
    /// <summary>
    /// Выбор ставки из предложенных по запросу (вид ставки и ставки); null - пользователь отказался от выбора.
    /// </summary>
    public delegate RateInfo ChooseRate(RateChoiceRequest request);
}
