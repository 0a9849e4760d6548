using System.Collections.Generic;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Узел дерева дополнительных кодов к коду ТН ВЭД: код (у групп - с '-'), наименование и вложенные коды.
    /// </summary>
    public class DopCodeRec
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public List<DopCodeRec> Items { get; set; } = new List<DopCodeRec>();

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? Code : Code + " " + Name;
        }
    }
}
