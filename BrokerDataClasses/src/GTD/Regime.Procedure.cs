using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Процедура - запись графы документа: её заполнение отмечается BeginLoad/EndLoad. Смена процедуры
    /// документа (владелец - MainObject; загрузка из XML его не знает) ставит товарам коды, которые
    /// процедура ставит сама (GTDGoody.SetProcedureDefaults).
    /// </summary>
    public partial class Regime : SaveObject
    {
        /// <summary>
        /// Процедура, выбранная из справочника режимов.
        /// </summary>
        public void Assign(sprRegimeRec rec)
        {
            Direction = (Direction)rec.Direction;
            RegimeCode = rec.Code;
        }

        private void OnProcedureChanged(Direction previousDirection, string previousCode)
        {
            var gtd = MainObject as GTD;
            if (gtd == null)
            {
                return;
            }
            foreach (GTDGoody goody in gtd.Goodys)
            {
                goody.SetProcedureDefaults(previousDirection, previousCode);
            }
        }
    }
}
