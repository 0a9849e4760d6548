using System.Linq;

namespace BrokerDataClasses
{
    public partial class G40
    {
        /// <summary>
        /// Текст сведений СТЗ графы 31.11, собранный по графе 40 (ДТ второй редакции): строки
        /// El_G31_11_List "номер) описание" через "; ".
        /// </summary>
        public string StringValueSTZ
        {
            get { return string.Join("; ", El_G31_11_List.Select(s => s.RowNum + ") " + s.DocG40.GoodDecscription.Trim())); }
        }
    }
}
