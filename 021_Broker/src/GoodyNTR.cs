using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Broker.Transit;
using BrokerDataClasses;

namespace Broker.CommonControls
{
    /// <summary>
    /// Меры нетарифного регулирования одного товара ДТ в таблице признаков: меры каталога для кода ТН ВЭД товара на
    /// дату документа, отобранные по особенности процедуры; отмечены коды признака товара (RestrictionSign_lorlavio).
    /// </summary>
    public class GoodyNTR : INotifyPropertyChanged
    {
        /// <summary>
        /// Выбор меняется кодом: обработчик отметки в окне ничего не делает.
        /// </summary>
        public bool isworking;

        private List<KZNTM> fListKZNTM;

        public GoodyNTR(GTDGoody goody)
        {
            GtdGoody = goody;
        }

        public GTDGoody GtdGoody { get; set; }

        public List<KZNTM> ListKZNTM
        {
            get { return fListKZNTM; }
            set
            {
                fListKZNTM = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ListKZNTM"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Меры каталога для кода ТН ВЭД на дату декларации, отобранные по особенности её процедуры (по одной на код).
        /// </summary>
        internal static async System.Threading.Tasks.Task<List<KZNTM>> Measures(string tnved, BrokerDataClasses.GTD gtd)
        {
            string regcode = (gtd.Regime.Feature ?? string.Empty).ToLower();
            var rows = await AppData.CatalogsFacade.Kzntm.GetFilteredData(tnved, gtd.gA.Date);
            return rows.Select(item => new KZNTM
            {
                NTM_code = item.tar.NTM_COD,
                Name = $"{item.tab.NTM_COD} - {item.tab.NTM_NAM}",
                FullName = string.IsNullOrEmpty(item.tab.FNAME_PR) ? item.tab.NTM_FNAM1 : item.tab.FNAME_PR,
                G37 = item.tar.B37,
                NTM_MUL = item.tab.NTM_MUL == 1,
                NTM_CAT = "Категория " + item.cat.NTM_CAT + " - " + item.cat.CAT_NAM
            }).Where(s => s.G37List?.Any(d => regcode.StartsWith(d)) == true)
                .GroupBy(s => s.NTM_code)
                .Select(g => g.First())
                .OrderBy(s => s.NTM_code).ToList();
        }

        public async void GetData()
        {
            BrokerDataClasses.GTD gtd = GtdGoody?.MainObject as BrokerDataClasses.GTD;
            if (string.IsNullOrEmpty(GtdGoody?.g33) || gtd == null || AppData.CatalogsFacade == null)
            {
                return;
            }
            string sign = GtdGoody.RestrictionSign_lorlavio;
            List<KZNTM> picked = await Measures(GtdGoody.g33, gtd);
            if (!string.IsNullOrEmpty(sign))
            {
                string[] codes = sign.Split(';');
                picked.Where(s => codes.Contains(s.NTM_code)).ToList().ForEach(s => s.IsSelected = true);
            }
            ListKZNTM = picked;
        }
    }
}
