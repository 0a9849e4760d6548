namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Графа 31 товара изменена правкой её части: графа отмечается изменённой.
        /// </summary>
        internal virtual void DoG31Changed()
        {
            DoOnPropertyChange(nameof(g31));
        }

        /// <summary>
        /// Сбор нового товара - по процедуре документа: код справочника режимов (если у процедуры
        /// отмечен сбор), без него "ОО". Смена процедуры сбор не меняет.
        /// </summary>
        private void SetNewGoodyTaxDefault()
        {
            var gtd = MainObject as GTD;
            if (gtd == null || string.IsNullOrEmpty(gtd.Regime.RegimeCode))
            {
                return;
            }
            Spr.sprRegimeRec rec = AppData.Dictionarys.Count > 0 ? FindRegimeRec(gtd.Regime.Direction, gtd.Regime.RegimeCode) : null;
            g36.Tax.Code = rec != null && rec.Sbor && !string.IsNullOrWhiteSpace(rec.SborPrefCode) ? rec.SborPrefCode : GTD.DefaultPreferencyCode;
        }
    }
}
