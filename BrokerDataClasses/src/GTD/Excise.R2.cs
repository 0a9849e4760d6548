/*
 * Keeps the excise stamp rows of column 31 and removes rows the user left blank.
 */
using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class Excise
    {
        public BindingList<ExciseInfo> ExiseInfoList { get; set; } = new BindingList<ExciseInfo>();

        /// <summary>
        /// Удаляет строки без серии, номеров и количества.
        /// </summary>
        public void ClearEmpty()
        {
            // The filter is copied with ToList first, since removing from the BindingList while
            // enumerating it would throw; a row goes only if all four fields are empty.
            foreach (ExciseInfo info in ExiseInfoList.Where(i => string.IsNullOrEmpty(i.ExciseSerieses) && string.IsNullOrEmpty(i.ExciseFirstNumber)
                && string.IsNullOrEmpty(i.ExciseLastNumber) && i.ExciseQuantity == 0m).ToList())
            {
                ExiseInfoList.Remove(info);
            }
        }
    }
}
