using System.Linq;

namespace BrokerDataClasses.Transit
{
    public partial class G52List
    {
        /// <summary>Гарантии одной строкой для поля графы 52 (пересчитывает ReCalcStringValue).</summary>
        public string StringValue { get; set; }

        /// <summary>Мера обеспечения (вторая строка графы 52).</summary>
        public string MeasureCode { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = string.Join("; ", List.Where(g => !g.IsEmpty()).Select(g => TDText.Join(g.MeasureCode.Code, g.MeasureCode.Name)));
            DoPropertyChanged(nameof(StringValue));
        }
    }
}
