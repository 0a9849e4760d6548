using System.Linq;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Наименование записи справочника стран, которая ставится в графу 16 при разных странах
        /// происхождения товаров.
        /// </summary>
        private const string DifferentCountries = "РАЗНЫЕ";

        /// <summary>
        /// После удаления нескольких товаров: графа 16 пересчитывается по оставшимся товарам.
        /// </summary>
        public void DoAfterMultipleGoodsRemoval()
        {
            RecalcG16();
        }

        /// <summary>
        /// Графа 16 по графе 34а товаров: у всех один код - эта страна; разные коды или пустой код у
        /// части товаров - запись «РАЗНЫЕ»; у всех пусто - графа пустая. Страны - из справочника стран
        /// на дату декларации.
        /// </summary>
        private void RecalcG16()
        {
            var codes = Goodys.Select(s => s.g34.Code ?? "").Distinct().ToList();
            g16.Clear();
            if (codes.Count == 0 || (codes.Count == 1 && codes[0] == ""))
                return;
            sprCountryRec country = FindCountry(codes.Count == 1 ? "CodeLat2" : "Name", codes.Count == 1 ? codes[0] : DifferentCountries);
            if (codes.Count == 1)
                g16.Code = codes[0];
            else
                g16.Code = country?.CodeLat2;
            g16.Name = country?.Name;
        }

        private sprCountryRec FindCountry(string property, string value)
        {
            return AppData.Dictionarys.GetDictionary(1, gA.Date.Date)?.Find(property, value) as sprCountryRec;
        }
    }
}
