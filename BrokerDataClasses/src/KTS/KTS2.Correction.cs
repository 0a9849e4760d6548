using System;
using System.Collections.Generic;
using System.Linq;
using RepoLibrary;

namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// Детализация: копия товара goody (новый ID, без значений до корректировки) помещается в конец товаров КТС
        /// и отмечается исправленной. Возвращает true, когда товар добавлен.
        /// </summary>
        public bool DetaleKtsGoody(KTSGoody2 goody)
        {
            if (goody == null)
                return false;
            KTSGoody2 copy = new KTSGoody2(this);
            copy.Assign(goody);
            copy.MainObject = this;
            copy.ID = Guid.NewGuid();
            copy.IsTotalGoody = false;
            copy.IsListGoodys = false;
            copy.TotalGoodyID = Guid.Empty;
            copy.PreviousInvoicedCost = 0;
            copy.PreviousCustomsCost = 0;
            copy.PreviousNetWeightQuantity = 0;
            copy.IsCorrected = true;
            copy.GoodyNum = Goodys.Count + 1;
            Goodys.Add(copy);
            return true;
        }

        /// <summary>
        /// Графа 43 товара с индексом index (с 0) переносится во все остальные товары и списочные товары.
        /// </summary>
        public void CopyG43(int index)
        {
            if (index < 0 || index >= Goodys.Count)
                return;
            G43 source = Goodys[index].G43;
            foreach (KTSGoody2 goody in Goodys.Concat(ListGoodys).Where(g => g != Goodys[index]))
            {
                goody.G43.CodePlase = source.CodePlase;
                goody.G43.CodeR = source.CodeR;
                goody.G43.ReCalcStringValue();
            }
        }

        /// <summary>
        /// Графа 43 очищается у всех товаров и списочных товаров.
        /// </summary>
        public void ClearG43()
        {
            foreach (KTSGoody2 goody in Goodys.Concat(ListGoodys))
            {
                goody.G43.CodePlase = null;
                goody.G43.CodeR = null;
                goody.G43.ReCalcStringValue();
            }
        }

        /// <summary>
        /// Печатная форма КТС по шаблонам программы с "КТС" в имени: номер ДТ, процедура и исправленные товары
        /// (стоимости и вес нетто до и после корректировки).
        /// </summary>
        public PrintDocument Print()
        {
            PrintDocument document = new PrintDocument(AppData.Report, "Корректировка таможенной стоимости");
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>
            {
                DocumentPrint.Value("GA", DTNumber.StringValue),
                DocumentPrint.Value("G1R1", Regime.DirectionName),
                DocumentPrint.Value("G1R2", Regime.RegimeCode),
                DocumentPrint.Value("g22", G22),
                DocumentPrint.Value("g24", DealFeature)
            };
            int n = 0;
            foreach (KTSGoody2 goody in Goodys.Where(g => g.IsCorrected))
            {
                n++;
                values.Add(DocumentPrint.Value("g32_" + n, goody.GoodyNum));
                values.Add(DocumentPrint.Value("g33_" + n, goody.g33));
                values.Add(DocumentPrint.Value("g43_" + n, goody.G43));
                values.Add(DocumentPrint.Value("PreviousInvoicedCost_" + n, goody.PreviousInvoicedCost));
                values.Add(DocumentPrint.Value("InvoicedCost_" + n, goody.InvoicedCost));
                values.Add(DocumentPrint.Value("PreviousCustomsCost_" + n, goody.PreviousCustomsCost));
                values.Add(DocumentPrint.Value("CustomsCost_" + n, goody.CustomsCost));
                values.Add(DocumentPrint.Value("PreviousNetWeightQuantity_" + n, goody.PreviousNetWeightQuantity));
                values.Add(DocumentPrint.Value("NetWeightQuantity_" + n, goody.NetWeightQuantity));
            }
            DocumentPrint.AddNamedSheets(document, "КТС", values);
            return document;
        }
    }
}
