using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Процедура - запись графы документа: её заполнение отмечается BeginLoad/EndLoad.
    /// </summary>
    public partial class Regime : SaveObject
    {
    }
}
