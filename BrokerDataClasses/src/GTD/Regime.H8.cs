using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Процедура - запись графы документа: её заполнение отмечается BeginLoad/EndLoad.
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
    }
}
