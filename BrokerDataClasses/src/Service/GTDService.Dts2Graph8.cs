using System;
using System.Globalization;
using BrokerDataClasses.DTS2;

namespace BrokerDataClasses.Service
{
    public static partial class GTDService
    {
        /// <summary>
        /// Графа 8 ДТС-2 хранит прошлую ДТ в двух видах: номером документа «код поста/ддММгг/номер» с
        /// датой документа (первая резолюция) и отдельными полями PrevDocPost, PrevDocDate,
        /// PrevDocRegId (вторая). Недостающий вид заполняется из имеющегося, так что запись читается
        /// в обеих резолюциях. Без ДТС ничего не делается.
        /// </summary>
        public static void TransformDts2Graph8CompatibilityFields(DTSout_CUType dts)
        {
            if (dts?.G8 == null)
                return;
            foreach (G44_Data row in dts.G8.List)
            {
                if (string.IsNullOrEmpty(row.PrevDocRegId) && !string.IsNullOrEmpty(row.DocumentNum))
                {
                    string[] parts = row.DocumentNum.Split('/');
                    DateTime date;
                    if (parts.Length == 3 && DateTime.TryParseExact(parts[1].Trim(), "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    {
                        row.PrevDocPost = parts[0].Trim();
                        row.PrevDocDate = date;
                        row.PrevDocRegId = parts[2].Trim();
                    }
                }
                else if (string.IsNullOrEmpty(row.DocumentNum) && !string.IsNullOrEmpty(row.PrevDocRegId))
                {
                    row.DocumentNum = row.PrevDocPost + "/" + row.PrevDocDate.ToString("ddMMyy", CultureInfo.InvariantCulture) + "/" + row.PrevDocRegId;
                    row.DocumentDate = row.PrevDocDate;
                }
            }
            dts.G8.ReCalcStringValue();
        }
    }
}
