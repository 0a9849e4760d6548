using BrokerDataClasses.Spr.Enums;

namespace BrokerDataClasses.Spr
{
    public partial class sprRegimeRec
    {
        /// <summary>Записи загружаются из таблицы Regime, поэтому по умолчанию - Application.</summary>
        public DatabaseTypeEnum DatabaseType { get; set; } = DatabaseTypeEnum.Application;
    }
}
