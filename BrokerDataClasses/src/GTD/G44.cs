using System;
using System.Collections.Generic;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 44: документы товара.
    /// </summary>
    public partial class G44 : SaveObject
    {
        public G44()
        {
        }

        /// <summary>
        /// Графа товара (или документа): владелец передаётся в MainObject.
        /// </summary>
        public G44(SaveObject aMainObject)
        {
            MainObject = aMainObject;
        }

        public List<G44_Data> List { get; set; } = new List<G44_Data>();

        /// <summary>
        /// Текст графы, как он выводится в отчётах: по строке на документ.
        /// </summary>
        public string StringValue { get; set; }

        /// <summary>
        /// Строит текст графы из заполненных полей документов: код/признак, наименование, номер, "от" дата.
        /// </summary>
        public override void ReCalcStringValue()
        {
            List<string> lines = new List<string>();
            foreach (G44_Data data in List)
            {
                List<string> parts = new List<string>();
                if (!string.IsNullOrWhiteSpace(data.DocumentCode))
                {
                    parts.Add(data.PriznacDocNum != 0 ? data.DocumentCode + "/" + data.PriznacDocNum : data.DocumentCode);
                }
                if (!string.IsNullOrWhiteSpace(data.DocumentName))
                {
                    parts.Add(data.DocumentName.Trim());
                }
                if (!string.IsNullOrWhiteSpace(data.DocumentNum))
                {
                    parts.Add(data.DocumentNum.Trim());
                }
                if (data.DocumentDate != DateTime.MinValue)
                {
                    parts.Add("от " + data.DocumentDate.ToString("dd.MM.yyyy"));
                }
                if (parts.Count != 0)
                {
                    lines.Add(string.Join(" ", parts));
                }
            }
            StringValue = string.Join("\r\n", lines);
            DoPropertyChanged(nameof(StringValue));
        }

        /// <summary>
        /// Удаляет строки без кода, наименования и номера документа.
        /// </summary>
        public void RemoveBlankRow()
        {
            List.RemoveAll(d => d.IsLogicalEmpty);
        }

        /// <summary>
        /// Перед открытием редактора: строки относятся к владельцу графы, текст графы актуален.
        /// </summary>
        public void SyncG44_beforeopenG44()
        {
            foreach (G44_Data data in List.Where(d => d.MainObject != MainObject))
            {
                data.MainObject = MainObject;
            }
            ReCalcStringValue();
        }

        /// <summary>
        /// После правки: текст графы пересчитан, подписчики узнают об изменении списка.
        /// </summary>
        public void SyncG44()
        {
            ReCalcStringValue();
            DoPropertyChanged(nameof(List));
        }

        /// <summary>
        /// Копирует документы другой графы: новые строки этой графы с теми же полями.
        /// </summary>
        public override void Assign(object source)
        {
            if (!(source is G44 g44))
            {
                return;
            }
            List.Clear();
            foreach (G44_Data data in g44.List)
            {
                G44_Data copy = new G44_Data(MainObject);
                copy.Assign(data);
                List.Add(copy);
            }
            StringValue = g44.StringValue;
        }
    }
}
