using System.Linq;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Коды, которые процедура ставит товарам сама: графа 43 (код МОС "7") для импорта в процедурах
    /// 70, 90, 93, 94 и преференции графы 36 для импорта 70 (пошлина и НДС "ZZ", акциз "Z", платежи
    /// не исчисляются); в остальных процедурах - код справочника режимов, без него "ОО" (пошлина,
    /// НДС) и "О" (акциз).
    /// </summary>
    public static class ProcedureDefaults
    {
        private const string G43Auto = "7";

        private static readonly string[] G43Procedures = { "70", "90", "93", "94" };

        private const string Im70 = "70";

        private static bool IsIm70(Direction direction, string regimeCode)
        {
            return direction == Direction.Import && regimeCode == Im70;
        }

        /// <summary>
        /// Код графы 43, который процедура ставит сама; null - процедура его не ставит.
        /// </summary>
        public static string G43CodePlaceDefault(Direction direction, string regimeCode)
        {
            return direction == Direction.Import && G43Procedures.Contains(regimeCode) ? G43Auto : null;
        }

        public static string DutyPrefCode(Direction direction, string regimeCode, string dictCode)
        {
            return IsIm70(direction, regimeCode) ? "ZZ" : DictCode(dictCode, "ОО");
        }

        public static string ExcisePrefCode(Direction direction, string regimeCode, string dictCode)
        {
            return IsIm70(direction, regimeCode) ? "Z" : DictCode(dictCode, "О");
        }

        public static string NdsPrefCode(Direction direction, string regimeCode, string dictCode)
        {
            return IsIm70(direction, regimeCode) ? "ZZ" : DictCode(dictCode, "ОО");
        }

        /// <summary>
        /// Пошлина не исчисляется: импорт 70 с кодом "ZZ" (ручной код возвращает расчёт).
        /// </summary>
        public static bool IsDutyNotCalculated(Direction direction, string regimeCode, string g36Code)
        {
            return IsIm70(direction, regimeCode) && g36Code == "ZZ";
        }

        public static bool IsExciseNotCalculated(Direction direction, string regimeCode, string g36Code)
        {
            return IsIm70(direction, regimeCode) && g36Code == "Z";
        }

        public static bool IsNdsNotCalculated(Direction direction, string regimeCode, string g36Code)
        {
            return IsIm70(direction, regimeCode) && g36Code == "ZZ";
        }

        /// <summary>
        /// При уходе из процедуры, ставившей графу 43 сама, в процедуру, которая её не ставит,
        /// поставленная ею "7" снимается; ручной код, переход внутри перечня и первая процедура
        /// документа графу не трогают.
        /// </summary>
        public static bool ShouldClearAutoG43(Direction previousDirection, string previousRegimeCode, Direction direction, string regimeCode, string g43Code)
        {
            return G43CodePlaceDefault(previousDirection, previousRegimeCode) != null
                && G43CodePlaceDefault(direction, regimeCode) == null
                && g43Code == G43Auto;
        }

        private static string DictCode(string dictCode, string fallback)
        {
            return string.IsNullOrWhiteSpace(dictCode) ? fallback : dictCode;
        }
    }
}
