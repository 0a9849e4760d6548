/*
 * Groups the calculation parts for method 1 and for methods 2/3/6, 4/6 and 5/6. Each part is
 * created with the object, so none of them is null on a new instance.
 */
namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Расчёт таможенной стоимости товара по методам.
    /// </summary>
    public class DTSCustomsCostCalculationType
    {
        public DTSMethod1Type DTSMethod1 { get; set; } = new DTSMethod1Type();

        public DTSMethod236Type DTSMethod236 { get; set; } = new DTSMethod236Type();

        public DTSMethod46Type DTSMethod46 { get; set; } = new DTSMethod46Type();

        public DTSMethod56Type DTSMethod56 { get; set; } = new DTSMethod56Type();
    }
}
