using System;
using System.ComponentModel;
using Cat.Desktop.SDK.Services;

namespace BrokerDataClasses
{
    public static partial class NonTarifRegulation
    {
        /// <summary>
        /// Меры нетарифного регулирования для кода ТН ВЭД (direction: 1 - вывоз, 2 - ввоз) на дату из образа
        /// справочников (MNRService.GetNotTariffView); без процедуры - меры всех процедур. Без образа мер нет.
        /// Меры всегда на дату: onlyActual у каталога пары не имеет.
        /// </summary>
        public static BindingList<NonTarifRegulationItem> SelectNR(int direction, string regimeCode, string tnved, DateTime date, bool onlyActual)
        {
            var list = new BindingList<NonTarifRegulationItem>();
            if (string.IsNullOrEmpty(AppData.CatalogsImageFullPath))
            {
                return list;
            }
            var service = new MNRService(AppData.CatalogsImageFullPath, new TnvedCodeObfuscationService());
            foreach (var view in service.GetNotTariffView(date, tnved, direction, regimeCode ?? "", string.IsNullOrEmpty(regimeCode)))
            {
                list.Add(new NonTarifRegulationItem { MeraName = view.Document, ActName = view.NormAct });
            }
            return list;
        }
    }
}
