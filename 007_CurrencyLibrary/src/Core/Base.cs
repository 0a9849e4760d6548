/*
 * Holds the shared state and data access behind the currency and exchange-rate screens.
 * Database.InitializeApplication must run first, because it creates the single static DataContext
 * that SQLWorker and SettingsCurrency read and write. SQLWorker turns rows from Currencies,
 * CurrencyValues and CurrencyRates into view objects: SelectedCurrency for rate history,
 * SettingsCurrency for the enable and order list, and RateManualEditItem for manual editing. It
 * writes edited rates back as new manual rows inside a transaction. RateManualEditItem and
 * SettingsCurrency raise PropertyChanged so bound WPF views refresh, and SettingsCurrency also
 * saves its enabled flag to the database as soon as it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using System.Windows.Automation.Provider;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.TextFormatting;
using CurrencyLibrary.Core;
using CurrencyLibrary.Model;
using System.ComponentModel;
using System.Data.SqlClient;	

namespace CurrencyLibrary.Core
{
    /// <summary>
    /// Static state shared by the whole process; each field is initialized once, when the class is
    /// first touched.
    /// </summary>
    public static class Base
    {
        public static bool pIsUseProxy = false;

        public static void InitializeApplication(SqlConnection connection)
        {

        }

        public static void writeToFile(string line)
        {
        }

        /// <summary>
        /// Each brush is one shared instance, so changing a brush's Color changes every element
        /// that uses it.
        /// </summary>
        public static SolidColorBrush white = new SolidColorBrush(Colors.White);
        public static SolidColorBrush black = new SolidColorBrush(Colors.Black);
        public static SolidColorBrush blue = new SolidColorBrush(new Color() { A = 255, R = 82, G = 168, B = 222 });
        public static SolidColorBrush grey = new SolidColorBrush(new Color() { A = 255, R = 227, G = 227, B = 227 });
        public static SolidColorBrush orange = new SolidColorBrush(new Color() { A = 255, R = 247, G = 138, B = 9 });
        public static SolidColorBrush darkGrey = new SolidColorBrush(new Color() { A = 255, R = 54, G = 54, B = 54 });

        public static bool isEditorRegime = false;

        /// <summary>
        /// A single RateControl built from a freshly constructed Currencies object when Base is
        /// first accessed; every reader gets this same control.
        /// </summary>
        public static ControlsUI.RateControl infoRate = new ControlsUI.RateControl(new CurrencyLibrary.Model.Currencies());
        public static bool isInfoRegime = false;

        /// <summary>
        /// The digit strings 0 to 9; _sd holds the same set plus the decimal point.
        /// </summary>
        public static string[] _s = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
        public static string[] _sd = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "." };

        /// <summary>
        /// Captured once at type initialization, so until it is reassigned it holds the time Base
        /// was first used, not the current time.
        /// </summary>
        public static DateTime selectedDate = DateTime.Now;

        public static string pLogin = "";
        public static string pPassword = "";
        public static string pAddress = "";
        public static string pPort = "";
    }


    public class WindowMove
    {
        /// <summary>
        /// WPF's DragMove throws InvalidOperationException when the left button isn't pressed, so
        /// the drag starts only while that button is down and a sender exists.
        /// </summary>
        public void WindowMoving(Window win, object sender, System.Windows.Input.MouseEventArgs e, bool isMain)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && sender != null)
            {
                win.DragMove();
            }
        }
    }


    public class JoinedObjects
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Alpha3 { get; set; }
        public int OrderView { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsDetected { get; set; }

        public RatesObj rate;

        /// <summary>
        /// The nullable OrderView, IsEnabled and IsDeleted are read with .Value, so a null in any
        /// of them throws InvalidOperationException; IsDetected takes the IsDeleted column.
        /// </summary>
        public JoinedObjects(CurrencyLibrary.Model.Currencies curObj, CurrencyLibrary.Model.CurrencyRates rateObj)
        {
            this.Id = curObj.ID;
            this.Code = curObj.Code;
            this.Alpha3 = curObj.Alpha3;
            this.OrderView = curObj.OrderView.Value;
            this.IsEnabled = curObj.IsEnabled.Value;
            this.IsDetected = curObj.IsDeleted.Value;
            this.rate = new RatesObj(rateObj);
        }

        /// <summary>
        /// A detached snapshot of one CurrencyRates row, copied at construction; later edits to the
        /// row don't reach it.
        /// </summary>
        public class RatesObj
        {
            public Guid Id { get; set; }
            public DateTime EventDate { get; set; }
            public Guid CurrencyForeignID { get; set; }
            public int ForeignQty { get; set; }
            public Guid CurrencyBaseId { get; set; }
            public decimal BaseQty { get; set; }
            public bool IsManual { get; set; }

            public RatesObj(CurrencyRates rate)
            {
                this.Id = rate.ID;
                this.EventDate = rate.EventDate;
                this.CurrencyForeignID = rate.CurrencyForeignID;
                this.ForeignQty = rate.ForeignQty;
                this.CurrencyBaseId = rate.CurrencyBaseID;
                this.BaseQty = rate.BaseQty;
                this.IsManual = rate.IsManual;
            }
        }
    }

    public static class Database
    {
        /// <summary>
        /// The one DataContext for the whole process, null until InitializeApplication runs, so
        /// SQLWorker methods and SettingsCurrency.IsEnabled throw NullReferenceException if called
        /// earlier. Entities it returns stay tracked, so edits made on them are saved by whichever
        /// SubmitChanges runs next.
        /// </summary>
        public static DataModelDataContext context;

        public static void InitializeApplication(SqlConnection connection)
        {
            context = new DataModelDataContext(connection);
        }
    }
}


namespace CurrencyLibrary.Core
{
    public static class SQLWorker
    {
        public static List<SelectedCurrency> GetSelectedCurrencyList(Guid baseID, Guid foreignID)
        {
            List<SelectedCurrency> list = new List<SelectedCurrency>();

            // Sorted newest first, so index 0 is the latest rate. Each row starts with
            // ChangeBaseQty zero at scale 2, which prints as 0.00.
            foreach (var l in Database.context.CurrencyRates.Where(s => s.CurrencyForeignID == foreignID && s.CurrencyBaseID == baseID).OrderByDescending(s => s.EventDate).ToList())
            {
                // ToShortDateString uses the current culture, so the format of this string depends
                // on the machine's settings.
                SelectedCurrency valute = new SelectedCurrency()
                {
                    EventDate = l.EventDate.ToShortDateString(),
                    BaseQty = l.BaseQty,
                    ForeignQty = l.ForeignQty,
                    ChangeBaseQty = (new Decimal(0,0,0,false,2)),
                    IsManual = l.IsManual,
                    baseID = l.CurrencyBaseID,
                    foreignID = l.CurrencyForeignID
                };

                list.Add(valute);
            }

            // Walks from the oldest row toward the newest, giving each row its BaseQty minus the
            // next older row's. Example: BaseQty 10.5, 10.2, 10.0 (newest to oldest) yields
            // changes 0.3, 0.2 and 0.00. The oldest row keeps zero, and with zero or one row the
            // loop never runs.
            for (int i = list.Count - 1; i > 0; --i)
            {
                list[i - 1].ChangeBaseQty = list[i - 1].BaseQty - list[i].BaseQty;
            }

            return list;
        }

        public static List<SettingsCurrency> GetSettingsCurrency(string langCode = "057")
        {
            List<SettingsCurrency> list = new List<SettingsCurrency>();
            // If no language has langCode, FirstOrDefault returns null and reading ID throws
            // NullReferenceException.
            Guid langId = Database.context.Languages.FirstOrDefault(s => s.Code == langCode).ID;

            foreach (var item in Database.context.Currencies.OrderBy(s => s.OrderView))
            {
                SettingsCurrency local = new SettingsCurrency();

                local.CurrenciesID = item.ID;

                // Nulls are replaced on the tracked entity itself, so the next SubmitChanges on
                // the shared context writes 1 or false back to the row.
                if (item.OrderView == null)
                    item.OrderView = 1;
                local.OrderView = item.OrderView.Value;

                if (item.IsEnabled == null)
                    item.IsEnabled = false;
                // CurrenciesID is already set, so assigning true passes the SettingsCurrency
                // setter's guard: the setter writes the flag to the row and calls SubmitChanges,
                // which also saves any defaults filled in above. Assigning false matches the
                // initial backing value, so nothing is saved.
                local.IsEnabled = item.IsEnabled.Value;
                local.Alpha3 = item.Alpha3;

                // Throws NullReferenceException when the currency has no CurrencyValues row for
                // that language.
                local.Name = Database.context.CurrencyValues.FirstOrDefault(s => s.OwnerID == item.ID && s.LanguageID == langId).Name;

                    list.Add(local);
            }

            return list;
        }

        public static void CheckUncheckCurrencies(bool isEnabled)
        {
            {
                // Every currency gets the same flag; one SubmitChanges afterwards saves them all
                // together.
                foreach (var item in Database.context.Currencies)
                    item.IsEnabled = isEnabled;
                Database.context.SubmitChanges();
            }
        }

        public static bool CheckEnableStatus()
        {
            bool isAllTrue = true;

            foreach (var item in Database.context.Currencies)
            {
                // A null IsEnabled doesn't equal false, so such rows count as enabled; an empty
                // table returns true.
                if (item.IsEnabled == false)
                {
                    isAllTrue = false;
                    break;
                }
            }

            return isAllTrue;
        }

        public static List<RateManualEditItem> GetRateManulEditItems(string baseCurrency)
        {
            List<RateManualEditItem> items = new List<RateManualEditItem>();


            // Single throws InvalidOperationException unless exactly one currency has this Alpha3.
            Guid localizeBaseGuid = Database.context.Currencies.Single(s => s.Alpha3 == baseCurrency).ID;

            var currency = Database.context.Currencies.Where(a => a.IsEnabled == true).OrderBy(a => a.OrderView).ToList();
            // All localized names are loaded once. Each currency takes the first name found for
            // it, whatever its language.
            var localizes = Database.context.CurrencyValues.ToList();

            foreach (var cur in currency)
            {
                RateManualEditItem item = new RateManualEditItem();

                item.CurrencyBaseID = localizeBaseGuid;
                item.CurrencyForeignID = cur.ID;
                item.Code = cur.Code;
                item.CodeLat = cur.Alpha3;

                var cc = localizes.FirstOrDefault(a => a.OwnerID == cur.ID);
                if (cc != null)
                    item.Name = cc.Name;
               
                var rates = Database.context.CurrencyRates.Where(a => a.CurrencyForeignID == cur.ID && a.CurrencyBaseID == localizeBaseGuid).ToList();

                // Picks the row with the latest EventDate; if several rows share that date, the
                // first in list order wins. Without any rate, Qty and NewQty stay 1 from the
                // constructor and Rate stays 0.
                var localRate = (rates.Count > 0) ? rates.FirstOrDefault(a => a.EventDate == rates.Max(b => b.EventDate)) : null;

                if (localRate != null)
                {
                    item.Qty = localRate.ForeignQty;
                    // NewQty starts equal to Qty, so an untouched row doesn't count as changed
                    // when saved.
                    item.NewQty = localRate.ForeignQty;
                    item.Rate = localRate.BaseQty;
                }

                items.Add(item);
            }

            return items;
        }

        public static void SaveRateManualEditItems(List<RateManualEditItem> list, DateTime date)
        {
            // A row counts as edited when NewRate has a value or NewQty differs from Qty; if no
            // row qualifies, the database isn't touched.
            List<RateManualEditItem> changedItems = list.Where(a => a.NewRate != null || a.Qty != a.NewQty).ToList();

            if (changedItems.Count > 0)
            {
                List<CurrencyRates> rates = new List<CurrencyRates>();

                foreach (var item in changedItems)
                {
                    CurrencyRates rate = new CurrencyRates();

                    rate.ID = Guid.NewGuid();
                    rate.CurrencyBaseID = item.CurrencyBaseID;
                    rate.CurrencyForeignID = item.CurrencyForeignID;
                    rate.ForeignQty = item.NewQty;
                    // Without a new rate the stored Rate is kept, so a quantity-only edit is saved
                    // too. Example: Rate 10, NewRate null, Qty 1, NewQty 10 saves BaseQty 10 with
                    // ForeignQty 10.
                    rate.BaseQty = (item.NewRate != null) ? item.NewRate.Value : item.Rate;
                    rate.EventDate = date.Date;
                    rate.IsManual = true;

                    rates.Add(rate);
                }

                // The delete and insert submits share one transaction. Complete is reached only if
                // both succeed; otherwise disposing the scope rolls both back.
                using (var scope = new System.Transactions.TransactionScope())
                {
                    try
                    {
                        // Loads the whole CurrencyRates table. Rows for the same pair and date are
                        // deleted and submitted first, so each new row replaces any existing one.
                        List<CurrencyRates> totalList = Database.context.CurrencyRates.ToList();

                        foreach (var rate in rates)
                        {
                            // Uses exact equality with date.Date, so only rows stored at midnight
                            // of that day match.
                            CurrencyRates localRate = totalList.FirstOrDefault(s => s.EventDate == date.Date && rate.CurrencyForeignID == s.CurrencyForeignID && rate.CurrencyBaseID == s.CurrencyBaseID);

                            if (localRate != null)
                            {
                                Database.context.CurrencyRates.DeleteOnSubmit(localRate);
                            }
                        }

                        Database.context.SubmitChanges();

                        Database.context.CurrencyRates.InsertAllOnSubmit(rates);
                        Database.context.SubmitChanges();

                        scope.Complete();
                    }
                    catch (Exception ex)
                    {
                        // Callers receive a plain Exception that carries only the original
                        // message, without its type or stack trace.
                        throw new Exception(ex.Message);
                    }
                }
            }
        }
    }
}


namespace CurrencyLibrary.Core
{
    /// <summary>
    /// settings for work currencies
    /// </summary>
    public class SettingsCurrency : INotifyPropertyChanged
    {
        public string Alpha3 { get; set; }
        public string Name { get; set; }
        public Guid CurrenciesID { get; set; }
        public int OrderView { get; set; }
        /// <summary>
        /// Backing value for IsEnabled; setting it directly informs neither the database nor
        /// listeners.
        /// </summary>
        public bool isEnabled { get; set; }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // The save happens at once: the matching Currencies row is updated and
                // SubmitChanges on the shared context also flushes any other pending edits. With
                // Guid.Empty the new value is dropped entirely. If no row has this ID, the backing
                // value is already set before the lookup throws NullReferenceException.
                if (value != this.isEnabled && this.CurrenciesID != Guid.Empty)
                {
                    this.isEnabled = value;
                    Database.context.Currencies.FirstOrDefault(s => s.ID == this.CurrenciesID).IsEnabled = value;
                    Database.context.SubmitChanges();

                    // The event carries the name isEnabled, the backing property, rather than
                    // IsEnabled.
                    this.NotifyPropertyChanged("isEnabled");
                }
            }
        }

        #region NotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion NotifyPropertyChanged
    }
}


namespace CurrencyLibrary.Core
{
    /// <summary>
    /// One row of the history built by GetSelectedCurrencyList; EventDate is already a display
    /// string, and ChangeBaseQty is the difference from the next older row.
    /// </summary>
    public class SelectedCurrency
    {
        public string EventDate { get; set; }
        public decimal BaseQty { get; set; }
        public int ForeignQty { get; set; }
        public decimal ChangeBaseQty { get; set; }
        public bool IsManual { get; set; }

        public Guid baseID { get; set; }
        public Guid foreignID { get; set; }
    }
}


namespace CurrencyLibrary.Core
{

    /// <summary>
    /// Rate and Qty hold the latest stored values, NewRate and NewQty the user's input, and
    /// ChangesRate the difference between the two rates for display.
    /// </summary>
    public class RateManualEditItem : INotifyPropertyChanged
    {
        #region Ctor() ...
        public RateManualEditItem()
        {
            // Quantities start at 1 so that a currency with no stored rate still shows a quantity.
            Qty = 1;
            NewQty = 1;
        }
        #endregion Ctor() ...

        #region Currencies ...

        public Guid CurrencyBaseID { get; set; }
        public Guid CurrencyForeignID { get; set; }

        public string Code { get; set; }
        public string Name { get; set; }
        public string CodeLat { get; set; }

        #endregion Currencies ...

        #region New, Current Rate ...

        decimal? newRate = null;
        /// <summary>
        /// Each set recomputes ChangesRate, so Rate must already hold the stored rate; changing
        /// Rate afterwards leaves ChangesRate as it was.
        /// </summary>
        public decimal? NewRate
        {
            get { return newRate; }
            set
            {
                newRate = value;
                CalcChangesRate();
            }
        }

        int newQty = 0;
        public int NewQty
        {
            get { return newQty; }
            // Unlike NewRate, this setter raises no PropertyChanged.
            set
            {
                newQty = value;
            }
        }

        public decimal Rate { get; set; }
        public int Qty { get; set; }

        #endregion New, Current Rate ...

        #region For Output ...

        decimal? changesRate = default(decimal?);
        public decimal? ChangesRate
        {
            get { return changesRate; }
            set
            {
                // Notifies for itself and both derived properties, so bound text and color refresh
                // together.
                changesRate = value;
                OnPropertyChanged("ChangesRate");
                OnPropertyChanged("ChangesRateStr");
                OnPropertyChanged("ChangesRateColor");
            }
        }

        public string ChangesRateStr
        {
            get
            {
                if (!changesRate.HasValue)
                    return "";

                // Positive values get an explicit plus sign, while negatives already carry a
                // minus. Example: Rate 10.20 with NewRate 10.50 gives 0.30, shown as +0.30.
                switch (Math.Sign(changesRate.Value))
                {
                    case 1: return string.Format("+{0}", changesRate);
                    case -1: return string.Format("{0}", changesRate);
                    default: return changesRate.ToString();
                }
            }
        }

        public Brush ChangesRateColor
        {
            get
            {
                // Green for a rise, red for a fall, and black for zero or no new rate.
                if (changesRate.HasValue)
                {
                    switch (Math.Sign(changesRate.Value))
                    {
                        case 1: return Brushes.Green;
                        case -1: return Brushes.Red;
                        default: break;
                    }
                }

                return Brushes.Black;
            }
        }

        #endregion For Output ...

        #region Calc Rates ...

        private void CalcChangesRate()
        {
            // Clearing NewRate clears ChangesRate, which empties the string and turns the color
            // black.
            if (newRate.HasValue)
                ChangesRate = newRate.Value - Rate;
            else
                ChangesRate = default(decimal?);
        }

        #endregion Calc Rates ...

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
