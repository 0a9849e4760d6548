/*
 * Holds the statement's form fields (number parts, columns G1–G12, currency, quantities, cost and
 * flags) as properties backed by private fields. Every setter calls DoPropertyChanged even when
 * the value is unchanged. Number1 and Number2 also notify HeaderName, whose number comes from
 * GetNumID. Only DocumentType carries NeedSave; the other fields are persisted in the XML that
 * ToXml writes into XmlProperties, and some are also copied into cut list columns. G8 holds the
 * goods list that SetAllCurrency and CalcG9 walk.
 */
using System;
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.Statement
{
    public partial class StatementDoc
    {
        /// <summary>
        /// DateTime.MinValue means no date: GetNumID then leaves the date part empty, and
        /// StatementDate saves today's date instead.
        /// </summary>
        private DateTime fDate;
        /// <summary>Дата заявления.</summary>
        public DateTime Date
        {
            get { return fDate; }
            set { fDate = value; DoPropertyChanged(nameof(Date)); }
        }

        private string fNumber1;
        /// <summary>
        /// GetNumID builds "Number1/ddMMyy/Number2". When both parts are empty the number is empty;
        /// with Number1 "A", no Number2 and no date it is "A//".
        /// </summary>
        public string Number1
        {
            get { return fNumber1; }
            // HeaderName is notified as well because the tab title shows the number built from
            // this field.
            set { fNumber1 = value; DoPropertyChanged(nameof(Number1)); DoPropertyChanged(nameof(HeaderName)); }
        }

        private string fNumber2;
        public string Number2
        {
            get { return fNumber2; }
            // HeaderName is notified for the same reason as Number1.
            set { fNumber2 = value; DoPropertyChanged(nameof(Number2)); DoPropertyChanged(nameof(HeaderName)); }
        }

        private string fG1;
        public string G1
        {
            get { return fG1; }
            set { fG1 = value; DoPropertyChanged(nameof(G1)); }
        }

        private string fG2;
        /// <summary>
        /// Saved as the list column Proc, cut to its first 200 characters; the full text stays in
        /// XmlProperties.
        /// </summary>
        public string G2
        {
            get { return fG2; }
            set { fG2 = value; DoPropertyChanged(nameof(G2)); }
        }

        private string fG3;
        /// <summary>
        /// Saved as the list column Sender, cut to 1500 characters.
        /// </summary>
        public string G3
        {
            get { return fG3; }
            set { fG3 = value; DoPropertyChanged(nameof(G3)); }
        }

        private string fG4;
        /// <summary>
        /// Saved as the list column Receiver, cut to 1500 characters.
        /// </summary>
        public string G4
        {
            get { return fG4; }
            set { fG4 = value; DoPropertyChanged(nameof(G4)); }
        }

        private string fG5;
        public string G5
        {
            get { return fG5; }
            set { fG5 = value; DoPropertyChanged(nameof(G5)); }
        }

        private string fG6;
        public string G6
        {
            get { return fG6; }
            set { fG6 = value; DoPropertyChanged(nameof(G6)); }
        }

        private string fG7;
        public string G7
        {
            get { return fG7; }
            set { fG7 = value; DoPropertyChanged(nameof(G7)); }
        }

        private string fG10;
        public string G10
        {
            get { return fG10; }
            set { fG10 = value; DoPropertyChanged(nameof(G10)); }
        }

        private string fG11;
        public string G11
        {
            get { return fG11; }
            set { fG11 = value; DoPropertyChanged(nameof(G11)); }
        }

        private string fG12;
        public string G12
        {
            get { return fG12; }
            set { fG12 = value; DoPropertyChanged(nameof(G12)); }
        }

        private string fCurrencyCode;
        /// <summary>
        /// The currency of the total. CreateCurrenyCodesList puts it first, then the distinct item
        /// currencies, and skips blank codes.
        /// </summary>
        public string CurrencyCode
        {
            get { return fCurrencyCode; }
            set { fCurrencyCode = value; DoPropertyChanged(nameof(CurrencyCode)); }
        }

        private string fCurrencyName;
        public string CurrencyName
        {
            get { return fCurrencyName; }
            set { fCurrencyName = value; DoPropertyChanged(nameof(CurrencyName)); }
        }

        private string fEdIzmDop;
        public string EdIzmDop
        {
            get { return fEdIzmDop; }
            set { fEdIzmDop = value; DoPropertyChanged(nameof(EdIzmDop)); }
        }

        private string fG2SprKey;
        public string G2SprKey
        {
            get { return fG2SprKey; }
            set { fG2SprKey = value; DoPropertyChanged(nameof(G2SprKey)); }
        }

        private string fG3SprKey;
        public string G3SprKey
        {
            get { return fG3SprKey; }
            set { fG3SprKey = value; DoPropertyChanged(nameof(G3SprKey)); }
        }

        private string fG4SprKey;
        public string G4SprKey
        {
            get { return fG4SprKey; }
            set { fG4SprKey = value; DoPropertyChanged(nameof(G4SprKey)); }
        }

        private string fG5SprKey;
        public string G5SprKey
        {
            get { return fG5SprKey; }
            set { fG5SprKey = value; DoPropertyChanged(nameof(G5SprKey)); }
        }

        private string fG6SprKey;
        public string G6SprKey
        {
            get { return fG6SprKey; }
            set { fG6SprKey = value; DoPropertyChanged(nameof(G6SprKey)); }
        }

        private string fDocumentName;
        public string DocumentName
        {
            get { return fDocumentName; }
            set { fDocumentName = value; DoPropertyChanged(nameof(DocumentName)); }
        }

        /// <summary>
        /// Saved as TotalCustomsCost. When AutocalcG9 is set, CalcG9 replaces it with the item sum
        /// in national currency rounded to 2 places. For example, a cost of 100 at rate 450.5 plus
        /// 10 in national currency gives 45060.00; items whose currency has no rate are left out.
        /// </summary>
        private decimal fG9;
        public decimal G9
        {
            get { return fG9; }
            set { fG9 = value; DoPropertyChanged(nameof(G9)); }
        }

        private decimal fCost;
        public decimal Cost
        {
            get { return fCost; }
            set { fCost = value; DoPropertyChanged(nameof(Cost)); }
        }

        private decimal fQtyMain;
        public decimal QtyMain
        {
            get { return fQtyMain; }
            set { fQtyMain = value; DoPropertyChanged(nameof(QtyMain)); }
        }

        private decimal fQtyDop;
        public decimal QtyDop
        {
            get { return fQtyDop; }
            set { fQtyDop = value; DoPropertyChanged(nameof(QtyDop)); }
        }

        private int fG6_inoutInx;
        /// <summary>Направление (ввоз/вывоз): индекс в выпадающем списке графы 6.</summary>
        public int G6_inoutInx
        {
            get { return fG6_inoutInx; }
            set { fG6_inoutInx = value; DoPropertyChanged(nameof(G6_inoutInx)); }
        }

        /// <summary>
        /// Value StatementDocType.ТОВАРЫ switches HeaderName to goods-list titles and makes
        /// LoadDefaults set the goods-list document name.
        /// </summary>
        private int fDocumentType;
        /// <summary>Вид заявления (StatementDocType).</summary>
        [NeedSave]
        public int DocumentType
        {
            get { return fDocumentType; }
            set { fDocumentType = value; DoPropertyChanged(nameof(DocumentType)); }
        }

        /// <summary>
        /// When false, CalcG9 returns at once and G9 keeps whatever was assigned.
        /// </summary>
        private bool fAutocalcG9;
        /// <summary>Графа 9 считается по товарам.</summary>
        public bool AutocalcG9
        {
            get { return fAutocalcG9; }
            set { fAutocalcG9 = value; DoPropertyChanged(nameof(AutocalcG9)); }
        }

        /// <summary>
        /// Setting this flag changes no item by itself; SetAllCurrency applies the code.
        /// </summary>
        private bool fAllCurrency;
        /// <summary>Одна валюта для всех товаров.</summary>
        public bool AllCurrency
        {
            get { return fAllCurrency; }
            set { fAllCurrency = value; DoPropertyChanged(nameof(AllCurrency)); }
        }

        private bool fIsAllowG7Extended;
        /// <summary>Графа 7 заполняется перечнем документов (окно eDocs).</summary>
        public bool IsAllowG7Extended
        {
            get { return fIsAllowG7Extended; }
            set { fIsAllowG7Extended = value; DoPropertyChanged(nameof(IsAllowG7Extended)); }
        }

        /// <summary>Товары (графа 8).</summary>
        public BindingList<StatementGoody> G8 { get; set; } = new BindingList<StatementGoody>();

        /// <summary>
        /// Ставит валюту всем товарам (при признаке «одна валюта для всех»).
        /// </summary>
        public void SetAllCurrency(string currencyCode)
        {
            // Changes only the items already in G8; items added later keep their own currency. A
            // null argument is assigned to every item as well.
            foreach (StatementGoody goody in G8)
                goody.CurrencyCode = currencyCode;
        }
    }
}
