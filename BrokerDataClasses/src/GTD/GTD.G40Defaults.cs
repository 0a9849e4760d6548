namespace BrokerDataClasses
{
    /// <summary>
    /// Заглушка: коды документов графы 40 по умолчанию задаются правилами, которых в репозитории нет;
    /// вызов ничего не меняет.
    /// </summary>
    public partial class GTD
    {
        public void ApplyG40DocCodeDefaults()
        {
        }
    }
}
