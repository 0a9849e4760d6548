using System.Collections.Generic;

namespace BrokerDataClasses.Spr
{
    public partial class sprTnved
    {
        /// <summary>
        /// Дополнительный код dopCode к коду ТН ВЭД code (не группа); null, если у кода такого дополнительного кода нет.
        /// </summary>
        public DopCodeRec GetTnvedDopCodeRec(string code, string dopCode)
        {
            List<DopCodeRec> tree = GetTnvedRecByCode(code)?.DopCodesTree;
            return tree == null || string.IsNullOrEmpty(dopCode) ? null : FindDopCode(tree, dopCode);
        }

        private static DopCodeRec FindDopCode(List<DopCodeRec> nodes, string dopCode)
        {
            foreach (DopCodeRec node in nodes)
            {
                if (node.Code == dopCode && !node.Code.Contains("-"))
                {
                    return node;
                }
                DopCodeRec found = FindDopCode(node.Items, dopCode);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Наименование позиции ТН ВЭД по десятизначному коду; пусто, если кода нет в справочнике.
        /// </summary>
        public string GetNameByCode10(string code)
        {
            return GetTnvedRecByCode(code, false)?.Name ?? string.Empty;
        }
    }
}
