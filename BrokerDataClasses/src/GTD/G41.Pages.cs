using System.Globalization;

namespace BrokerDataClasses
{
    public partial class G41
    {
        /// <summary>
        /// Количество в доп. единицах так, как оно пишется в электронную копию (точка - разделитель);
        /// пусто, когда количество не указано.
        /// </summary>
        public string CountValue_el
        {
            get { return CountValue.HasValue ? CountValue.Value.ToString(CultureInfo.InvariantCulture) : ""; }
        }
    }
}
