/*
 * Removes graph 40 rows whose text fields are all null or whitespace and whose DocDate is still
 * DateTime.MinValue, the default of an unset date.
 */
namespace BrokerDataClasses.Transit
{
    public partial class G40
    {
        /// <summary>
        /// Удаляет строки, в которых ничего не заполнено.
        /// </summary>
        public void ClearEmpty()
        {
            // A row with only a date filled in is kept.
            List.RemoveAll(d => string.IsNullOrWhiteSpace(d.PrevDocCod) && string.IsNullOrWhiteSpace(d.CodeCustom) && string.IsNullOrWhiteSpace(d.DocNumber)
                && string.IsNullOrWhiteSpace(d.DocCode) && string.IsNullOrWhiteSpace(d.DocName) && string.IsNullOrWhiteSpace(d.GoodNumber)
                && string.IsNullOrWhiteSpace(d.CountryCustom) && string.IsNullOrWhiteSpace(d.DopSostav) && d.DocDate == System.DateTime.MinValue);
        }
    }
}
