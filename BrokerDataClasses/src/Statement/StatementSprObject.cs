using Sector.Core;

namespace BrokerDataClasses.Statement
{
    /// <summary>
    /// Выбор из справочника для граф заявления: Key - текущее значение графы, SprRec - запись,
    /// выбранная в окне справочника (BaseDictionary.Exec передаёт её в Assign).
    /// </summary>
    public class StatementSprObject : SaveObject
    {
        public string Key { get; set; }

        public object SprRec { get; set; }

        public override void Assign(object source)
        {
            SprRec = source;
        }
    }
}
