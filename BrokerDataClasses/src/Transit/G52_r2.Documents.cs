using System.Linq;

namespace BrokerDataClasses.Transit
{
    public partial class G52_r2
    {
        /// <summary>
        /// Товар с этим номером удалён: номер уходит из документов обеспечения, а номера следующих
        /// товаров уменьшаются на один (товары сдвигаются).
        /// </summary>
        public void DeleteGoodsNumber(string goodsNumber)
        {
            if (!int.TryParse(goodsNumber, out int deleted))
                return;
            foreach (TransitGuaranteeDoc doc in Documents)
            {
                doc.GoodsNumbers = doc.GoodsNumbers
                    .Where(n => n.Trim() != deleted.ToString())
                    .Select(n => int.TryParse(n, out int number) && number > deleted ? (number - 1).ToString() : n)
                    .ToList();
                doc.DoPropertyChanged(nameof(TransitGuaranteeDoc.GoodsNumbers));
                doc.DoPropertyChanged(nameof(TransitGuaranteeDoc.GoodsNumbersStr));
            }
        }
    }
}
