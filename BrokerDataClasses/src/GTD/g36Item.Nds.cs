namespace BrokerDataClasses
{
    public partial class g36Item
    {
        /// <summary>
        /// Задаёт код преференции.
        /// </summary>
        public void Assign(string code)
        {
            Code = code;
        }
    }
}
