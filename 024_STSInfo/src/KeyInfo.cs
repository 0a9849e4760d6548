/*
 * Holds the license state of one workplace key and exposes it for data binding. LoadLicenseData
 * connects through the key and copies the profile's dates, license type and option packets into
 * properties that raise PropertyChanged. It turns role checks into the IsAllow flags and the
 * AllowedFeatures list, then raises LicenseDataChanged. StartLicenseTimer polls the key every five
 * minutes and raises NeedLoadLiceseData when the expiry has moved, leaving the reload to
 * subscribers. GetNewIDNum issues sequential document numbers from a counter on the key or from a
 * counter row in the SQL database, and the isTest flag replaces all remote calls with fixed
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using Core;
using Sector.Account;
using Sector.Account.Models.Ticket;
using Sector.Core;

namespace STS.Info
{
    public partial class KeyInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed at construction. When true, LoadLicenseData, UpdateLicense and GetNewIDNum skip
        /// the key and the network entirely.
        /// </summary>
        private readonly bool isTest;

        /// <summary>
        /// Each non-test LoadLicenseData clears and refills this list from the IsAllow flags, using
        /// the same role codes the Check methods demand. The list is refilled in place, so anyone
        /// holding the reference sees the update.
        /// </summary>
        public List<string> AllowedFeatures { get; } = new List<string>();

        private readonly Logger _logger = LoggerFactory.GetLogger();

        private DateTime beginDate;

        private Sector.Account.LicenseType licenseType;

        /// <summary>
        /// Null until LoadLicenseData runs. After a non-test load it always holds a list, possibly
        /// empty.
        /// </summary>
        private List<OptionInfo> options;

        /// <summary>
        /// The field keeps the timer referenced, so it is not garbage collected while polling.
        /// </summary>
        private Timer _timer;

        private DateTime stopDate;

        public Key Key { get; set; }

        public DateTime BeginDate
        {
            get { return this.beginDate; }
            set
            {
                this.beginDate = value;
                this.OnPropertyChanged("BeginDate");
            }
        }

        public DateTime StopDate
        {
            get { return this.stopDate; }
            set
            {
                this.stopDate = value;
                this.OnPropertyChanged("StopDate");
            }
        }

        public IProfile Profile { get; set; }

        public Sector.Account.LicenseType LicenseType
        {
            get { return this.licenseType; }
            set
            {
                // Raises only on a real change. It also signals LicenseTypeStr, because that text
                // is derived from this field.
                if (this.licenseType != value)
                {
                    this.licenseType = value;
                    this.OnPropertyChanged("LicenseType");
                    this.OnPropertyChanged("LicenseTypeStr");
                }
            }
        }

        public List<OptionInfo> Options
        {
            get { return this.options; }
            set
            {
                this.options = value;
                this.OnPropertyChanged("Options");
            }
        }

        public string LicenseTypeStr
        {
            get
            {
                // Maps each known license type to its Russian display label; any other value falls
                // through to an empty string.
                switch (this.licenseType)
                {
                    case Sector.Account.LicenseType.LicNone:
                        return "Нет лицензии";
                    case Sector.Account.LicenseType.LicFull:
                        return "Платная";
                    case Sector.Account.LicenseType.LicFree:
                        return "Бесплатная";
                    case Sector.Account.LicenseType.LicDemo:
                        return "Демо";
                    case Sector.Account.LicenseType.LicAdvance:
                        return "Аванс";
                }

                return "";
            }
        }

        public int DaysLeft
        {
            // Compares calendar dates only, so the time of day is ignored. A StopDate three days
            // ahead at any hour gives 3, today gives 0, and a past date or DateTime.MinValue gives
            // a negative count.
            get { return (this.stopDate.Date - DateTime.Now.Date).Days; }
        }

        public string DaysLeftStr
        {
            get
            {
                int days = this.DaysLeft;
                // A count of zero or less shows a fixed word instead of a number. A positive count
                // is followed by whichever of the three noun forms Utils.GetDeclension picks for
                // it.
                if (days <= 0) return "нет";

                string str = Utils.GetDeclension(days, "день", "дня", "дней");
                return string.Format("{0} {1}", days, str);
            }
        }

        public bool IsLicenseStop
        {
            // A key with STS access is never stopped here, whatever the date. Otherwise the
            // license counts as stopped from StopDate onward. Because StopDate is
            // DateTime.MinValue before loading and without the STS role, such keys count as
            // stopped at once.
            get { return !this.IsAllowSTS && DateTime.Today >= this.StopDate; }
        }

        public bool IsAllowSTS { get; set; }

        public bool IsAllowGTM { get; set; }

        public bool IsAllowCloud { get; set; }

        public bool IsAllowShare { get; set; }

        public bool IsAllowCatSync { get; set; }

        public bool IsAllowExt { get; set; }

        public bool IsAllowCloudNetworkEnsure { get; set; }

        public bool IsAllowNewLogin { get; set; }

        public bool IsAllowPromo
        {
            get
            {
                // True only for a valid profile that has no GTM role and no promo packet among its
                // Options. The profile check runs first, so Options is only read once a valid
                // profile exists, which LoadLicenseData pairs with a non-null list.
                return this.IsProfileValid 
                    && !this.IsAllowGTM
                    && !this.Options.Any(x => x.IsPromoExpertVed);
            }
        }

        public bool IsWorkplaceNumberFilled
        {
            get
            {
                // Trim makes a whitespace-only number count as empty. A missing Workplace or
                // Number yields null and so false.
                return this.IsProfileValid
                    && !string.IsNullOrEmpty(this.Profile.Workplace?.Number?.Trim());
            }
        }

        public WorkplaceType WorkplaceType
        {
            get 
            {
                if (!this.IsProfileValid || this.Profile.Workplace == null) 
                    return WorkplaceType.Undefined;
                
                return this.Profile.Workplace.WorkplaceType;
            }
        }

        public bool IsProfileValid
        {
            // Every profile-based property checks this first. A profile in TicketState.Undefined
            // is treated like having no profile.
            get { return this.Profile != null && this.Profile.ProfileState != TicketState.Undefined; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler LicenseDataChanged;

        /// <summary>
        /// Raised from the timer callback on a thread-pool thread. This class only signals; the
        /// reload is left to subscribers.
        /// </summary>
        public event EventHandler NeedLoadLiceseData;

        public KeyInfo(bool isTest = false)
        {
            this.isTest = isTest;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnLicenseDataChanged()
        {
            EventHandler handler = this.LicenseDataChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }

        public void LoadLicenseData()
        {
            // Test mode sets a three-day free license and leaves Profile, Options, the flags and
            // AllowedFeatures untouched, but it still raises LicenseDataChanged at the end.
            if (this.isTest)
            {
                this.StopDate = DateTime.Now.AddDays(3);
                this.LicenseType = LicenseType.LicFree;
            }
            else
            {
                // StopDate is reset first, so a failed connection leaves no earlier stop date
                // behind. Proxy settings are reloaded and applied before the network call.
                this.StopDate = DateTime.MinValue;
                LicContext.SetProxySectorClient();

                IProfile profile = null;
                try 
                {
                    // If Connect throws, the error is only logged and profile stays null, so the
                    // else branch clears dates and flags. Profile itself keeps its previous value
                    // in that case, because the assignment is skipped.
                    profile = this.Key.Connect();
                    this.Profile = profile;
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                }

                if (profile != null && profile.ProfileState != TicketState.Undefined)
                {
                    this.BeginDate = profile.BeginDate;
                    // The stop date is the profile's expiry only when the STS role exists;
                    // otherwise it stays DateTime.MinValue.
                    this.StopDate = profile.RoleExists("STS")
                        ? profile.ExpireDate
                        : DateTime.MinValue;
                    this.LicenseType = profile.LicenseType;
                    this.Options = new List<OptionInfo>();

                    // Each ticket option is copied field by field into the local OptionInfo. A
                    // null option list leaves Options empty rather than null.
                    if (profile.Options != null)
                    {
                        foreach (Sector.Account.Models.Ticket.OptionInfo optionInfo in profile.Options)
                        {
                            OptionInfo newOption = new OptionInfo()
                            {
                                PacketId = optionInfo.PacketId,
                                PacketName = optionInfo.PacketName,
                                BeginDate = optionInfo.BeginDate,
                                EndDate = optionInfo.EndDate,
                                AdvanceDate = optionInfo.AdvanceDate
                            };

                            this.Options.Add(newOption);
                        }
                    }

                    // The key's workplace number is filled from the profile only when the key has
                    // none; an existing number is never overwritten.
                    if (string.IsNullOrEmpty(this.Key.Workplace) && profile.Workplace != null)
                        this.Key.Workplace = profile.Workplace.Number;

                    // Each Check method carries a PrincipalPermission demand on the current thread
                    // principal. A missing role throws SecurityException before the method body
                    // runs, and the catch turns that into false, so every flag mirrors one role of
                    // the principal.
                    try { this.IsAllowSTS = CheckSTS(); } catch { this.IsAllowSTS = false; }
                    try { this.IsAllowGTM = CheckGTM(); } catch { this.IsAllowGTM = false; }
                    try { this.IsAllowCloud = CheckCloud(); } catch { this.IsAllowCloud = false; }
                    try { this.IsAllowShare = CheckShare(); } catch { this.IsAllowShare = false; }
                    try { this.IsAllowCatSync = CheckCatSync(); } catch { this.IsAllowCatSync = false; }
                    try { this.IsAllowExt = CheckExt(); } catch { this.IsAllowExt = false; }
                    try { this.IsAllowCloudNetworkEnsure = CheckCloudNetworkEnsure(); } catch { this.IsAllowCloudNetworkEnsure = false; }
                    try { this.IsAllowNewLogin = CheckNewLoginForm(); } catch { this.IsAllowNewLogin = false; }
                }
                else
                {
                    // Without a usable profile every date, option and flag is cleared, but
                    // LicenseType keeps its earlier value.
                    this.BeginDate = DateTime.MinValue;
                    this.StopDate = DateTime.MinValue;
                    this.Options = new List<OptionInfo>();
                    this.IsAllowSTS = false;
                    this.IsAllowGTM = false;
                    this.IsAllowCloud = false;
                    this.IsAllowShare = false;
                    this.IsAllowCatSync = false;
                    this.IsAllowExt = false;
                    this.IsAllowCloudNetworkEnsure = false;
                    this.IsAllowNewLogin = false;
                }

                // AllowedFeatures is rebuilt from scratch on each load; for example, with STS and
                // cloud allowed it ends up holding STS and CLD.
                this.AllowedFeatures.Clear();

                if (this.IsAllowSTS)
                    this.AllowedFeatures.Add("STS");

                if (this.IsAllowGTM) 
                    this.AllowedFeatures.Add("GTM");

                if (this.IsAllowCloud) 
                    this.AllowedFeatures.Add("CLD");

                if (this.IsAllowShare)
                    this.AllowedFeatures.Add("SHR");

                if (this.IsAllowCatSync)
                    this.AllowedFeatures.Add("CSNC");

                if (this.IsAllowExt)
                    this.AllowedFeatures.Add("EXT");

                if (this.IsAllowCloudNetworkEnsure)
                    this.AllowedFeatures.Add("CLDNT");

                if (this.IsAllowNewLogin)
                    this.AllowedFeatures.Add("PRSNL");
            }

            // Raised after all properties are set, in both test mode and normal mode.
            this.OnLicenseDataChanged();
        }

        /// <summary>
        /// The body runs only when the role demand succeeds, so a result of true means the role is
        /// held; the other Check methods below work the same way.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "STS")]
        static bool CheckSTS()
        {
            return true;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "GTM")]
        static bool CheckGTM()
        {
            return true;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "CLD")]
        static bool CheckCloud() 
        {
            return true; 
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "SHR")]
        private static bool CheckShare()
        {
            return true;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "CSNC")]
        private static bool CheckCatSync()
        {
            return true;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "EXT")]
        static bool CheckExt()
        {
            return true;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "CLDNT")]
        static bool CheckCloudNetworkEnsure()
        {
            return true;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "PRSNL")]
        private static bool CheckNewLoginForm()
        {
            return true;
        }

        /// <summary>
        /// Only refreshes the license stored on the key; the properties here change only with a
        /// later LoadLicenseData, which is why activation calls LoadVirtualKey right after this.
        /// </summary>
        public void UpdateLicense()
        {
            if (this.isTest)
            {
                return;
            }

            LicContext.SetProxySectorClient();
            this.Key.Refresh();
        }

        public void StartLicenseTimer()
        {
            // Repeated calls keep the existing timer. The first check runs immediately on a
            // thread-pool thread, and later checks follow every five minutes.
            if (this._timer == null)
            {
                this._timer = new Timer((state) => CheckLicense(state), null, TimeSpan.Zero, TimeSpan.FromMinutes(5));
            }
        }

        private void CheckLicense(object state)
        {
            try
            {
                LicContext.SetProxySectorClient();
                // The proxy is applied before the null check, so a KeyInfo without a key still
                // reloads proxy settings on every tick.
                if (this.Key == null) return;

                // Snapshot of the stop date from the last load, compared below with the fresh
                // expiry.
                var oldStopDate = this.StopDate;

                // Connect runs in finally, so the comparison happens even if Refresh throws. That
                // exception then reaches the outer catch and is only logged.
                try { this.Key.Refresh(); }
                finally
                {
                    var profile = this.Key.Connect();

                    // Signals a reload when the expiry differs from the cached stop date, for
                    // example after a renewal, or when STS is still allowed although the expiry is
                    // today or already past.
                    if (profile.ExpireDate != oldStopDate || (this.IsAllowSTS && profile.ExpireDate <= DateTime.Today))
                    {
                        NeedLoadLiceseData?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        public string GetNewIDNum()
        {
            if (this.isTest)
            {
                // Test mode returns a fixed number and touches no counter.
                return "8888";
            }

            string determinantId = "";
            string workplace = this.Key.Workplace;

            // On-premises keys always use the database counter; other keys use the counter stored
            // on the key.
            if (this.Key.WorkplaceType == WorkplaceType.OnPremises)
            {
                return GetNewIDNum_inBD(workplace);
            }

            try
            {
                int value = this.Key.GtdNumber;
                value++;
                // The counter wraps before it reaches seven nines: 9999998 becomes 9999999, which
                // resets to 1. Any exception while reading or writing GtdNumber falls back to the
                // database counter.
                if (value >= 9999999) { value = 1; }
                this.Key.GtdNumber = value;
                determinantId = value.ToString();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return GetNewIDNum_inBD(workplace);
            }

            // Left-pads the number to seven digits: counter 42 with workplace 123 gives
            // S1230000042.
            while (determinantId.Length < 7)
                determinantId = "0" + determinantId;
            return "S" + workplace + determinantId;
        }

        private string GetNewIDNum_inBD(string workplace)
        {
            using (var cmd = MSSQLUtils.Connection.CreateCommand())
            {
                int value = 0;

                // Reads the last issued number from the KEYNUM_INDB property row. With no row or a
                // NULL value the counter starts from 0, and a value that is not a numeric string
                // makes the cast or int.Parse throw.
                cmd.CommandText = "select * from dbo.DB_PROPERTY where Name ='KEYNUM_INDB'";
                using (var dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        object o = dr["Value"];
                        if (o == null || o == DBNull.Value)
                            break;
                        else
                        {
                            value = int.Parse((string)o);
                            break;
                        }
                    }
                }

                // The candidate is the stored value plus one. The loop below skips numbers already
                // used as NumID in GTD or MDP.
                value++;
                bool needUpdateId = true;
                bool isCounterReset = false;
                while (needUpdateId)
                {
                    var id = $"S{workplace}A{value:000000}";
                    // The batch returns a result set only when the id exists in either table, so
                    // HasRows being false means the number is free.
                    cmd.CommandText =
                        @"
if (EXISTS (SELECT ID FROM dbo.GTD WHERE NumID = @id) OR EXISTS (SELECT ID FROM dbo.MDP  WHERE NumID = @id))
    SELECT ID, NumID FROM dbo.GTD WHERE NumID = @id UNION SELECT  ID, NumID FROM dbo.MDP WHERE NumID = @id";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@id", id);
                    using (var dr = cmd.ExecuteReader())
                    {
                        if (!dr.HasRows)
                            needUpdateId = false;
                        else
                        {
                            dr.Read();
                            value++;
                            // When a taken number pushes the counter past 999999, it wraps to 1
                            // once; for example, 999999 in use gives 1000000, which resets to 1. A
                            // second wrap means the whole range has been tried, so it throws.
                            if (value > 999999)
                            {
                                if (isCounterReset)
                                    throw new Exception($"STS.Info.KeyInfo.GetNewIDNum_inBD: Диапазон счетчика ключа исчерпан");

                                isCounterReset = true;
                                value = 1;
                            }
                        }
                    }
                }

                // Stores the number just issued, so the next call starts one above it.
                cmd.CommandText = string.Format("UPDATE dbo.DB_PROPERTY SET Value ='{0}' WHERE Name= 'KEYNUM_INDB'", value);
                using (cmd.ExecuteReader()) { }

                // Uses the same format as the checked candidate, so workplace 123 and value 7 give
                // S123A000007.
                return string.Format("S{0}A{1:000000}", workplace, value);
            }
        }

        public override string ToString()
        {
            // Shows the key's workplace number, or an empty string when there is no key.
            if (this.Key != null)
                return this.Key.Workplace;

            return "";
        }
    }
}
