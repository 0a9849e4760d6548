/*
 * Checks the KTS2 form under checker identifier 2. Exec rejects null and, for a KTS2, clears
 * Result before returning it; for any other type the list is returned as it stands. The duty-type
 * check compares each total goods item with the list goods that point to it.
 */
using BrokerDataClasses;
using BrokerDataClasses.KTS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FLK
{
    class flkKTS : BrokerDataClasses.BaseFLK
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public flkKTS()
            : base()
        {
            this.ID = 2;
        }

        /// <summary>
        /// Выполнить проверку
        /// </summary>
        /// <param name="obj">Обрабатываемый объект</param>
        public override List<BrokerDataClasses.FLKResult> Exec(object obj)
        {
            if (obj == null)
                throw new Exception("FLK.flkGTD.Exec: obj - не может быть null.");
            if (obj is KTS2)
            {
                Result.Clear();
                var o = (KTS2)obj;
            }
            return Result;
        }


        [FLKDescription("ChackListGoodyDutysType", "Проверка на изменение ставки пошлины после формирования списков", @"Изменился вид ставки пошлины после формирования списка. Необходимо после подачи КТС, следом сделать КДТ, где будут переформированы соответствующие списки")]
        private void ChackListGoodyDutysType(KTS2 kts2)
        {
            if (kts2.Goodys == null) return;

            // A total item is reported once when any list item whose TotalGoodyID equals its ID
            // has a g47 combined-ad-valorem flag that differs from the total item's ad-valorem
            // flag. Example: a total item with IsDutyAdvalor true and one linked list item flagged
            // false yields one warning carrying its number, list flag and g33 code.
            foreach (var goody in kts2.Goodys.Where(s => s.IsTotalGoody).Where(g =>
                kts2.ListGoodys.Where(s => s.TotalGoodyID == g.ID).Any(s => s.g47.IsCombineDutyAdvalor != g.IsDutyAdvalor)))
            {
                Result.Add(new FLKResult
                {
                    GoodyIndex = goody.GoodyNum,
                    IsListGoodys = goody.IsListGoodys,
                    TNVED = goody.g33,
                    Status = FLKStatus.Warning,
                    ErrorType = FLKErrorType.Info,
                    Description = "Изменился вид ставки пошлины после формирования списка. Необходимо после подачи КТС, следом сделать КДТ, где будут переформированы соответствующие списки",
                    PlaceLocation = PlaceLocation.Header,
                    GraphName = ""
                });
            }
        }
    }
}
