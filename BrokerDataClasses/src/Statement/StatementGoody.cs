/*
 * Holds one goods line of a statement as a SaveObject. Each property keeps its value in a private
 * field, and its setter stores the new value first and then calls DoPropertyChanged with that
 * property's own name. No setter checks, trims or converts its value. Cost and the currency fields
 * are stored side by side, and nothing here converts between them.
 */
using Sector.Core;

namespace BrokerDataClasses.Statement
{
    /// <summary>
    /// Товар заявления (графа 8): наименование, код ТН ВЭД, количество, стоимость и валюта.
    /// </summary>
    public class StatementGoody : SaveObject
    {
        public StatementGoody()
        {
        }

        /// <summary>
        /// Links the goods line to the object that owns it through MainObject. The parameterless
        /// constructor leaves that link unset.
        /// </summary>
        public StatementGoody(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        private string fName;
        public string Name
        {
            get { return fName; }
            // nameof keeps the string passed to DoPropertyChanged in step if the property is
            // renamed.
            set { fName = value; DoPropertyChanged(nameof(Name)); }
        }

        private string fTnved;
        public string Tnved
        {
            get { return fTnved; }
            set { fTnved = value; DoPropertyChanged(nameof(Tnved)); }
        }

        private string fEdIzmDop;
        public string EdIzmDop
        {
            get { return fEdIzmDop; }
            set { fEdIzmDop = value; DoPropertyChanged(nameof(EdIzmDop)); }
        }

        private string fCurrencyCode;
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

        private string fComment;
        public string Comment
        {
            get { return fComment; }
            set { fComment = value; DoPropertyChanged(nameof(Comment)); }
        }

        /// <summary>
        /// Both quantities are decimal and start at 0 until they are set.
        /// </summary>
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

        private decimal fCost;
        public decimal Cost
        {
            get { return fCost; }
            set { fCost = value; DoPropertyChanged(nameof(Cost)); }
        }

    }
}
