using System;
using Sector.Core;

namespace BrokerDataClasses.Service
{
    public static partial class GTDService
    {
        /// <summary>
        /// Дата, на которую берутся справочники для части документа: дата декларации (графа А;
        /// у КТС - дата корректируемой ДТ), к которой относится часть. Для части без документа
        /// и для декларации без даты - сегодняшняя дата.
        /// </summary>
        public static DateTime GetDocumentDate(SaveObject obj)
        {
            DateTime date = DateTime.MinValue;
            for (SaveObject current = obj; current != null && date == DateTime.MinValue; current = current.MainObject)
            {
                if (current is GTD gtd)
                    date = gtd.gA.Date;
                else if (current is KTS.KTS2 kts)
                    date = kts.DTNumber.Date;
                else if (current is PaymentGuaranteeCalculation.PGC pgc)
                    date = pgc.gA.Date;
            }
            return date == DateTime.MinValue ? DateTime.Today : date.Date;
        }
    }
}
