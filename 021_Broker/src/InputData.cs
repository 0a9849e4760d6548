/*
 * Holds the inputs of a goods-help query (direction, TNVED code and name, product name, date,
 * history flag, application and reference-data versions, country) as a bindable object for WPF.
 * Each property with a backing field raises PropertyChanged with its own name from its setter, so
 * bound editors refresh whenever code assigns it. Regime and IsTnvedTree are auto-properties and
 * raise nothing. The Country setter keeps CountryID and CountryName in step with the chosen
 * record, and Assign copies one instance's query fields into another through the same setters.
 */
using System;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using BrokerDataClasses;
using System.ComponentModel;


namespace Broker
{
    public class InputData: INotifyPropertyChanged
    {
        private GoodsHelpDirection direction;
        private string tnved;
        private string tnvedName;
        private string productName;
        private DateTime? date;
        private bool isShowHistory;
        private string appVer;
        private int spravVer;
        private string appName;
        private string codeLat2;

        private Guid? countryID;
        private string countryName;

        private sprCountryRec country;

        public InputData()
        {
            // Regime is the only property given a starting value here; every other one keeps its
            // type's default until assigned.
            this.Regime = "";
        }
        
        public GoodsHelpDirection Direction
        {
            get { return this.direction; }
            set
            {
                this.direction = value;
                OnPropertyChanged("Direction");
            }
        }
        
        /// <summary>
        /// Regime has no backing field and no notification, so bindings to it do not see later
        /// changes made from code.
        /// </summary>
        public string Regime { get; set; }
        
        public string Tnved
        {
            get { return this.tnved; }
            set
            {
                this.tnved = value;
                OnPropertyChanged("Tnved");
            }
        }
        
        public string TnvedName
        {
            get { return this.tnvedName; }
            set
            {
                this.tnvedName = value;
                OnPropertyChanged("TnvedName");
            }
        }
        
        public string ProductName
        {
            get { return productName; }
            set
            {
                productName = value;
                OnPropertyChanged("ProductName");
            }
        }
        
        public DateTime? Date
        {
            get { return date; }
            set
            {
                date = value;
                OnPropertyChanged("Date");
            }
        }
        
        public bool IsShowHistory
        {
            get { return isShowHistory; }
            set
            {
                isShowHistory = value;
                OnPropertyChanged("IsShowHistory");
            }
        }
        
        public string AppVer
        {
            get { return appVer; }
            set
            {
                appVer = value;
                OnPropertyChanged("AppVer");
            }
        }
        
        public int SpravVer
        {
            get { return spravVer; }
            set
            {
                this.spravVer = value;
                OnPropertyChanged("SpravVer");
            }
        }
        
        public string AppName
        {
            get { return appName; }
            set
            {
                appName = value;
                OnPropertyChanged("AppName");
            }
        }
        
        public string CodeLat2
        {
            get { return codeLat2; }
            set
            {
                codeLat2 = value;
                OnPropertyChanged("CodeLat2");
            }
        }

        public Guid? CountryID
        {
            get { return this.countryID; }
            set { this.countryID = value; OnPropertyChanged("CountryID"); }
        }

        public string CountryName
        {
            get { return this.countryName; }
            set { this.countryName = value; OnPropertyChanged("CountryName"); }
        }

        /// <summary>
        /// Copies the query fields of data through their setters, so each change except Regime
        /// raises PropertyChanged on this instance. CountryID, CountryName, Country and IsTnvedTree
        /// keep this instance's values. data must not be null.
        /// </summary>
        public void Assign(InputData data)
        {
            this.Direction = data.Direction;
            this.Regime = data.Regime;
            this.Tnved = data.Tnved;
            this.TnvedName = data.TnvedName;
            this.ProductName = data.ProductName;
            this.Date = data.Date;
            this.IsShowHistory = data.IsShowHistory;
            this.AppVer = data.AppVer;
            this.SpravVer = data.SpravVer;
            this.AppName = data.AppName;
            this.CodeLat2 = data.CodeLat2;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is subscribed. The name passed is
        /// the literal each setter hard-codes, so renaming a property needs its literal changed
        /// too.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public sprCountryRec Country
        {
            get => this.country;
            // The reference comparison skips the update, and all three notifications, when the
            // same record object is assigned again; a different object with equal contents still
            // goes through.
            set { if ((object)this.country == (object)value) return; this.country = value;
                // CountryID and CountryName are set through their setters before Country itself is
                // announced, so Country handlers already see the new ID and name. A null record
                // gives a null ID and an empty name.
                this.CountryID = this.country != null ? this.country.ID : (Guid?)null; this.CountryName = this.country == null ? "" : this.country.Name; OnPropertyChanged("Country"); }
        }

        /// <summary>
        /// Plain auto-property: it raises no PropertyChanged and Assign does not copy it.
        /// </summary>
        public bool IsTnvedTree { get; set; }
    }
}
