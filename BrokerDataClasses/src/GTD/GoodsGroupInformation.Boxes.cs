using System.Xml.Serialization;
using System;

namespace BrokerDataClasses
{
    public partial class GoodsGroupInformation
    {
        private string fEngineVolume;

        private R2.GoodsGroupInformation_r2_Additons fAdditons;

        /// <summary>Дата выпуска позиции.</summary>
        public DateTime DateVyp { get; set; }

        /// <summary>Транспортное средство: объём двигателя (текст графы).</summary>
        public string EngineVolume
        {
            get { return fEngineVolume; }
            set
            {
                if (fEngineVolume == value)
                {
                    return;
                }
                if (!EngineVolume_havechanged)
                {
                    old_EngineVolume = fEngineVolume;
                    EngineVolume_havechanged = true;
                }
                fEngineVolume = value;
            }
        }

        /// <summary>
        /// Объём двигателя менялся после последнего пересчёта графы 47; прежние значения - old_EngineVolume (R1)
        /// и old_EngineVolume_r2 (R2).
        /// </summary>
        [XmlIgnore]
        public bool EngineVolume_havechanged { get; set; }

        [XmlIgnore]
        public string old_EngineVolume { get; set; }

        [XmlIgnore]
        public decimal old_EngineVolume_r2 { get; set; }

        /// <summary>Сведения о транспортном средстве второй редакции ДТ.</summary>
        public R2.GoodsGroupInformation_r2_Additons GoodsGroupInformation_r2_Additons
        {
            get { return fAdditons ?? (fAdditons = new R2.GoodsGroupInformation_r2_Additons(this)); }
            set
            {
                fAdditons = value;
                if (value != null)
                {
                    value.Owner = this;
                }
            }
        }

        /// <summary>Указана мощность двигателя (иначе - грузоподъёмность); значение - Power.</summary>
        public bool IsPower { get; set; }

        public decimal Power { get; set; }

        /// <summary>Транспортное средство: VIN, номера двигателя и шасси, дата выпуска текстом, стоимость.</summary>
        public string VIN { get; set; }

        public string EngineId { get; set; }

        public string ChassisId { get; set; }

        public string DateVypAutoStr { get; set; }

        public decimal CarCost { get; set; }

        /// <summary>Код ТН ВЭД РК позиции.</summary>
        public string RKTNVED { get; set; }

        /// <summary>Фактурная стоимость позиции.</summary>
        public decimal OriginalInvoiceCost { get; set; }

        /// <summary>Сорт, стандарт, размеры позиции.</summary>
        public string GoodsSort { get; set; }

        public string GoodsStandard { get; set; }

        public string Dimensions { get; set; }

        /// <summary>
        /// Позиция ничем не заполнена.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrWhiteSpace(GoodsName) && string.IsNullOrWhiteSpace(Manufacturer) && string.IsNullOrWhiteSpace(TradeMark)
                    && string.IsNullOrWhiteSpace(GoodsMark) && string.IsNullOrWhiteSpace(GoodsModel) && string.IsNullOrWhiteSpace(GoodsMarking)
                    && string.IsNullOrWhiteSpace(GoodsSort) && string.IsNullOrWhiteSpace(GoodsStandard) && string.IsNullOrWhiteSpace(Dimensions)
                    && Quantity == 0m && OriginalInvoiceCost == 0m;
            }
        }
    }
}
